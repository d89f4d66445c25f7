// Stand-in for the M-Files client COM API (MFilesAPI): the vault operation groups the M-Files
// connector calls (search, object types, objects, properties, workflows, files, value lists,
// property definitions, classes), working on the vault's local store; plus the schema a new
// vault starts with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;

namespace MFilesAPI
{
    public class VaultOperations
    {
        internal readonly Vault V;
        internal VaultOperations(Vault vault) { V = vault; }
        internal LocalStore S => V.Store;
    }

    public class VaultObjectSearchOperations : VaultOperations
    {
        internal VaultObjectSearchOperations(Vault v) : base(v) { }

        /// <summary>
        /// The flags, sortResults and searchTimeoutInSeconds arguments are ignored in this stub,
        /// and hits come back in store order with no ranking or sorting, whereas the real M-Files
        /// search applies them.
        /// </summary>
        public ObjectSearchResults SearchForObjectsByConditionsEx(SearchConditions conditions, MFSearchFlags flags, bool sortResults, int maxResultCount, int searchTimeoutInSeconds)
        {
            lock (S)
            {
                var hits = S.Items.Where(o => o.Kind == "object" && conditions.Items.All(c => Matches(o, c)));
                if (maxResultCount > 0) hits = hits.Take(maxResultCount);
                return MFCollection<ObjectVersion>.Of<ObjectSearchResults>(hits.Select(V.Version).ToList());
            }
        }

        private static bool Matches(StoreItem o, SearchCondition c)
        {
            string actual;
            // Only object-type, deleted-status and property expressions are understood here, and
            // they are compared as case-insensitive text; the real M-Files search also takes
            // full-text, file and other expressions, which this stub rejects with
            // NotSupportedException.
            var e = c.Expression;
            if (e.Status == MFStatusType.MFStatusTypeObjectTypeID) actual = o.Get("type");
            else if (e.Status == MFStatusType.MFStatusTypeDeleted) actual = o.Deleted ? "true" : "false";
            else if (e.DataPropertyValuePropertyDef >= 0) actual = o.Get("p:" + e.DataPropertyValuePropertyDef, "");
            else throw new NotSupportedException("Unsupported search expression.");
            var equal = string.Equals(actual ?? "", c.TypedValue.Text, StringComparison.OrdinalIgnoreCase);
            return c.ConditionType == MFConditionType.MFConditionTypeEqual ? equal : !equal;
        }
    }

    public class VaultObjectTypeOperations : VaultOperations
    {
        internal VaultObjectTypeOperations(Vault v) : base(v) { }

        public ObjType GetObjectType(int id)
        {
            var i = V.Item("objtype", id);
            if (i == null || !i.GetBool("real"))
                throw new ArgumentException($"Object type {id} does not exist.");
            return V.ToObjType(i);
        }

        public ObjTypes GetObjectTypes() =>
            MFCollection<ObjType>.Of<ObjTypes>(S.OfKind("objtype").Where(i => i.GetBool("real")).Select(V.ToObjType).ToList());
    }

    public class VaultObjectOperations : VaultOperations
    {
        /// <summary>
        /// Static and held only in process memory, so a checkout's undo snapshot is lost when the
        /// process ends; UndoCheckout then keeps the checked-out changes, while the real server
        /// discards them.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Snapshots = new Dictionary<string, Dictionary<string, string>>();

        internal VaultObjectOperations(Vault v) : base(v) { }

