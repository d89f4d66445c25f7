/*
 * Resolves index field values and display paths for document objects, takes a value from parent
 * objects when an object has none, and caches what it loads to cut service calls. Four
 * dictionaries are shared across calls: object code to parent code, object code to loaded info,
 * object type to index model, and object type to its root flag. GetFieldValue and ProcessHierarchy
 * call each other to climb one parent at a time, while GetPathforField uses AddParentToPath to
 * collect parent labels up to a root-type object. Parent links come from CacheHierarchy or from a
 * parent search in GetParentCode, and Clear(false) drops per-object entries but keeps per-type
 * ones.
 */
using TorroVan.Messages;
using TorroVan.SDK.Extensions;
using TorroVan.Services;
using TorroVan.Services.Cache;
using System.Collections.Generic;
using System.Text;

namespace TorroVan.SDK.Tools
{
    public class DCObjectFieldValueCache
    {
        IDCObjectService objectService;
        IDCObjectTypeService typeService;
        PresentationIndexModelService indexModelService;
        /// <summary>
        /// Both object dictionaries are keyed by the code string, and every add is guarded, so the
        /// first entry stored for a code is never replaced.
        /// </summary>
        IDictionary<string, string> objectToParent;
        IDictionary<string, MDCObjectInfo> objectToInfo;
        IDictionary<MCode, MCode> typeToModel;
        /// <summary>
        /// Maps an object type to the IsRoot flag from the type service. A root type ends the
        /// card-less value lookup and the path walk.
        /// </summary>
        IDictionary<MCode, bool> rootTypes;

        public DCObjectFieldValueCache(IDCObjectService objectService, IDCObjectTypeService typeService, PresentationIndexModelService indexModelService)
        {
            this.objectService = objectService;
            this.typeService = typeService;
            this.indexModelService = indexModelService;
            objectToParent = new Dictionary<string, string>();
            objectToInfo = new Dictionary<string, MDCObjectInfo>();
            typeToModel = new Dictionary<MCode, MCode>();
            rootTypes = new Dictionary<MCode, bool>();
        }

        public string GetFieldValue(MDCObjectInfo objectInfo, MCode code)
        {
            MIndexModelFieldInfo fieldInfo = indexModelService.GetFieldDefinition(code);

            MDCObjectInfo cachedInfo = null;
            // Only the first info seen for a code is cached, and the rest of this method still
            // reads the objectInfo passed in, not the cached copy.
            if (!objectToInfo.TryGetValue(objectInfo.Code.Code, out cachedInfo))
            {
                objectToInfo.Add(objectInfo.Code.Code, objectInfo);
            }

            MIndexCard indexCard = objectInfo.IndexCard;
            // Without an index card the value can only come from a parent, and only for a non-root
            // type. A root type with no card gives an empty string.
            if (indexCard == null)
            {
                bool rootType = false;
                if (!rootTypes.TryGetValue(objectInfo.Properties.ObjectType, out rootType))
                {
                    MDCObjectTypeInfo type = typeService.Load(objectInfo.Properties.ObjectType);
                    rootTypes.Add(type.Code, type.IsRoot);
                }

                if (rootTypes.TryGetValue(objectInfo.Properties.ObjectType, out rootType) && !rootType)
                {
                    string theValue = ProcessHierarchy(objectInfo, fieldInfo);
                    if (!string.IsNullOrEmpty(theValue))
                    {
                        return theValue;
                    }
                }

                return string.Empty;
            }

            MCode objectModel = null;
            // Loads the type once per object type and records its root flag too, so later calls
            // for the same type skip typeService.
            if (!typeToModel.TryGetValue(objectInfo.Properties.ObjectType, out objectModel))
            {
                MDCObjectTypeInfo type = typeService.Load(objectInfo.Properties.ObjectType);
                MCode modelCode = type.IndexModel;
                typeToModel.Add(objectInfo.Properties.ObjectType, modelCode);

                bool rootType = false;
                if (!rootTypes.TryGetValue(type.Code, out rootType))
                {
                    rootTypes.Add(type.Code, type.IsRoot);
                }
            }

            MCode objectType = objectInfo.Properties.ObjectType;
            MCode objectModelType = typeToModel[objectType];


            string value = string.Empty;
            // Fields are matched by code string across every group, and each match's formatted
            // value is followed by ';'. For example, matches "A" and "B" give "A;B;", which the
            // step below trims to "A;B".
            foreach (MIndexGroup group in indexCard.Groups)
            {
                foreach (MIndexField field in group.Fields)
                {
                    MIndexModelFieldInfo curFieldInfo = indexModelService.GetFieldDefinition(field.Code);
                    if (field.Code.Code == fieldInfo.Code.Code)
                    {
                        value += Context.Current.IndexModels.GetFieldValue(curFieldInfo, field) + ";";
                    }
                }
            }

            int index = value.LastIndexOf(';');
            if (index >= 0)
            {
                value = value.Remove(index);
            }

            // An empty result, including a single match whose value is empty, falls back to the
            // parent's value. Unlike the card-less branch, this one does not check whether the
            // object's type is root first.
            if (string.IsNullOrEmpty(value))
            {
                return ProcessHierarchy(objectInfo, fieldInfo);
            }

            return value;
        }

