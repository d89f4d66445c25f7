/*
 * Connects to an M-Files server, logs into one vault and uploads files there as new objects or as
 * new versions of existing ones, following configured rules. Setting a connection parameter clears
 * the Connected and Logged flags when the value changes, so the next Connect rebuilds the server
 * connection, lists the vaults and, once a database is set, logs into that vault and caches its
 * property definitions, value lists and object classes. Uploading depends on those caches: each
 * rule's evaluated field strings are turned into typed property values, an existing object with
 * the same name is looked for, and the object is then created, versioned or skipped. The query
 * methods expose object types, classes, index fields and value lists for building a configuration,
 * and GetParameter returns a descriptor or the current configuration as XML text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DrareNo.Base;
using MFilesAPI;

namespace DrareNo.MFiles
{
    /// <summary>
    /// M-Files implementation of the base wrapper. Its vault-dependent members expect Connect, or
    /// whatever Prepare runs, to have set _vault and filled the caches first.
    /// </summary>
    class Wrapper : DrareNo.Base.Wrapper
    {
        /// <summary>
        /// Server address passed to MFilesServerApplication.Connect. Connect overwrites it with an
        /// empty string when the protocol is ncalrpc.
        /// </summary>
        string _server = null;
        /// <summary>
        /// Protocol sequence. Connect matches it in lower case against four accepted values and
        /// passes it on unchanged. Any other value raises WRONG_CONFIGURATION.
        /// </summary>
        string _protocol = "ncacn_ip_tcp";
        /// <summary>
        /// Endpoint passed to Connect as text. Like _server, it is emptied for ncalrpc.
        /// </summary>
        string _port = "2266";
        // Corresponds to MFiles.MFAuthType enums:
        // - "0" = (MFAuthTypeLoggedOnWindowsUser,  use the logged-on Windows user credentials)
        // - "1" = (MFAuthTypeSpecificWindowsUser,  use specific Windows user credentials)
        // - "2" = (MFAuthTypeSpecificMFilesUser,  use specific M-Files user credentials)
        string _authMode = "0";
        string _username = "";
        string _password = "";
        /// <summary>
        /// Vault identifier handed to LogInToVault in Init. It is matched against the Id values
        /// that SetDatabases fills with vault GUIDs.
        /// </summary>
        string _database = "";
        
        /// <summary>
        /// A new instance is created on each Connect that runs while Connected is false. Reset
        /// disconnects it.
        /// </summary>
        MFilesServerApplication _mfserver = null;
        /// <summary>
        /// Result of the last server Connect call. SetDatabases compares it with the anonymous
        /// connection value to choose the error it reports.
        /// </summary>
        MFServerConnection? _cx = null;
        /// <summary>
        /// Stays null until Init logs in. IsValid skips its probe while the field is null.
        /// </summary>
        private Vault _vault = null;
        /// <summary>
        /// Only Reset assigns this list, and SetDatabases appends to it. It must therefore exist
        /// before Connect reaches SetDatabases, and each vault listing adds to whatever Reset last
        /// created.
        /// </summary>
        private List<Database> _databases = null;


        #region Init

        public Wrapper(ConfigBase config): base(config)
        {
        }
        #endregion

        #region Fields
        public class Context
        {

        }

        #endregion

        #region Predefined
        /// <summary>
        /// Every property definition of the vault, filled by Init. CreateObject and GetIndexFields
        /// look definitions up here by ID instead of asking the server.
        /// </summary>
        private List<PropertyDef> _cachedPropertyDefs = new List<PropertyDef>();
        /// <summary>
        /// Value lists keyed by their numeric ID written as a decimal string. Keys match
        /// IndexField.List and GetList's id only in that exact form, for example "12" and not
        /// "012".
        /// </summary>
        private Dictionary<string, ObjType> _cachedValueLists = new Dictionary<string, ObjType>();
        /// <summary>
        /// Object classes keyed by ID string. CreateObject raises USER_UNKNOWN_OBJECT for a rule
        /// class missing here, so Init must have run before any upload.
        /// </summary>
        private Dictionary<string, MFilesAPI.ObjectClass> _cachedObjectClasses = new Dictionary<string, MFilesAPI.ObjectClass>();

        #endregion

        #region Other

        /// <summary>
        /// Never returns false. With no vault it returns true without probing. Any exception from
        /// the connection test is replaced by MFILES_CONNECTION_LOST, which carries the vault name.
        /// </summary>
        protected override bool IsValid()
        {
            try
            {
                _vault?.TestConnectionToVault();
            }
            catch
            {
                throw new ICException(ErrorCode.MFILES_CONNECTION_LOST, "Connection lost", string.Format("Lost connection to vault {0}", _vault?.Name));
            }

            return true;
        }
        #endregion

        #region Tools

        /// <summary>
        /// Settings for reading XML fragments. Fragment conformance accepts several top-level
        /// elements, and whitespace and comments are skipped, so only elements and their text reach
        /// the reader.
        /// </summary>
        protected XmlReaderSettings XmlReaderSettingsInit()
        {
            XmlReaderSettings settings = new XmlReaderSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment,
                IgnoreWhitespace = true,
                IgnoreComments = true
            };

            return settings;
        }

        #endregion

        #region IICWrapper

        /// <summary>
        /// The label is lower-cased first, so matching ignores case. Three forms are handled:
        /// "overwrite.&lt;anything&gt;", "descriptor" and "configuration". Any other label, or an
        /// empty one, returns an empty string.
        /// </summary>
        public override string GetParameter(string label)
        {
            Logger.TraceVerbose($"MFiles.Wrapper.GetParameter:: \"{label}\"");
            string response = "";

            if (string.IsNullOrEmpty(label))
            {
                return response;
            }
    
            label = label.ToLower();
            
            if (label.StartsWith("overwrite.") == true)
            {
                // Skips the ten characters of "overwrite.", so "overwrite.mode" yields "mode". A
                // bare "overwrite." leaves nothing and returns an empty string.
                string val = label.Substring(10);

                if (string.IsNullOrEmpty(val))
                {
                    return response;
                }

                // The same semicolon-separated list "0;1;2;4" is returned for every non-empty
                // suffix. The suffix only has to be present.
                StringBuilder builder = new StringBuilder();
                builder.Append("0");
                builder.Append(";");
                builder.Append("1;");
                builder.Append("2;");
                builder.Append("4");

                return builder.ToString();
            }
                 
            // The descriptor has one connection step with six parameters, followed by optional
            // objectType and objectClass steps. The database is not one of the listed parameters.
            if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase) == true)
            {
                response += "<descriptor>";
                response += "<step name=\"connection\">";
                response += "<parameter name=\"server\" type=\"server\"/>";
                response += "<parameter name=\"protocol\" type=\"protocol\"/>";
                response += "<parameter name=\"port\" type=\"port\"/>";
                response += "<parameter name=\"authmode\" type=\"authmode\"/>";
                response += "<parameter name=\"username\" type=\"username\"/>";
                response += "<parameter name=\"password\" type=\"password\"/>";
                response += "</step>";

                response += "<step name=\"objectType\" optional=\"true\"/>";
                response += "<step name=\"objectClass\" optional=\"true\"/>";
                response += "</descriptor>";
            }

            // Builds config, connection, ruleset and rule elements in that nesting. Connection
            // settings become attributes of the connection element, and the field elements from
            // WriteFields go inside the rule element. Values are inserted with string.Format as
            // they are.
            if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase) == true)
            {
                // Only the Crypto.Encrypt result is written into the password attribute; the
                // _password field is never written.
                string encryptedPassword = Crypto.Encrypt(_password);
                response += "<config target=\"DrareNo.MFiles.dll\">";
                response += "<connection ";
                response += string.Format("server=\"{0}\" ", _server);
                response += string.Format("protocol=\"{0}\" ", _protocol);
                response += string.Format("port=\"{0}\" ", _port);
                response += string.Format("authmode=\"{0}\" ", _authMode);
                response += string.Format("username=\"{0}\" ", _username);
                response += string.Format("password=\"{0}\" ", encryptedPassword);
                response += string.Format("database=\"{0}\">", _database);

                response += "<ruleset>";
                response += "<rule";

                // The name attribute is left out when ObjectName is "name" in any case. The type,
                // class and overwrite attributes are left out when their values are null or empty.
                if (ObjectName.Equals("name", StringComparison.InvariantCultureIgnoreCase) == false)
                {
                    response += string.Format(" name=\"{0}\"", ObjectName);
                }

                if (string.IsNullOrEmpty(ObjectType) == false)
                {
                    response += string.Format(" type=\"{0}\"", ObjectType);
                }

                if (string.IsNullOrEmpty(ObjectClass) == false)
                {
                    response += string.Format(" class=\"{0}\"", ObjectClass);
                }

                if (string.IsNullOrEmpty(Overwrite) == false)
                {
                    response += string.Format(" overwrite=\"{0}\"", Overwrite);
                }
                response += ">";

                response += WriteFields();

                response += "</rule>";
                response += "</ruleset>";
                response += "</connection>";
                response += "</config>";
            }

            return response;
        }

        /// <summary>
        /// Gives SetDatabases a fresh list before the server is disconnected. _vault and the three
        /// caches are left as they were.
        /// </summary>
        protected override void Reset()
        {  
            _databases = new List<Database>();
            _mfserver?.Disconnect();
        }

        /// <summary>
        /// Runs CreateObject once per rule in order and stops at the first exception. Rules already
        /// processed keep their uploads and their incremented counters.
        /// </summary>
        public override bool AddObject<T>(T ruleSetBase, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            Logger.TraceVerbose("MFiles.Wrapper.GetParameter::");
            // Materialises the files once, because each rule passes them to CreateObject, which
            // enumerates them again.
            IList<string> _files = files as IList<string> ?? files.ToList();        // Resolve possible multiple enumeration
    
            // Only Config.RuleSet is accepted. Each rule is then cast to Config.Rule, so a rule of
            // another type throws InvalidCastException.
            Config.RuleSet ruleSet = ruleSetBase as Config.RuleSet;
            if (ruleSet == null)
            {
                throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", "Provided ruleset is incompatible");
            }

            foreach (RuleBase ruleBase in ruleSet.Rules)
            {
                Config.Rule rule = (Config.Rule)ruleBase;
                if (CreateObject(rule, evaluator, fields, _files) != true)
                {
                    throw new ICException(ErrorLevel.WARNING, ErrorCode.INTERNAL_ERROR, string.Format("...Upload to M-Files failed"));
                } 
                
                this.Config.Debug(string.Format("...Upload to M-Files successful"));
                // Also counts a rule whose object was skipped under OverWrite.Ignore, because
                // CreateObject returns true in that case.
                ++rule.Counter;
            }

            return true;
        }

        /// <summary>
        /// Builds property values for the class's associated properties in class order. For each
        /// one it uses the first rule field whose Label equals the property definition ID. The name
        /// property also triggers a search for a live object of the same type and name, and the
        /// rule's OverWrite mode then decides the outcome: create a duplicate, skip, rename, or
        /// version the existing object. Workflow, class and owner properties and source files are
        /// added, then the object is created or checked out, updated and checked in.
        /// </summary>
        private bool CreateObject(Config.Rule rule, Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            MFilesAPI.ObjectClass mfObjectClass;
            _cachedObjectClasses.TryGetValue(rule.ObjectClass, out mfObjectClass);
            if (mfObjectClass == null)
            {
                throw new ICException(ErrorCode.USER_UNKNOWN_OBJECT, "Invalid object class", string.Format("Object class {0} not found", rule.ObjectClass));
            }

            // The property that holds the object's name and the class's default workflow. Only a
            // workflow value above 0 is acted on further down.
            int iNamePropertyDef = mfObjectClass.NamePropertyDef;
            int iWorkflow = mfObjectClass.Workflow;

            IList<string> _files = files as IList<string> ?? files.ToList();        // Resolve possible multiple enumeration

            AssociatedPropertyDefs associatedPropertyDefs = mfObjectClass.AssociatedPropertyDefs;

            PropertyValues propertyValues = new PropertyValues();
            // Running position for each PropertyValues.Add call, incremented after every property
            // except the owner property.
            int cProperties = 0;
            // Set to true when an existing object becomes the target (Overwrite) or creation is
            // skipped (Ignore). A true value suppresses the class property and sends control to
            // the check-out path.
            bool bCheckExists = false;
            ObjID oObjectId = null;

            // Fetches index fields from the vault on every call. GetObjectValue uses them to find
            // the value list behind a lookup property.
            List<IndexField> cachedIndexFields = GetIndexFields(rule.ObjectClass);

            foreach (AssociatedPropertyDef associatedPropertyDef in associatedPropertyDefs)
            {
                PropertyDef mfPropertyDef = _cachedPropertyDefs.Find(delegate (PropertyDef d) { return d.ID == associatedPropertyDef.PropertyDef; });
                // Matching fields end the scan with a break, except when the value is empty and
                // not required. In that case a later field with the same label can still supply
                // the value.
                foreach (Field field in rule.Fields)
                {
                    if (field.Label == mfPropertyDef.ID.ToString())
                    {
                        string sValue;
                        try
                        {
                            // Evaluation failures are wrapped as EVALUATE_EXPR, carrying the
                            // original expression text and the inner exception.
                            sValue = evaluator.Evaluate(field.Value, fields);
                        }
                        catch (Exception exn)
                        {
                            throw new ICException(ErrorCode.EVALUATE_EXPR, "Invalid expression",  string.Format("Invalid expression '{0}'", field.Value), exn);
                        }

                        if (mfPropertyDef.ID == iNamePropertyDef)
                        {
                            // Compute the object specific value for the input value
                            object sNewValue = GetObjectValue(cachedIndexFields, mfPropertyDef.DataType,
                                                                     field.Label, sValue);

                            // Search for object with same name and object type
                            SearchConditions conditions = new SearchConditions();

                            // First search condition: the object type ID must equal the rule's
                            // ObjectType, compared as a lookup value.
                            SearchCondition condition = new SearchCondition();
                            condition.ConditionType = MFConditionType.MFConditionTypeEqual;
                            SearchCondition scObjectType = condition;
                            scObjectType.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeObjectTypeID, null);
                            scObjectType.TypedValue.SetValue(MFDataType.MFDatatypeLookup, ToInt(rule.ObjectType));
                            conditions.Add(0, scObjectType);

                            condition = new SearchCondition();
                            condition.ConditionType = MFConditionType.MFConditionTypeEqual;
                            // Second search condition: the name property must equal the converted
                            // value. When conversion gave null, the condition looks for objects
                            // whose name property is empty.
                            condition.Expression.DataPropertyValuePropertyDef = mfPropertyDef.ID;
                            SearchCondition scPropertyValue = condition;
                            if (sNewValue != null )
                            {
                                scPropertyValue.TypedValue.SetValue(mfPropertyDef.DataType, sNewValue);
                            }
                            else
                            {
                                scPropertyValue.TypedValue.SetValueToNULL(mfPropertyDef.DataType);
                            }
                            conditions.Add(1, scPropertyValue);

                            condition = new SearchCondition();
                            condition.ConditionType = MFConditionType.MFConditionTypeEqual;
                            SearchCondition scObjectDeleted = condition;
                            // Third search condition: deleted objects are excluded, so a deleted
                            // object with the same name never counts as existing.
                            scObjectDeleted.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeDeleted, null);
                            scObjectDeleted.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, false);
                            conditions.Add(2, scObjectDeleted);

                            // No relevancy ranking, no sorting, at most one result and a 60-second
                            // search timeout. Only whether a match exists matters, plus the first
                            // match's ID for Overwrite.
                            ObjectSearchResults results = this._vault.ObjectSearchOperations.SearchForObjectsByConditionsEx(conditions,
                                MFSearchFlags.MFSearchFlagDisableRelevancyRanking,
                                false,
                                1,
                                60);
                            // With no match, every mode falls through and a new object is created
                            // with the evaluated name.
                            if (results.Count > 0)
                            {
                                bool bFound = true;
                                string sNewName;
                                switch (rule.Overwrite)
                                {
                                    // Creates a second object with the same name. The existing one
                                    // is left untouched.
                                    case ConfigBase.OverWrite.No:
                                        this.Config.Debug(string.Format("Object already exists -> creates an object with the same name ({0})", sValue));
                                        break;

                                    // Returns at once. No object is created or changed, and no
                                    // file is uploaded.
                                    case ConfigBase.OverWrite.Ignore:
                                        this.Config.Debug(string.Format("Object already exists with same name ({0})-> object creation ignored", sValue));
                                        bCheckExists = true;
                                        return bCheckExists;

                                    // Asks Renamer for candidate names and repeats the same
                                    // three-condition search for each one until a candidate has no
                                    // live match. For a lookup name property, each GetObjectValue
                                    // call may add a value list item for the candidate.
                                    case ConfigBase.OverWrite.Rename:
                                        Renamer oRenamer = Renamer.Init(sValue);
                                        sNewName = "";
                                        while (bFound == true)
                                        {
                                            sNewName = oRenamer.Next();
                                            sNewValue = GetObjectValue(cachedIndexFields, mfPropertyDef.DataType, field.Label, sNewName); 
                                            conditions = new SearchConditions();

                                            condition = new SearchCondition();
                                            condition.ConditionType = MFConditionType.MFConditionTypeEqual;
                                            scObjectType = condition;
                                            scObjectType.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeObjectTypeID, null);
                                            scObjectType.TypedValue.SetValue(MFDataType.MFDatatypeLookup, ToInt(rule.ObjectType));
                                            conditions.Add(0, scObjectType);

                                            condition = new SearchCondition();
                                            condition.ConditionType = MFConditionType.MFConditionTypeEqual;
                                            condition.Expression.DataPropertyValuePropertyDef = mfPropertyDef.ID;
                                            scPropertyValue = condition;
                                            if (sNewValue != null)
                                            {
                                                scPropertyValue.TypedValue.SetValue(mfPropertyDef.DataType, sNewValue);
                                            }
                                            else
                                            {
                                                scPropertyValue.TypedValue.SetValueToNULL(mfPropertyDef.DataType);
                                            }
                                            conditions.Add(1, scPropertyValue);

                                            condition = new SearchCondition();
                                            condition.ConditionType = MFConditionType.MFConditionTypeEqual;
                                            scObjectDeleted = condition;
                                            scObjectDeleted.Expression.SetStatusValueExpression(MFStatusType.MFStatusTypeDeleted, null);
                                            scObjectDeleted.TypedValue.SetValue(MFDataType.MFDatatypeBoolean, false);
                                            conditions.Add(2, scObjectDeleted);
                                                
                                            results = this._vault.ObjectSearchOperations.SearchForObjectsByConditionsEx(conditions,
                                                MFSearchFlags.MFSearchFlagDisableRelevancyRanking,
                                                false,
                                                1,
                                                60);
                                            bFound = results.Count > 0 ;
                                        }
                                        // Converts the name that was found to be free, so the
                                        // property written below holds the renamed value. The
                                        // Property log line further down still shows the evaluated
                                        // name.
                                        sNewValue = GetObjectValue(cachedIndexFields, mfPropertyDef.DataType, field.Label, sNewName);
                                        this.Config.Debug(string.Format("Object already exists -> creates object with new name ({0}->{1})", sValue, sNewName));
                                        break;

                                    // The search returns at most one object, so that object's ID
                                    // is used. With bCheckExists set, the object is later checked
                                    // out and updated instead of created.
                                    case ConfigBase.OverWrite.Overwrite:
                                        this.Config.Debug("Object already exists -> creates a new version for the first object found");
                                        foreach (ObjectVersion objVer in results)
                                        {
                                            oObjectId = objVer.ObjVer.ObjID;
                                            break;
                                        }
                                        bCheckExists = true;
                                        break;
                                }
                            }

                            // Reached in every mode except Ignore, so the name property is always
                            // sent, whether the object is new, renamed or versioned.
                            PropertyValue propValue = new PropertyValue();
                            propValue.PropertyDef = mfPropertyDef.ID;
                            if (sNewValue != null)
                            {
                                propValue.TypedValue.SetValue(mfPropertyDef.DataType, sNewValue);
                            }
                            else
                            {
                                propValue.TypedValue.SetValueToNULL(mfPropertyDef.DataType);
                            }
                            this.Config.Debug(string.Format("Property: {0}={1}", mfPropertyDef.Name, sValue));
                            propertyValues.Add(cProperties++, propValue);
                            break;
                        }
                        else if (string.IsNullOrEmpty(sValue))
                        {
                            if (associatedPropertyDef.Required == true)
                            {
                                throw new ICException(ErrorCode.WRONG_CONFIGURATION, "Invalid configuration", string.Format("Required property '{0}' is missing", mfPropertyDef.Name));
                            }
                        }
                        else
                        {
                            // Any other non-empty value is converted by data type. A conversion
                            // result of null is stored as an explicit NULL of the property's type.
                            PropertyValue propValue = new PropertyValue {PropertyDef = mfPropertyDef.ID };
                            object sNewValue = GetObjectValue(cachedIndexFields, mfPropertyDef.DataType, field.Label, sValue);
                            if (sNewValue != null)
                            {
                                propValue.TypedValue.SetValue(mfPropertyDef.DataType, sNewValue);
                            }
                            else
                            {
                                propValue.TypedValue.SetValueToNULL(mfPropertyDef.DataType);
                            }
                            this.Config.Debug(string.Format("Property: {0}={1}", mfPropertyDef.Name, sValue));
                            propertyValues.Add(cProperties++, propValue);
                            break;
                        }
                    }
                }
            }

            // Assigns the class's default workflow. For new objects, the block after creation then
            // moves the object into a workflow state.
            if (iWorkflow > 0)
            {
                PropertyValue propValue = new PropertyValue {PropertyDef = (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefWorkflow};
                propValue.TypedValue.SetValue(MFDataType.MFDatatypeLookup, iWorkflow);
                propertyValues.Add(cProperties++, propValue);
            }

            // The class property is sent only when creating. The SetProperties call for an
            // existing object receives no class property.
            if (bCheckExists == false)
            {
                // Add Object Class Property Value
                PropertyValue propValue = new PropertyValue();
                propValue.PropertyDef = (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefClass;
                propValue.TypedValue.SetValue(MFDataType.MFDatatypeLookup, mfObjectClass.ID);
                propertyValues.Add(cProperties++, propValue);
            }

            ObjType mfObjectType = _vault.ObjectTypeOperations.GetObjectType(ToInt(rule.ObjectType));
            // Object types that have an owner need the owner property. Its value comes from the
            // raw rule field whose Label equals the owner type's OwnerPropertyDef; that field is
            // not evaluated.
            if (mfObjectType.HasOwnerType == true)
            {
                ObjType ownerType = _vault.ObjectTypeOperations.GetObjectType(mfObjectType.OwnerType);
                string ownerValue = null; 
                foreach (Field field in rule.Fields)
                {
                    if (field.Label == ownerType.OwnerPropertyDef.ToString())
                    {
                        // Keeps the text after the first colon, so "Main:12" gives "12". Without a
                        // colon, IndexOf returns -1 and the whole string is kept. The last
                        // matching field wins.
                        ownerValue = field.Value.Substring(field.Value.IndexOf(":", StringComparison.Ordinal) + 1);
                        ownerValue = ownerValue.Substring(0);
                    }
                }

                PropertyValue propValue = new PropertyValue();
                propValue.PropertyDef = ownerType.OwnerPropertyDef;
                // If no field matched, ownerValue stays null and ToInt raises INTERNAL_ERROR.
                propValue.TypedValue.SetValue(MFDataType.MFDatatypeLookup, ToInt(ownerValue));
                propertyValues.Add(cProperties, propValue);
            }

            SourceObjectFiles sourceObjectFiles = new SourceObjectFiles();
            int cSourceObjectFiles = 0;
            bool bSingleFile = false;
            foreach (string filePath in _files)
            {
                // For example, "C:\in\report.pdf" becomes Title "report" and Extension "pdf"; the
                // relative path is resolved against the current directory.
                SourceObjectFile sourceObjectFile = new SourceObjectFile
                {
                    SourceFilePath = Path.GetFullPath(filePath),
                    Title = Path.GetFileNameWithoutExtension(filePath),
                    Extension = Path.GetExtension(filePath).TrimStart('.'),
                };
                sourceObjectFiles.Add(cSourceObjectFiles++, sourceObjectFile);
            }

            // Single-file mode needs an object type whose singular name is "Document" in any case,
            // plus exactly one file. Two files, or any other type name, keep multi-file behaviour.
            if ("Document".Equals(mfObjectType.NameSingular, StringComparison.InvariantCultureIgnoreCase) && sourceObjectFiles.Count == 1)
            {
                bSingleFile = true;
            }
            
            if (bCheckExists == false)
            {
                // Create a new object
                ObjectVersionAndProperties objInfoBegin = _vault.ObjectOperations.CreateNewObjectEx(ToInt(rule.ObjectType), propertyValues, mfObjectType.CanHaveFiles == true ? sourceObjectFiles : null, bSingleFile, true);
                oObjectId = objInfoBegin.VersionData.ObjVer.ObjID;

                // Reads the new version's workflow state and the states reachable from it, then
                // sets the first entry, states[1], since M-Files collections start at 1. The
                // version comment is explicitly cleared.
                if (iWorkflow > 0)
                {
                    ObjectVersionAndProperties objInfo = _vault.ObjectOperations.GetLatestObjectVersionAndProperties(oObjectId, true);
                    ObjectVersionWorkflowState objectVersionWorkflowState = _vault.ObjectPropertyOperations.GetWorkflowState(objInfo.ObjVer);
                    States states = _vault.WorkflowOperations.GetWorkflowStatesEx(iWorkflow, objectVersionWorkflowState.State.Value, objInfo.ObjVer);
                    objectVersionWorkflowState = new ObjectVersionWorkflowState {State = new PropertyValue {PropertyDef = (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefState, TypedValue = states[1].GetAsTypedValue()}, Workflow = new PropertyValue {PropertyDef = (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefWorkflow}, VersionComment = new PropertyValue {PropertyDef = (int)MFBuiltInPropertyDef.MFBuiltInPropertyDefVersionComment}};
                    objectVersionWorkflowState.Workflow.TypedValue.SetValue(MFDataType.MFDatatypeLookup, iWorkflow);
                    objectVersionWorkflowState.VersionComment.TypedValue.SetValueToNULL(MFDataType.MFDatatypeMultiLineText);
                    this._vault.ObjectPropertyOperations.SetWorkflowState(objInfo.ObjVer, objectVersionWorkflowState);
                }
            }
            else
            {
                // Version existing object
                if (_vault.ObjectOperations.IsObjectCheckedOut(oObjectId) == true)
                {
                    throw new ICException(ErrorCode.INTERNAL_ERROR, "Object is already checked out", "Object is already checked out");
                }

                ObjectVersion objectVersion = this._vault.ObjectOperations.CheckOut(oObjectId);

                // Everything between check-out and check-in is guarded. On any failure the
                // check-out is undone if it is still in place, then the exception is rethrown
                // unchanged.
                try
                {
                    this._vault.ObjectPropertyOperations.SetProperties(objectVersion.ObjVer, propertyValues);

                    if (mfObjectType.CanHaveFiles == true)
                    {
                        ObjectFiles objectFiles = this._vault.ObjectFileOperations.GetFiles(objectVersion.ObjVer);

                        // In multi-file mode, a source file whose Title equals an existing file's
                        // title replaces that file's content. A source file without such a match
                        // is added as a new file, so files are never removed.
                        if (bSingleFile == false)
                        {
                            // add all variant files
                            foreach (SourceObjectFile sourceObjectFile in sourceObjectFiles)
                            {
                                bool found = false;
                                foreach (ObjectFile objectFile in objectFiles)
                                {
                                    if (objectFile.Title == sourceObjectFile.Title)
                                    {
                                        this._vault.ObjectFileOperations.UploadFile(objectFile.ID, objectFile.FileVer.Version, 
                                            sourceObjectFile.SourceFilePath);
                                        found = true;
                                        break;
                                    }
                                }
                                if (found == false)
                                {
                                    this._vault.ObjectFileOperations.AddFile(objectVersion.ObjVer, sourceObjectFile.Title, sourceObjectFile.Extension, sourceObjectFile.SourceFilePath);
                                }
                            }
                        }
                        else
                        {
                            // replace first variant file
                            foreach (SourceObjectFile sourceObjectFile in sourceObjectFiles)
                            {
                                foreach (ObjectFile objectFile in objectFiles)
                                {
                                    this._vault.ObjectFileOperations.UploadFile(objectFile.ID, objectFile.FileVer.Version,
                                        sourceObjectFile.SourceFilePath);
                                    break;
                                }

                                break;
                            }
                        }
                    }

                    this._vault.ObjectOperations.CheckIn(objectVersion.ObjVer);
                }
                catch
                {
                    // The check is repeated so that a failure after CheckIn succeeded does not
                    // attempt to undo a check-out that no longer exists.
                    if (objectVersion != null && _vault.ObjectOperations.IsObjectCheckedOut(oObjectId))
                    {
                        this._vault.ObjectOperations.UndoCheckout(objectVersion.ObjVer);
                    }
                    throw;
                }
            }
            return true;
        }

		/// <summary>
		/// Converts an evaluated string into the value M-Files expects for the data type. It
		/// returns null when parsing fails, and callers store that as an explicit NULL. Lookup
		/// types resolve names to value list item IDs and add an item when none matches, which
		/// changes the vault.
		/// </summary>
		object GetObjectValue(List<IndexField> cachedIndexFields, MFDataType dataType, string label, string value)
		{
			object objectValue = null;

			switch (dataType)
			{
				// bool.TryParse accepts only "true" or "false" in any case, with surrounding
				// spaces. "1" or "yes" give null.
				case MFDataType.MFDatatypeBoolean:
					bool bObjectValue;
					if (bool.TryParse(value, out bObjectValue) == true)
						objectValue = bObjectValue;
					break;

				case MFDataType.MFDatatypeDate:
					objectValue = Tools.CreateDateTime(value);
					break;

				case MFDataType.MFDatatypeFloating:
					// Allows surrounding spaces, a leading sign, a decimal point, thousands
					// separators and an exponent. Currency symbols and parentheses are not in the
					// style set.
					const NumberStyles DoubleNumberStyle = NumberStyles.AllowLeadingWhite |
															NumberStyles.AllowTrailingWhite |
															NumberStyles.AllowLeadingSign   |
															NumberStyles.AllowDecimalPoint  |
															NumberStyles.AllowThousands     |
															NumberStyles.AllowExponent;
					objectValue = Tools.CreateDouble(value, DoubleNumberStyle);
					break;

				// "42" gives 42, while "4.2" or a value beyond the int range gives null.
				case MFDataType.MFDatatypeInteger:
					int iObjectValue;
					if (int.TryParse(value, out iObjectValue) == true)
						objectValue = iObjectValue;
					break;

				case MFDataType.MFDatatypeLookup:
					{
						// Finds the index field for this property so that its List value
						// identifies the value list to search and to add to. The cached value list
						// object is used only for the warning text.
						IndexField indexField = cachedIndexFields.Find(delegate (IndexField i) { return i.Id == label; });
						ObjType objectType = (_cachedValueLists.ContainsKey(indexField.List)) ? _cachedValueLists[indexField.List] : this._vault.ValueListOperations.GetValueList(ToInt(indexField.List));

						string sValue;
						string sPropertyValue = null;
						// Splits at the last colon into name and ID: "Acme:12" gives name "Acme"
						// and ID "12", and "a:b:12" gives name "a:b". This matches the "Name:ID"
						// entries built by GetList and GetData.
						if (value.Contains(":"))
						{
							int pos = value.LastIndexOf(":", StringComparison.Ordinal);
							sValue = value.Substring(0, pos);
							sPropertyValue = value.Substring(pos + 1);
						}
						else
						{
							sValue = value;
						}
						SearchCondition condition = new SearchCondition();
						condition.Expression.SetValueListItemExpression(MFValueListItemPropertyDef.MFValueListItemPropertyDefName, MFParentChildBehavior.MFParentChildBehaviorNone);
						condition.ConditionType = MFConditionType.MFConditionTypeEqual;
						condition.TypedValue.SetValue(MFDataType.MFDatatypeText, sValue);

						SearchConditions scCondition = new SearchConditions();
						scCondition.Add(0, condition);


						// With an ID part, the item must match both name and ID.
						if (sPropertyValue != null)
						{
							condition = new SearchCondition();
							condition.Expression.SetValueListItemExpression(MFValueListItemPropertyDef.MFValueListItemPropertyDefID, MFParentChildBehavior.MFParentChildBehaviorNone);
							condition.ConditionType = MFConditionType.MFConditionTypeEqual;
							condition.TypedValue.SetValue( MFDataType.MFDatatypeLookup, sPropertyValue);

							scCondition.Add(0, condition);
						}

						ValueListItemSearchResults results = this._vault.ValueListItemOperations.SearchForValueListItemsEx2(
																                    ToInt(indexField.List), 
																	                scCondition, false, 
																	                MFExternalDBRefreshType.MFExternalDBRefreshTypeNone, true, -1, 1);
						// Only the first result, results[1], is used. When an ID was given, it
						// must also equal that ID, otherwise the value remains unresolved.
						if (results.Count > 0)
						{
							if (sPropertyValue == null)
							{
								objectValue = results[1].ID;
							}
							else if (results[1].ID == ToInt(sPropertyValue))
							{
								objectValue = results[1].ID;
							}
						}

						// An unresolved value adds a new item named after the whole input, so
						// "Acme:12" with no match creates an item called "Acme:12". A failed add
						// only logs a warning and returns null.
						if (objectValue == null)
						{
							ValueListItem valueListItem = new ValueListItem();
							valueListItem.Name = value;                 // create a new item

							try
							{
								valueListItem = this._vault.ValueListItemOperations.AddValueListItem(ToInt(indexField.List), valueListItem, false);
								objectValue = valueListItem.ID;
							}
							catch
							{
								this.Config.Warn(string.Format("Adding '{0}' to '{1}' failed.", value, objectType.NamePlural));
							}
						}
					}
					break;

				case MFDataType.MFDatatypeMultiLineText:
					objectValue = value;
					break;
				
				case MFDataType.MFDatatypeMultiSelectLookup:
					{
						string[] sValues;
						// Commas take priority over semicolons: "Red;Blue,Green" splits into
						// "Red;Blue" and "Green". Entries are not trimmed, so "Red, Blue" searches
						// for " Blue".
						if (value.Contains(","))
						{
							sValues = value.Split(',');
						}
						else if (value.Contains(";"))
						{
							sValues = value.Split(';');
						}
						else
						{
							sValues = new [] {value};
						}

						IndexField indexField = cachedIndexFields.Find(delegate (IndexField i) { return i.Id == label; });
						ObjType objectType = (_cachedValueLists.ContainsKey(indexField.List)) ? _cachedValueLists[indexField.List] : this._vault.ValueListOperations.GetValueList(ToInt(indexField.List));

						// Each slot holds a resolved item ID, and 0 marks an entry that is not
						// resolved yet. Split always yields at least one element, so an array is
						// returned even when some entries stay 0.
						int[] iValues = new int[sValues.Length];
						for (int i = 0; i < sValues.Length; i++)
						{
							string sName;
							string valueProperty = null;
							if (sValues[i].Contains(":"))
							{
								int pos = sValues[i].LastIndexOf(":", StringComparison.Ordinal);
								sName = sValues[i].Substring(0, pos);
								valueProperty = sValues[i].Substring(pos + 1);
							}
							else
							{
								sName = sValues[i];
							}
							SearchCondition condition = new SearchCondition();
							condition.Expression.SetValueListItemExpression(MFValueListItemPropertyDef.MFValueListItemPropertyDefName, MFParentChildBehavior.MFParentChildBehaviorNone);
							condition.ConditionType = MFConditionType.MFConditionTypeEqual;
							condition.TypedValue.SetValue(MFDataType.MFDatatypeText, sName);

							SearchConditions scCondition = new SearchConditions();
							scCondition.Add(0, condition);


							if (valueProperty != null)
							{
								condition = new SearchCondition();
								condition.Expression.SetValueListItemExpression(MFValueListItemPropertyDef.MFValueListItemPropertyDefID, MFParentChildBehavior.MFParentChildBehaviorNone);
								condition.ConditionType = MFConditionType.MFConditionTypeEqual;
								condition.TypedValue.SetValue(MFDataType.MFDatatypeLookup, valueProperty);

								scCondition.Add(0, condition);
							}

							ValueListItemSearchResults results = this._vault.ValueListItemOperations.SearchForValueListItemsEx2(
																						ToInt(indexField.List),
																						scCondition, false,
																						MFExternalDBRefreshType.MFExternalDBRefreshTypeNone, true, -1, 1);
							if (results.Count > 0)
							{
								if (valueProperty == null)
								{
									iValues[i] = results[1].ID;
								}
								else if (results[1].ID == ToInt(valueProperty))
								{
									iValues[i] = results[1].ID;
								}
							}

							// Unlike the single lookup, the new item is named after the name part
							// only, without any ":ID" suffix. The warning still quotes the full
							// input.
							if (iValues[i] == 0)
							{
								ValueListItem valueListItem = new ValueListItem();
								valueListItem.Name = sName;         // create a new item

								try
								{
									valueListItem = this._vault.ValueListItemOperations.AddValueListItem(ToInt(indexField.List), valueListItem, false);
									iValues[i] = valueListItem.ID;
								}
								catch
								{
									this.Config.Warn(string.Format("Adding '{0}' to '{1}' failed.", value, objectType.NamePlural));
								}
							}
						}
						if (iValues.Length != 0)
						{
							objectValue = iValues;
						}
					}
					break;

				case MFDataType.MFDatatypeText:
					objectValue = value;
					break;

				case MFDataType.MFDatatypeTime:
					objectValue = Tools.CreateDateTime(value);
					break;

				case MFDataType.MFDatatypeTimestamp:
					objectValue = Tools.CreateDateTime(value);
					break;

				// objectValue stays null in this branch, so the caller stores an explicit NULL for
				// unhandled types.
				default:
					Config.Warn( $"GetObjectValue(): Unknown data type {dataType}. Using value {value} without conversion");
					break;
			}
			this.Config.Debug($"GetObjectValue(): {value}->{objectValue} ({dataType})");
            return objectValue;
		}

        /// <summary>
        /// The base class gets the first chance at the label. Each recognised label is matched
        /// ignoring case and its value is stored even when unchanged. A null value, or one
        /// differing other than in case, clears Connected and Logged, so the next Connect
        /// reconnects. Unknown labels return false.
        /// </summary>
        public override bool SetParameter(string label, string value)
        {
            Logger.TraceVerbose($"MFiles.Wrapper.SetParameter:: \"{label}\"");
            if (base.SetParameter(label, value) == true)
            {
                return true;    
            }

            if (label.Equals("server", StringComparison.InvariantCultureIgnoreCase) == true)
            {
                if ((value == null) || (value.Equals(_server, StringComparison.InvariantCultureIgnoreCase) == false))
                {
                    this.Connected = this.Logged = false;
                }
                    _server = value;
                    return true;
            }
                
            if (label.Equals("protocol", StringComparison.InvariantCultureIgnoreCase) == true)
            {
                if ((value == null) || (value.Equals(_protocol, StringComparison.InvariantCultureIgnoreCase) == false))
                {
                    this.Connected = this.Logged = false;
                }
                _protocol = value;
                return true;
            }

            if (label.Equals("port", StringComparison.InvariantCultureIgnoreCase) == true)
            {
                if ((value == null) || (value.Equals(_port, StringComparison.InvariantCultureIgnoreCase) == false))
                {
                    this.Connected = this.Logged = false;
                }
                _port = value;
                return true;
            }

            if (label.Equals("authmode", StringComparison.InvariantCultureIgnoreCase) == true)
            {
                if ((value == null) || (value.Equals(_authMode, StringComparison.InvariantCultureIgnoreCase) == false))
                {
                    this.Connected = this.Logged = false;
                }
                _authMode = value;
                return true;
            }

            if (label.Equals("username", System.StringComparison.InvariantCultureIgnoreCase) == true)
            {
                if ((value == null) || (value.Equals(_username, StringComparison.InvariantCultureIgnoreCase) == false))
                {
                    this.Connected = this.Logged = false;
                }
                _username = value;
                return true;
            }
            if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase) == true)
            {
                // The comparison ignores case, so a password that differs only in letter case
                // leaves the connection flags set.
                if ((value == null) || (value.Equals(_password, StringComparison.InvariantCultureIgnoreCase) == false))
                {
                    this.Connected = this.Logged = false;
                }
                _password = value;
                return true;
            }
            // A database change clears only Logged. The server connection is reused, and Connect
            // only needs to log into the other vault.
            if (label.Equals("database", System.StringComparison.InvariantCultureIgnoreCase) == true)
            {
                if ((value == null) || (value.Equals(_database, StringComparison.InvariantCultureIgnoreCase) == false))
                {
                    this.Logged = false;
                }
                _database = value;
                return true;
            }
            return false;    
        }

        /// <summary>
        /// Rebuilds the server connection only while Connected is false, then lists the vaults.
        /// When a database is set, it also logs into the vault and returns that result; otherwise
        /// it returns the connection state. Connect arguments are auth type, user, password,
        /// domain, protocol, server, endpoint, local computer name and whether anonymous
        /// connections are allowed, which is false here.
        /// </summary>
        public override bool Connect()
        {
            Logger.TraceVerbose("MFiles.Wrapper.Connect::");
            if (this.Connected == false)
            {
                this.Disconnect();
                _mfserver = new MFilesServerApplication();
  
                switch (_protocol.ToLower())
                {
                    // Local RPC needs no address or endpoint. Both fields are emptied, which also
                    // changes what the configuration output later reports.
                    case "ncalrpc":
                        _server = "";
                        _port = "";
                        goto case "ncacn_ip_tcp";
 
                    case "ncacn_ip_tcp":
                    case "ncacn_spx":
                    case "ncacn_http":
                        // _authMode must be exactly "0", "1" or "2". Any other text, including "
                        // 1", raises WRONG_CONFIGURATION.
                        switch (_authMode)
                        {
                            case "0":
                                _cx = _mfserver.Connect(MFAuthType.MFAuthTypeLoggedOnWindowsUser,
                                                        "", "", "",
                                                        _protocol, _server, _port, 
                                                        "", false);
                                break;

                            case "1":
                                string sDomain = "";
                                string sUser = "";                             
                                // "CORP\jdoe" gives domain "CORP" and user "jdoe". Without a
                                // backslash the domain stays empty.
                                if (string.IsNullOrEmpty(_username) == false && _username.Contains("\\") == true)
                                {
                                    int p = _username.IndexOf("\\", StringComparison.Ordinal);
                                    sDomain = _username.Substring(0, p);
                                    sUser = _username.Substring(p + 1); 
                                }
                                else
                                {
                                    sUser = _username ?? "";
                                }
                                _cx = _mfserver.Connect(MFAuthType.MFAuthTypeSpecificWindowsUser,
                                                         sUser, _password, sDomain,
                                                         _protocol, _server, _port,
                                                         "", false);
                                break;

                            case "2":
                                _cx = _mfserver.Connect(MFAuthType.MFAuthTypeSpecificMFilesUser,
                                                        _username, _password, "",
                                                        _protocol, _server, _port,
                                                        "", false);
                                break;

                            default:
                                throw new ICException(ErrorCode.WRONG_CONFIGURATION, "Invalid configuration", "Invalid authentication mode");                                 
                        }
                        break;

                    default:
                        throw new ICException(ErrorCode.WRONG_CONFIGURATION, "Invalid configuration", "Invalid protocol");
                }
                // SetDatabases either returns true or throws, so Connected becomes true here
                // whenever no exception occurs.
                this.Connected = SetDatabases();
            }

            if ((this.Connected == true) && (string.IsNullOrEmpty(_database) == false))
            {
                return this.Logged = Init();
            }
            return this.Connected;
        }
  
        /// <summary>
        /// Lists the online vaults into _databases, using each vault's GUID as Id and its name as
        /// Name. An empty list is reported as invalid credentials if the connection is anonymous,
        /// and as an unavailable server otherwise.
        /// </summary>
        private bool SetDatabases()
        {
            VaultsOnServer vaultsOnServer = _mfserver.GetOnlineVaults();
            if (vaultsOnServer == null || vaultsOnServer.Count == 0)
            {
                if (_cx == MFServerConnection.MFServerConnectionAnonymous)
                {
                    throw new ICException(ErrorCode.INVALID_CREDENTIALS, "Invalid credentials");
                }
                throw new ICException(ErrorCode.UNAVAILABLE_SERVER, "Unavailable server");
            }

            foreach (VaultOnServer vaultOnServer in vaultsOnServer)
            {
                try
                {
                    // A vault that refuses login is only traced and is still listed.
                    vaultOnServer.LogIn();
                }
                catch (Exception exn)
                {
                    Logger.TraceException(exn);
                }

                Database database = new Database
                {
                    Id = vaultOnServer.GUID,
                    Name = vaultOnServer.Name
                };
                this._databases.Add(database);
            }
            return true;
        }

        /// <summary>
        /// Logs into the vault whose GUID is in _database, then rebuilds all three caches from it.
        /// Every login failure, including a null vault, is reported as WRONG_DATABASE with the
        /// cause attached.
        /// </summary>
        private bool Init()
        {
            try
            {
                this._vault = this._mfserver.LogInToVault(_database);
                if (this._vault == null)
                {
                    throw new ICException(ErrorCode.UNAVAILABLE_SERVER, "Unavailable server", string.Format("Login to vault {0} returned null", _database));
                }
            }
            catch (Exception exn)
            {
                throw new ICException(ErrorCode.WRONG_DATABASE, "Invalid database", "Invalid database", exn);
            }

            _cachedPropertyDefs = new List<PropertyDef>();
            foreach (PropertyDef propertyDef in this._vault.PropertyDefOperations.GetPropertyDefs())
            {
                _cachedPropertyDefs.Add(propertyDef);
            }
            
            _cachedValueLists = new Dictionary<string, ObjType>();
            foreach (ObjType objType in this._vault.ValueListOperations.GetValueLists())
            {
                // Value lists with a repeated ID keep only the first entry. Classes below are
                // added without that guard.
                if (_cachedValueLists.ContainsKey(objType.ID.ToString()) == false)
                {
                    _cachedValueLists.Add(objType.ID.ToString(), objType);
                }
            }

            _cachedObjectClasses = new Dictionary<string, MFilesAPI.ObjectClass>();
            foreach (MFilesAPI.ObjectClass objectClass in this._vault.ClassOperations.GetAllObjectClasses())
            {
                _cachedObjectClasses.Add(objectClass.ID.ToString(), objectClass);
            }

            return true;
        }

        /// <summary>
        /// Returns the shared list itself when connected, so callers see later additions, and an
        /// empty new list when not connected.
        /// </summary>
        public override List<Database> GetDatabases()
        {
            Logger.TraceVerbose("MFiles.Wrapper.GetDatabases::");
            if (IsConnected() == false)
            {
                return new List<Database>();
            }

            return this._databases;
        }

        /// <summary>
        /// Returns object types that allow adding and that the session may add items to, using ID
        /// and singular name. The id only has to be non-empty; when empty it is replaced by the
        /// vault GUID and otherwise unused.
        /// </summary>
        public override List<ObjectType> GetObjectTypes(string id)
        {  
            Logger.TraceVerbose($"MFiles.Wrapper.GetObjectTypes:: \"{id}\"");
            List<ObjectType> collection = new List<ObjectType>();

            if (Prepare() == false)
            {
                return collection;
            }

            if (string.IsNullOrEmpty(id) == true)
            {
                id = this._vault.GetGUID();
            }
 
            if (string.IsNullOrEmpty(id) == true)
            {
                return collection;
            }

            ObjTypes objectTypes = this._vault.ObjectTypeOperations.GetObjectTypes();
            if (objectTypes == null)
            {
                return collection;
            }

            foreach (ObjType objType in objectTypes)
            {
                if (objType.AllowAdding == false)
                {
                    continue;
                }

                if (this._vault.SessionInfo.CheckObjectTypeAccess(objType.AccessControlList, MFObjectTypeAccess.MFObjectTypeAccessAddNewItems))
                {
                    ObjectType newObjectType = new ObjectType
                    {
                        Id = objType.ID.ToString(),
                        Name = objType.NameSingular,
                    };
                    
                    collection.Add(newObjectType);
                }
            }

            return collection;
        }

        /// <summary>
        /// The id is an object type ID and is required. Every class of that type is returned with
        /// its ID and name, without any access filtering.
        /// </summary>
        public override List<ObjectClass> GetObjectClasses(string id)
        {
            Logger.TraceVerbose($"MFiles.Wrapper.GetObjectClasses:: \"{id}\"");
            List<ObjectClass> collection = new List<ObjectClass>();

            if (Prepare() == false)
            {
                return collection;
            }

            if (string.IsNullOrEmpty(id) == true)
            {
                throw new ICException(ErrorCode.INVALID_PARAMETER, "Invalid parameter", "Object type expected");
            }

            int typeId = ToInt(id);
            ObjectClasses objectClasses = this._vault.ClassOperations.GetObjectClasses(typeId);
            if (objectClasses == null)
            {
                return collection;
            }

            foreach (MFilesAPI.ObjectClass objClass in objectClasses)
            {
                ObjectClass newObjectClass = new ObjectClass
                {
                    Id = objClass.ID.ToString(),
                    Name = objClass.Name
                };

                collection.Add(newObjectClass);
            }

            return collection;
        }

        /// <summary>
        /// Describes the editable properties of a class, falling back to the configured ObjectClass
        /// when id is empty. A property is Forbidden, and therefore hidden and left out, when the
        /// session cannot edit it, when it has an automatic value, or when its update type is not
        /// normal. For object types with an owner, a required owner field is appended; its Id
        /// matches what CreateObject looks for.
        /// </summary>
        public override List<IndexField> GetIndexFields(string id)
        {
            Logger.TraceVerbose($"MFiles.Wrapper.GetIndexFields:: \"{id}\"");
 
            if (String.IsNullOrEmpty(id))
            {
                id = ObjectClass;
            }
            if (string.IsNullOrEmpty(id))
            {
                throw new ICException(ErrorCode.INVALID_PARAMETER, "Invalid parameter", "Object class expected");
            }

            List<IndexField> collection = new List<IndexField>();

            if (Prepare() == false)
            {
                return collection;
            }

            int classId = ToInt(id);

            MFilesAPI.ObjectClass objClass = this._vault.ClassOperations.GetObjectClass(classId);
            int objectTypeId = objClass.ObjectType;
            AssociatedPropertyDefs associatedPropertyDefs = objClass.AssociatedPropertyDefs;

            foreach (AssociatedPropertyDef associatedPropertyDef in associatedPropertyDefs)
            {
                PropertyDef mfPropertyDef = _cachedPropertyDefs.Find(delegate (PropertyDef d) { return d.ID == associatedPropertyDef.PropertyDef; });

				IndexField indexField = new IndexField
				{
					Id = mfPropertyDef.ID.ToString(),
					Name = mfPropertyDef.Name,
					Multiline = false,
					Multiple = false,
					Required = associatedPropertyDef.Required,
					Dependent = (mfPropertyDef.DependencyRelation != MFDependencyRelation.MFDependencyRelationNone),
					External = false,
					Forbidden = (
						this._vault.SessionInfo.CheckPropertyDefAccess(mfPropertyDef.AccessControlList, MFPropertyDefAccess.MFPropertyDefAccessEdit) == false ||
						mfPropertyDef.AutomaticValueType != MFAutomaticValueType.MFAutomaticValueTypeNone ||
						mfPropertyDef.UpdateType != MFUpdateType.MFUpdateTypeNormal)
				};
				indexField.Hidden = indexField.Forbidden;
				indexField.Language = "";
				indexField.Link = mfPropertyDef.OwnerPropertyDef.ID.ToString();
				// Lookup properties carry their value list ID as a string, matching the cache keys
				// used by GetObjectValue. Other properties get an empty string.
				indexField.List = mfPropertyDef.BasedOnValueList ? mfPropertyDef.ValueList.ToString() : "";
				indexField.Unique = false;
				indexField.Value = "";

                switch (mfPropertyDef.DataType)
                {
                    case MFDataType.MFDatatypeBoolean:
                        indexField.Type = "Boolean";
                        break;
                    case MFDataType.MFDatatypeDate:
                        indexField.Type = "Date";
                        break;
                    case MFDataType.MFDatatypeFloating:
                        indexField.Type = "Float";
                        break;
                    case MFDataType.MFDatatypeInteger:
                        indexField.Type = "Integer";
                        break;
                    case MFDataType.MFDatatypeLookup:
                        indexField.Type = "List";
                        break;
                    case MFDataType.MFDatatypeMultiLineText:
                        indexField.Type = "String";
                        indexField.Multiline = true;
                        break;
                    case MFDataType.MFDatatypeMultiSelectLookup:
                        indexField.Type = "List";
                        indexField.Multiple = true;
                        break;
                    case MFDataType.MFDatatypeText:
                        indexField.Type = "String";
                        break;
                    case MFDataType.MFDatatypeTime:
                        indexField.Type = "DateTime";
                        break;
                    case MFDataType.MFDatatypeTimestamp:
                        indexField.Type = "DateTime";
                        break;
                    default:
                        indexField.Type = "String";
                        break;
                }

                if (indexField.Hidden == false)
                {
                    collection.Add(indexField);
                }
            }

            ObjType typeObject = this._vault.ObjectTypeOperations.GetObjectType(objectTypeId);
            if (typeObject.HasOwnerType == false)
            {
                return collection; 
            }

            ObjType ownerType = this._vault.ObjectTypeOperations.GetObjectType(typeObject.OwnerType);
            IndexField indexFieldOwner = new IndexField
            {
                Id = ownerType.OwnerPropertyDef.ToString(),
                Name = $"Owner ({ownerType.NameSingular})",
                Multiline = false,
                Multiple = false,
                Required = true,
                Dependent = false,
                External = false,
                Forbidden = false,
                Hidden = false,
                Language = "",
                Link = "",
                List = ownerType.ID.ToString(),
                Unique = false,
                Value = "",
                Type = "List"
            };

            collection.Add(indexFieldOwner);
                
            return collection;
        }

		/// <summary>
		/// Returns item names for a value list. For lists that are real object types, each entry
		/// becomes "Name:ID", which GetObjectValue splits back at the last colon to match by ID.
		/// </summary>
		public override List<string> GetList(string id)
		{
			Logger.TraceVerbose($"MFiles.Wrapper.GetList:: \"{id}\"");
			List<string> collection = new List<string>();

            if (Prepare() == false)
            {
                return collection;
            }

            int nObjectType = ToInt(id);
            ObjType mfValueList = (_cachedValueLists.ContainsKey(nObjectType.ToString())) ? _cachedValueLists[nObjectType.ToString()] : this._vault.ValueListOperations.GetValueList(nObjectType); 
            ValueListItems items = this._vault.ValueListItemOperations.GetValueListItems(nObjectType, false, MFExternalDBRefreshType.MFExternalDBRefreshTypeNone);
            if (items == null)
            {
                return collection;
            }

            if (mfValueList.RealObjectType == false)
            {
                foreach (ValueListItem item in items)
                {
                    collection.Add(item.Name);
                }
            }
            else
            {
                foreach (ValueListItem item in items)
                {
                    collection.Add($"{item.Name}:{item.ID}");
                }
            }

            return collection;
        }

		/// <summary>
		/// Lists the value lists the session may read. Each Id is the list ID, followed by
		/// ":OwnerTypeID" when the list has an owner type. GetData parses exactly that form.
		/// </summary>
		public override List<DataSource> GetDataSources()
		{
			Logger.TraceVerbose($"MFiles.Wrapper.GetDataSources::");
			List<DataSource> collection = new List<DataSource>();

			if (Prepare() == false)
			{
				return collection;
			}

			ObjTypes mfValueLists = this._vault.ValueListOperations.GetValueLists();
			foreach (ObjType mfValueList in mfValueLists)
			{
				if (this._vault.SessionInfo.CheckObjectAccess(mfValueList.AccessControlList, MFObjectAccess.MFObjectAccessRead) == false)
				{
					continue;
				}

				DataSource source = new DataSource();
				source.Id = $"{mfValueList.ID}{((mfValueList.HasOwnerType == true) ? $":{mfValueList.OwnerType}" : "")}";
				source.Name = mfValueList.NamePlural;

				collection.Add(source);
			}

			return collection;
		}

		/// <summary>
		/// Lists items as "Name:ID". For an id of the form "type:owner", each item is followed by
		/// ";OwnerName:OwnerID", so item "Sub" with ID 7 under owner "Main" with ID 3 gives
		/// "Sub:7;Main:3".
		/// </summary>
		public override List<string> GetData(string id)
		{
			Logger.TraceVerbose($"MFiles.Wrapper.GetData:: \"{id}\"");
			List<string> collection = new List<string>();

			if (Prepare() == false)
			{
				return collection;
			}

			int nObjectType;
			int nOwnerType = 0;
			int pos;

			// A colon at position 0 is not treated as a separator, so the whole id is parsed and
			// ToInt then fails.
			if ((pos = id.IndexOf(":", StringComparison.Ordinal)) > 0)
			{
				nObjectType = ToInt(id.Substring(0, pos));
				nOwnerType = ToInt(id.Substring(pos + 1));
			}
			else
			{
				nObjectType = ToInt(id);
			}
            if (nOwnerType > 0)
			{
                Dictionary<int, string> keys = new Dictionary<int, string>();
                Dictionary<string, List<string>> values = new Dictionary<string, List<string>>();

				ValueListItems ownerItems = this._vault.ValueListItemOperations.GetValueListItems(nOwnerType, false, MFExternalDBRefreshType.MFExternalDBRefreshTypeNone);
				if (ownerItems != null)
				{

					foreach (ValueListItem ownerItem in ownerItems)
					{
						keys.Add(ownerItem.ID, ownerItem.Name);
					}

					ValueListItems typelistItems = this._vault.ValueListItemOperations.GetValueListItems(nObjectType, false, MFExternalDBRefreshType.MFExternalDBRefreshTypeNone);
					if (typelistItems != null)
					{
						foreach (ValueListItem typeListItem in typelistItems)
						{
							// Owner names come from the owner list read above. An item whose
							// OwnerID is missing from that list makes the dictionary lookup throw.
							string sOwner = $"{keys[typeListItem.OwnerID]}:{typeListItem.OwnerID}";
							if (values.Keys.Contains(sOwner) == false)
							{
								values.Add(sOwner, new List<string>());
							}
							values[sOwner].Add($"{typeListItem.Name}:{typeListItem.ID}");
						}
					}

				}

				if (values.Keys.Count > 0)
				{
					foreach (string sKey in values.Keys)
					{
						List<string> lValues = values[sKey];
						if (lValues != null && lValues.Count > 0)
						{
							foreach (string sValue in lValues)
							{
								collection.Add($"{sValue};{sKey}");
							}
						}
					}
				}
			}
			else
			{
				ValueListItems items = this._vault.ValueListItemOperations.GetValueListItems(nObjectType, false, MFExternalDBRefreshType.MFExternalDBRefreshTypeNone);
				if (items != null)
				{
					foreach (ValueListItem item in items)
					{
						collection.Add($"{item.Name}:{item.ID}");
					}
				}
			}

			return collection;
        }

        /// <summary>
        /// Parses with int.TryParse in the current culture. Null, empty or non-numeric text raises
        /// INTERNAL_ERROR, which quotes the input.
        /// </summary>
        private static int ToInt(string s)
        {
            int iValue;
            if (int.TryParse(s, out iValue))
            {
                return iValue;
            }
            throw new ICException(ErrorCode.INTERNAL_ERROR, "Internal error", $"Unable to parse string \"{s}\" to int");
        }
        #endregion
    }
} 