        /// <summary>Creates an object after checking its type, class, required properties and files.</summary>
        public ObjectVersionAndProperties CreateNewObjectEx(int objectType, PropertyValues propertyValues, SourceObjectFiles sourceFiles, bool singleFile, bool checkIn)
        {
            lock (S)
            {
                var type = V.ObjectTypeOperations.GetObjectType(objectType);
                if (!type.AllowAdding)
                    throw new InvalidOperationException($"Objects of type {type.NameSingular} cannot be added.");
                var classValue = propertyValues.Items.FirstOrDefault(p => p.PropertyDef == (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefClass);
                if (classValue == null)
                    throw new ArgumentException("The class property is missing.");
                var cls = V.ClassOperations.GetObjectClass(Convert.ToInt32(classValue.TypedValue.Value, CultureInfo.InvariantCulture));
                if (cls.ObjectType != objectType)
                    throw new ArgumentException($"Class {cls.Name} does not belong to object type {type.NameSingular}.");
                var files = sourceFiles?.Items ?? new List<SourceObjectFile>();
                if (files.Count > 0 && !type.CanHaveFiles)
                    throw new ArgumentException($"Objects of type {type.NameSingular} cannot have files.");
                if (singleFile && files.Count != 1)
                    throw new ArgumentException("A single-file document needs exactly one file.");

                var o = new StoreItem { Kind = "object", Id = S.Number().ToString(CultureInfo.InvariantCulture) };
                o.Props["type"] = objectType.ToString(CultureInfo.InvariantCulture);
                o.Props["singleFile"] = singleFile ? "true" : "false";
                foreach (var p in propertyValues.Items)
                    V.Write(o, p);
                foreach (AssociatedPropertyDef a in cls.AssociatedPropertyDefs)
                    if (a.Required && string.IsNullOrEmpty(o.Get("p:" + a.PropertyDef)))
                        throw new ArgumentException($"The required property {V.Item("propdef", a.PropertyDef)?.Name} has no value.");
                if (type.HasOwnerType)
                {
                    var owner = V.ObjectTypeOperations.GetObjectType(type.OwnerType);
                    if (string.IsNullOrEmpty(o.Get("p:" + owner.OwnerPropertyDef)))
                        throw new ArgumentException($"The owner ({owner.NameSingular}) is missing.");
                }
                foreach (var f in files)
                    AddFile(o, f.Title, f.Extension, f.SourceFilePath);
                o.Props["created"] = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
                o.Props["createdBy"] = V.User;
                if (!checkIn) o.CheckedOutBy = V.User;
                S.Items.Add(o);
                S.Save();
                return GetLatestObjectVersionAndProperties(new ObjID { Type = objectType, ID = int.Parse(o.Id) }, true);
            }
        }

        internal void AddFile(StoreItem o, string title, string extension, string path)
        {
            var stored = S.PutFile(path);
            var id = S.Number();
            o.Files.Add($"{stored}|{title}|{extension}|{id}|1");
        }

        public ObjectVersionAndProperties GetLatestObjectVersionAndProperties(ObjID objID, bool updateFromServer)
        {
            var o = V.Object(objID);
            return new ObjectVersionAndProperties { VersionData = V.Version(o), Properties = V.Properties(o) };
        }

        public bool IsObjectCheckedOut(ObjID objID) => !string.IsNullOrEmpty(V.Object(objID).CheckedOutBy);

        public ObjectVersion CheckOut(ObjID objID)
        {
            lock (S)
            {
                var o = V.Object(objID);
                if (!string.IsNullOrEmpty(o.CheckedOutBy))
                    throw new InvalidOperationException("The object is already checked out.");
                o.CheckedOutBy = V.User;
                Snapshots[S.Folder + "|" + o.Id] = new Dictionary<string, string>(o.Props) { ["\u0001files"] = string.Join("\n", o.Files) };
                S.Save();
                var version = V.Version(o);
                version.ObjVer.Version = o.Version + 1;
                return version;
            }
        }

        internal StoreItem CheckedOut(ObjVer objVer)
        {
            var o = V.Object(objVer.ObjID);
            if (o.CheckedOutBy != V.User || objVer.Version != o.Version + 1)
                throw new InvalidOperationException("The object version is not checked out to this session.");
            return o;
        }

        public ObjectVersion CheckIn(ObjVer objVer)
        {
            lock (S)
            {
                var o = CheckedOut(objVer);
                o.Version++;
                o.CheckedOutBy = "";
                Snapshots.Remove(S.Folder + "|" + o.Id);
                S.Save();
                return V.Version(o);
            }
        }

        public ObjectVersion UndoCheckout(ObjVer objVer)
        {
            lock (S)
            {
                var o = CheckedOut(objVer);
                Dictionary<string, string> snapshot;
                if (Snapshots.TryGetValue(S.Folder + "|" + o.Id, out snapshot))
                {
                    o.Files.Clear();
                    o.Files.AddRange(snapshot["\u0001files"].Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
                    snapshot.Remove("\u0001files");
                    o.Props.Clear();
                    foreach (var p in snapshot) o.Props[p.Key] = p.Value;
                    Snapshots.Remove(S.Folder + "|" + o.Id);
                }
                o.CheckedOutBy = "";
                S.Save();
                return V.Version(o);
            }
        }
    }

    public class VaultObjectPropertyOperations : VaultOperations
    {
        internal VaultObjectPropertyOperations(Vault v) : base(v) { }

        public ObjectVersionAndProperties SetProperties(ObjVer objVer, PropertyValues propertyValues)
        {
            lock (S)
            {
                var o = V.ObjectOperations.CheckedOut(objVer);
                foreach (var p in propertyValues.Items)
                    V.Write(o, p);
                S.Save();
                return new ObjectVersionAndProperties { VersionData = V.Version(o), Properties = V.Properties(o) };
            }
        }

        /// <summary>
        /// Reads the object's current workflow and state whatever version objVer names, where the
        /// real API reads the version given.
        /// </summary>
        public ObjectVersionWorkflowState GetWorkflowState(ObjVer objVer)
        {
            var o = V.Object(objVer.ObjID);
            var state = new ObjectVersionWorkflowState
            {
                Workflow = new PropertyValue { PropertyDef = (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefWorkflow },
                State = new PropertyValue { PropertyDef = (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefState }
            };
            var wf = o.Get("p:38", "");
            var st = o.Get("p:39", "");
            if (wf.Length > 0) state.Workflow.TypedValue.SetValue(MFDataType.MFDatatypeLookup, int.Parse(wf));
            else state.Workflow.TypedValue.SetValueToNULL(MFDataType.MFDatatypeLookup);
            if (st.Length > 0) state.State.TypedValue.SetValue(MFDataType.MFDatatypeLookup, int.Parse(st));
            else state.State.TypedValue.SetValueToNULL(MFDataType.MFDatatypeLookup);
            return state;
        }

        /// <summary>Moves the object to a state of its workflow; this makes a new version.</summary>
        public ObjectVersionAndProperties SetWorkflowState(ObjVer objVer, ObjectVersionWorkflowState state)
        {
            lock (S)
            {
                var o = V.Object(objVer.ObjID);
                if (!string.IsNullOrEmpty(o.CheckedOutBy))
                    throw new InvalidOperationException("The object is checked out.");
                var wf = Convert.ToInt32(state.Workflow.TypedValue.Value, CultureInfo.InvariantCulture);
                var st = Convert.ToInt32(state.State.TypedValue.Value, CultureInfo.InvariantCulture);
                if (V.WorkflowOperations.States(wf).All(s => s.ID != st))
                    throw new ArgumentException($"State {st} is not in workflow {wf}.");
                o.Props["p:38"] = wf.ToString(CultureInfo.InvariantCulture);
                o.Props["p:39"] = st.ToString(CultureInfo.InvariantCulture);
                var comment = state.VersionComment?.TypedValue.Text;
                if (!string.IsNullOrEmpty(comment)) o.Props["p:33"] = comment;
                o.Version++;
                S.Save();
                return new ObjectVersionAndProperties { VersionData = V.Version(o), Properties = V.Properties(o) };
            }
        }
    }

    public class VaultWorkflowOperations : VaultOperations
    {
        internal VaultWorkflowOperations(Vault v) : base(v) { }

        internal List<State> States(int workflow) =>
            S.OfKind("state").Where(s => s.Parent == workflow.ToString(CultureInfo.InvariantCulture))
                .Select(s => new State { ID = int.Parse(s.Id), Name = s.Name }).ToList();

        /// <summary>The states the object can move to: every state of the workflow but the current one.</summary>
        public States GetWorkflowStatesEx(int workflow, TypedValue currentState, ObjVer objVer)
        {
            if (V.Item("workflow", workflow) == null)
                throw new ArgumentException($"Workflow {workflow} does not exist.");
            var current = currentState == null || currentState.IsNULL() ? -1 : Convert.ToInt32(currentState.Value, CultureInfo.InvariantCulture);
            return MFCollection<State>.Of<States>(States(workflow).Where(s => s.ID != current).ToList());
        }
    }

    public class VaultObjectFileOperations : VaultOperations
    {
        internal VaultObjectFileOperations(Vault v) : base(v) { }

        /// <summary>
        /// Lists the object's current files whatever version objVer names, unlike the real API,
        /// which returns the files of that version.
        /// </summary>
        public ObjectFiles GetFiles(ObjVer objVer)
        {
            var o = V.Object(objVer.ObjID);
            return MFCollection<ObjectFile>.Of<ObjectFiles>(o.Files.Select(f => f.Split('|')).Select(p => new ObjectFile
            {
                Title = p[1],
                Extension = p[2],
                ID = int.Parse(p[3]),
                FileVer = new FileVer { ID = int.Parse(p[3]), Version = int.Parse(p[4]) }
            }).ToList());
        }

        public void UploadFile(int fileID, int fileVersion, string sourcePath)
        {
            lock (S)
            {
                var id = fileID.ToString(CultureInfo.InvariantCulture);
                var o = S.OfKind("object").FirstOrDefault(i => i.Files.Any(f => f.Split('|')[3] == id))
                        ?? throw new ArgumentException($"File {fileID} does not exist.");
                if (o.CheckedOutBy != V.User)
                    throw new InvalidOperationException("The object is not checked out to this session.");
                var index = o.Files.FindIndex(f => f.Split('|')[3] == id);
                var p = o.Files[index].Split('|');
                if (int.Parse(p[4]) != fileVersion)
                    throw new InvalidOperationException($"File {fileID} is not at version {fileVersion}.");
                o.Files[index] = $"{S.PutFile(sourcePath)}|{p[1]}|{p[2]}|{p[3]}|{fileVersion + 1}";
                S.Save();
            }
        }

        public ObjectVersionAndProperties AddFile(ObjVer objVer, string title, string extension, string sourcePath)
        {
            lock (S)
            {
                var o = V.ObjectOperations.CheckedOut(objVer);
                if (o.GetBool("singleFile"))
                    throw new InvalidOperationException("A single-file document cannot take another file.");
                V.ObjectOperations.AddFile(o, title, extension, sourcePath);
                S.Save();
                return new ObjectVersionAndProperties { VersionData = V.Version(o), Properties = V.Properties(o) };
            }
        }
    }

    public class VaultValueListOperations : VaultOperations
    {
        internal VaultValueListOperations(Vault v) : base(v) { }

        public ObjType GetValueList(int id)
        {
            var i = V.Item("objtype", id) ?? throw new ArgumentException($"Value list {id} does not exist.");
            return V.ToObjType(i);
        }

        public ObjTypes GetValueLists() =>
            MFCollection<ObjType>.Of<ObjTypes>(S.OfKind("objtype").Select(V.ToObjType).ToList());
    }

    public class VaultValueListItemOperations : VaultOperations
    {
        internal VaultValueListItemOperations(Vault v) : base(v) { }

        /// <summary>Items of a plain value list, or the objects of a real object type (named by their title).</summary>
        internal List<ValueListItem> Items(int list)
        {
            var type = V.ValueListOperations.GetValueList(list);
            var key = list.ToString(CultureInfo.InvariantCulture);
            if (!type.RealObjectType)
                return S.OfKind("vli").Where(i => i.Parent == key)
                    .Select(i => new ValueListItem { ID = int.Parse(i.Id), Name = i.Name, OwnerID = i.GetInt("owner") }).ToList();
            var ownerProp = type.HasOwnerType ? V.ValueListOperations.GetValueList(type.OwnerType).OwnerPropertyDef : -1;
            return S.OfKind("object").Where(o => o.Get("type") == key)
                .Select(o => new ValueListItem { ID = int.Parse(o.Id), Name = o.Get("p:0", ""), OwnerID = ownerProp < 0 ? 0 : o.GetInt("p:" + ownerProp) }).ToList();
        }

        /// <summary>
        /// updateFromServer and refreshType are ignored, as this stub reads no external database
        /// and refreshes nothing.
        /// </summary>
        public ValueListItems GetValueListItems(int valueList, bool updateFromServer, MFExternalDBRefreshType refreshType) =>
            MFCollection<ValueListItem>.Of<ValueListItems>(Items(valueList));

        /// <summary>
        /// replaceCurrentWithAll, propertyDef, updateFromServer and refreshType are ignored, and
        /// conditions match only the item ID or name as case-insensitive text, where the real API
        /// supports more expression kinds.
        /// </summary>
        public ValueListItemSearchResults SearchForValueListItemsEx2(int valueList, SearchConditions conditions, bool updateFromServer,
            MFExternalDBRefreshType refreshType, bool replaceCurrentWithAll, int propertyDef, int maxResults)
        {
            var hits = Items(valueList).Where(i => conditions.Items.All(c =>
            {
                var actual = c.Expression.ItemProperty == MFValueListItemPropertyDef.MFValueListItemPropertyDefID
                    ? i.ID.ToString(CultureInfo.InvariantCulture) : i.Name;
                var equal = string.Equals(actual, c.TypedValue.Text, StringComparison.OrdinalIgnoreCase);
                return c.ConditionType == MFConditionType.MFConditionTypeEqual ? equal : !equal;
            }));
            if (maxResults > 0) hits = hits.Take(maxResults);
            return MFCollection<ValueListItem>.Of<ValueListItemSearchResults>(hits.ToList());
        }

        /// <summary>
        /// adminMode is ignored and no permission is checked in this stub, unlike the real server.
        /// </summary>
        public ValueListItem AddValueListItem(int valueList, ValueListItem item, bool adminMode)
        {
            lock (S)
            {
                var type = V.ValueListOperations.GetValueList(valueList);
                if (type.RealObjectType)
                    throw new InvalidOperationException($"Items of {type.NamePlural} are objects and are created as objects.");
                if (string.IsNullOrEmpty(item.Name))
                    throw new ArgumentException("A value list item needs a name.");
                var i = S.Add("vli");
                i.Parent = valueList.ToString(CultureInfo.InvariantCulture);
                i.Name = item.Name;
                if (item.OwnerID > 0) i.Props["owner"] = item.OwnerID.ToString(CultureInfo.InvariantCulture);
                S.Save();
                return new ValueListItem { ID = int.Parse(i.Id), Name = i.Name, OwnerID = item.OwnerID };
            }
        }
    }

    public class VaultPropertyDefOperations : VaultOperations
    {
        internal VaultPropertyDefOperations(Vault v) : base(v) { }

        public PropertyDefs GetPropertyDefs() =>
            MFCollection<PropertyDef>.Of<PropertyDefs>(S.OfKind("propdef").Select(V.ToPropertyDef).ToList());
    }

    public class VaultClassOperations : VaultOperations
    {
        internal VaultClassOperations(Vault v) : base(v) { }

        public ObjectClasses GetAllObjectClasses() =>
            MFCollection<ObjectClass>.Of<ObjectClasses>(S.OfKind("class").Select(V.ToClass).ToList());

        public ObjectClasses GetObjectClasses(int objectType) =>
            MFCollection<ObjectClass>.Of<ObjectClasses>(S.OfKind("class").Where(c => c.GetInt("type") == objectType).Select(V.ToClass).ToList());

        public ObjectClass GetObjectClass(int id) =>
            V.ToClass(V.Item("class", id) ?? throw new ArgumentException($"Class {id} does not exist."));
    }

    public partial class Vault
    {
        /// <summary>The schema a new vault starts with.</summary>
        private static void Seed(LocalStore s, string name)
        {
            var v = s.Add("vault", "vault");
            v.Name = name;
            v.Props["guid"] = Guid.NewGuid().ToString("B").ToUpperInvariant();
            s.NextNumber = 1000;

            void Type(int id, string single, string plural, bool real, bool files = false, int owner = -1, int ownerProp = 0)
            {
                var t = s.Add("objtype", id.ToString(CultureInfo.InvariantCulture));
                t.Name = single;
                t.Props["plural"] = plural;
                t.Props["real"] = real ? "true" : "false";
                t.Props["files"] = files ? "true" : "false";
                t.Props["adding"] = real ? "true" : "false";
                t.Props["owner"] = owner.ToString(CultureInfo.InvariantCulture);
                t.Props["ownerPropertyDef"] = ownerProp.ToString(CultureInfo.InvariantCulture);
            }
            void Prop(int id, string pname, MFDataType type, int valueList = -1, bool automatic = false, int dependsOn = 0)
            {
                var p = s.Add("propdef", id.ToString(CultureInfo.InvariantCulture));
                p.Name = pname;
                p.Props["type"] = type.ToString();
                p.Props["valueList"] = valueList.ToString(CultureInfo.InvariantCulture);
                if (automatic) p.Props["automatic"] = "true";
                if (dependsOn > 0) p.Props["dependsOn"] = dependsOn.ToString(CultureInfo.InvariantCulture);
            }
            void Class(int id, string cname, int type, string props, int workflow = 0)
            {
                var c = s.Add("class", id.ToString(CultureInfo.InvariantCulture));
                c.Name = cname;
                c.Props["type"] = type.ToString(CultureInfo.InvariantCulture);
                c.Props["nameProp"] = "0";
                c.Props["workflow"] = workflow.ToString(CultureInfo.InvariantCulture);
                c.Props["props"] = props;
            }

            Type(0, "Document", "Documents", true, files: true);
            Type(101, "Customer", "Customers", true, ownerProp: 1007);
            Type(102, "Contact person", "Contact persons", true, owner: 101, ownerProp: 1010);
            Type(120, "Document type", "Document types", false);
            Type(121, "Keyword", "Keywords", false);

            Prop(0, "Name or title", MFDataType.MFDatatypeText);
            Prop(33, "Version comment", MFDataType.MFDatatypeMultiLineText);
            Prop(38, "Workflow", MFDataType.MFDatatypeLookup);
            Prop(39, "State", MFDataType.MFDatatypeLookup);
            Prop(100, "Class", MFDataType.MFDatatypeLookup);
            Prop(1001, "Invoice number", MFDataType.MFDatatypeInteger);
            Prop(1002, "Invoice date", MFDataType.MFDatatypeDate);
            Prop(1003, "Amount", MFDataType.MFDatatypeFloating);
            Prop(1004, "Paid", MFDataType.MFDatatypeBoolean);
            Prop(1005, "Document type", MFDataType.MFDatatypeLookup, 120);
            Prop(1006, "Keywords", MFDataType.MFDatatypeMultiSelectLookup, 121);
            Prop(1007, "Customer", MFDataType.MFDatatypeLookup, 101);
            Prop(1008, "Notes", MFDataType.MFDatatypeMultiLineText);
            Prop(1009, "Checked at", MFDataType.MFDatatypeTimestamp, automatic: true);
            Prop(1010, "Contact person", MFDataType.MFDatatypeLookup, 102, dependsOn: 1007);

            Class(0, "Unclassified Document", 0, "0:true");
            Class(1, "Invoice", 0, "0:true;1001:true;1002:false;1003:false;1004:false;1005:false;1006:false;1007:false;1008:false;1009:false", 101);
            Class(2, "Customer", 101, "0:true");
            Class(3, "Contact person", 102, "0:true");

            var wf = s.Add("workflow", "101");
            wf.Name = "Invoice approval";
            foreach (var st in new[] { ("201", "Received"), ("202", "Approved") })
            {
                var i = s.Add("state", st.Item1);
                i.Parent = "101";
                i.Name = st.Item2;
            }
            foreach (var item in new[] { "Invoice", "Credit note" })
            {
                var i = s.Add("vli");
                i.Parent = "120";
                i.Name = item;
            }
            var acme = s.Add("object");
            acme.Kind = "object";
            acme.Props["type"] = "101";
            acme.Props["p:100"] = "2";
            acme.Props["p:0"] = "Acme";
            s.Save();
        }
    }
}