        /// <summary>
        /// With full = false the type caches, which depend only on type definitions, are kept. With
        /// true, types are loaded again on next use.
        /// </summary>
        public void Clear(bool full)
        {
            objectToInfo.Clear();
            objectToParent.Clear();
            if (full)
            {
                typeToModel.Clear();
                rootTypes.Clear();
            }
        }

        public string GetPathforField(MDCObjectInfo objectInfo, string language)
        {
            List<string> parents = new List<string>();

            MDCObjectInfo cachedInfo = null;
            if (!objectToInfo.TryGetValue(objectInfo.Code.Code, out cachedInfo))
            {
                objectToInfo.Add(objectInfo.Code.Code, objectInfo);
            }

            bool rootType = false;
            if (!rootTypes.TryGetValue(objectInfo.Properties.ObjectType, out rootType))
            {
                MDCObjectTypeInfo type = typeService.Load(objectInfo.Properties.ObjectType);
                rootTypes.Add(type.Code, type.IsRoot);
                rootType = type.IsRoot;
            }

            // A root-type object gets a single space, not an empty string.
            if (rootType)
            {
                return " ";
            }

            AddParentToPath(parents, objectInfo, language);

            // The parents list holds labels nearest first, so it is written in reverse: parent F
            // under root R gives [F, R] and the path "/R/F". The object's own label is not
            // included, and an object with no parent found gives "/".
            StringBuilder path = new StringBuilder("/");
            for (int i = parents.Count - 1; i >= 0; i--)
            {
                path.Append(parents[i]);
                if (i > 0)
                    path.Append("/");
            }

            return path.ToString();
        }

        /// <summary>
        /// Seeds a known child-parent link so later lookups skip the parent search. Existing
        /// entries for either code are left as they are.
        /// </summary>
        public void CacheHierarchy(MDCObjectInfo child, MDCObjectInfo parent)
        {
            if (!objectToParent.ContainsKey(child.Code.Code))
            {
                objectToParent.Add(child.Code.Code, parent.Code.Code);
            }
            if (!objectToInfo.ContainsKey(child.Code.Code))
            {
                objectToInfo.Add(child.Code.Code, child);
            }
            if (!objectToInfo.ContainsKey(parent.Code.Code))
            {
                objectToInfo.Add(parent.Code.Code, parent);
            }
        }

        /// <summary>
        /// Adds the parent's label in the given language, with the parent code passed as the
        /// default, then recurses from the parent until a root-type parent has been added. Both
        /// branches do the same steps. The first also finds and caches the parent link, and returns
        /// without adding anything when no parent exists.
        /// </summary>
        private void AddParentToPath(List<string> path, MDCObjectInfo objectInfo, string language)
        {
            string parentCode = string.Empty;
            if (!objectToParent.TryGetValue(objectInfo.Code.Code, out parentCode))
            {
                parentCode = GetParentCode(objectInfo.Code);
                if (string.IsNullOrEmpty(parentCode))
                {
                    return;
                }
                objectToParent.Add(objectInfo.Code.Code, parentCode);

                MDCObjectInfo parent = null;
                if (!objectToInfo.TryGetValue(parentCode, out parent))
                {
                    parent = objectService.Load(new MCode(parentCode));
                    objectToInfo.Add(parentCode, parent);
                }

                bool rootType = false;
                if (!rootTypes.TryGetValue(parent.Properties.ObjectType, out rootType))
                {
                    MDCObjectTypeInfo type = typeService.Load(parent.Properties.ObjectType);
                    rootTypes.Add(type.Code, type.IsRoot);
                    rootType = type.IsRoot;
                }

                string value = parent.Properties.Labels.GetValueByLanguageOrDefault(language, new MCode(parentCode));

                path.Add(value);
                if (!rootType)
                {
                    AddParentToPath(path, parent, language);
                }
            }
            else
            {
                MDCObjectInfo child = null;
                if (!objectToInfo.TryGetValue(parentCode, out child))
                {
                    child = objectService.Load(new MCode(parentCode));
                    objectToInfo.Add(parentCode, child);
                }

                string val = child.Properties.Labels.GetValueByLanguageOrDefault(language, new MCode(parentCode));

                path.Add(val);


                bool rootType = false;
                if (!rootTypes.TryGetValue(child.Properties.ObjectType, out rootType))
                {
                    MDCObjectTypeInfo type = typeService.Load(child.Properties.ObjectType);
                    rootTypes.Add(type.Code, type.IsRoot);
                    rootType = type.IsRoot;
                }

                if (!rootType)
                {
                    AddParentToPath(path, child, language);
                }
            }
        }

        /// <summary>
        /// Moves one level up: it finds the parent code (cached or searched), loads the parent info
        /// if it is not cached, and asks GetFieldValue for the same field on the parent. Returns an
        /// empty string when there is no parent.
        /// </summary>
        private string ProcessHierarchy(MDCObjectInfo objectInfo, MIndexModelFieldInfo fieldInfo)
        {
            string parentCode = string.Empty;
            if (!objectToParent.TryGetValue(objectInfo.Code.Code, out parentCode))
            {
                parentCode = GetParentCode(objectInfo.Code);
                if (string.IsNullOrEmpty(parentCode))
                {
                    return string.Empty;
                }
                objectToParent.Add(objectInfo.Code.Code, parentCode);
            }

            MDCObjectInfo info = null;
            if (!objectToInfo.TryGetValue(parentCode, out info))
            {
                info = objectService.Load(new MCode(parentCode));
                objectToInfo.Add(parentCode, info);
            }

            return GetFieldValue(info, fieldInfo.Code);
        }

        /// <summary>
        /// Callers have already missed objectToParent, so this normally runs a parent-of search and
        /// takes the first code returned, leaving caching to the caller. Returns an empty string
        /// when the search finds nothing.
        /// </summary>
        private string GetParentCode(MCode childCode)
        {
            string parentCode = string.Empty;
            if (!objectToParent.TryGetValue(childCode.Code, out parentCode))
            {
                DCObjectQueryBuilder builder = new DCObjectQueryBuilder();
                builder.AddParentOfCriteria(childCode);
                IList<MCode> result = objectService.SearchId(builder.SearchCriteria).Results;
                if (result.Count > 0)
                    parentCode = result[0].Code;
            }
            return parentCode;
        }

        /// <summary>
        /// Returns the code of the object a shortcut points to, or null when ShortcutData is not
        /// set.
        /// </summary>
        private string GetShortcutObjectCode(MDCObjectInfo shortcut)
        {
            if (shortcut.ShortcutData != null)
            {
                return shortcut.ShortcutData.Code;
            }
            return null;
        }
    }
}
