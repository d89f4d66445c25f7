using System;
using System.Collections.Generic;
using System.Globalization;

using TorroVan.API;
using TorroVan.Extensions;
using TorroVan.Messages;
using TorroVan.SDK.ExceptionHandling;
using TorroVan.SDK.Extensions;
using TorroVan.Services;
using TorroVan.Services.Cache;
using TorroVan.Tools;
using TorroVan.Types;
using System.Linq;

namespace TorroVan.SDK.Collections
{
    /// <summary>
    /// This class represents a collection of Index Models from the cache
    /// It implements the dictionary interface as to behave 
    /// exactly as a dictionary
    /// </summary>
    public class IndexModelsCollection : IContextCollection<MIndexModelInfo, MIndexModelInfo>
    {
        /// <summary>
        /// Context that supplies the service factory and session language for every lookup; set
        /// once by the constructor and never replaced.
        /// </summary>
        private Context _MyContext;
        /// <summary>
        /// Only Flush touches this list; no other shown member fills or reads it.
        /// </summary>
        private IList<MIndexModelInfo> _Values;

        /// <summary>
        /// Returns the index model with the code only.
        /// It will not load the child objects of the object types in cache.
        /// A new instance of the model is always returned:
        /// this means that changes to the model, when updated, may 
        /// not be detected by the service as these objects are stateless. 
        /// </summary>
        /// <param name="key">key model (case insensitive)</param>
        public new TorroVan.Messages.MIndexModelInfo this[string key]
        {
            get
            {
                // The string key is wrapped in an MCode and resolved through the MCode indexer, so
                // the null/empty check and the not-found exception come from there.
                return this[new MCode(key)];
            }
        }


        /// <summary>
        /// Returns the object with the key only.
        /// It will not load the child objects of the object types in cache.
        /// A new instance of the model is always returned:
        /// this means that changes to the model, when updated, may 
        /// not be detected by the service as these objects are stateless. 
        /// </summary>
        /// <param name="key">key (exact value)</param>
        public new MIndexModelInfo this[MCode key]
        {
            get
            {
                // A null MCode and an MCode with an empty code are both rejected as a null key.
                if (key == null || string.IsNullOrEmpty(key.Code))
                    throw new ArgumentNullException("key");
                TorroVan.Messages.MIndexModelInfo value;
                // A failed lookup is turned into IndexModelNotFoundException rather than returning
                // null.
                if (TryGetValue(key, out value))
                    return value;
                else
                    throw new IndexModelNotFoundException();
            }
        }


        /// <summary>
        /// Get a list of IndexModel values.
        /// </summary>
        public new IList<MIndexModelInfo> Values { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Gets the number of elements actually contained in the Dictionary.
        /// </summary>
        public new int Count { get { throw new NotImplementedException(); } }

        /// <summary>
        /// Constructor of the class, gets the reference to the parent context
        /// in order to retrieve the correct services when needed
        /// </summary> 
        /// <param name="ParentContext">ParentContext</param> 
        public IndexModelsCollection(Context ParentContext)
        {
            // The context is stored without a null check, so a null context only fails on the
            // first service lookup.
            _MyContext = ParentContext;
        }

        /// <summary>
        /// Gets the index model by code.
        /// </summary>
        /// <param name="key">code (case insensitive)</param>
        /// <param name="value">Model</param>
        public bool TryGetValue(string key, out MIndexModelInfo value)
        {
            // Empty strings are rejected here, before an MCode is built.
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            return TryGetValue(new MCode(key), out value);
        }

        /// <summary>
        /// Gets the index model by code.
        /// </summary> 
        /// <param name="key">code</param>
        /// <param name="value">model</param>
        public new bool TryGetValue(MCode key, out MIndexModelInfo value)
        {
            if (key == null || string.IsNullOrEmpty(key.Code)) throw new ArgumentNullException("key");

            // The out value stays null on every failure path.
            value = null;

            try
            {
                // The index model is fetched from the cache service on each call, so every call
                // returns whatever the service hands back for that code.
                var oService = _MyContext.ServiceFactory.GetCacheService<IIndexModelService>();
                value = oService.Load(key);
                return true;
            }
            catch (Exception)
            {
                // Any exception from the service, not only a missing model, is reported as false
                // and the cause is dropped.
                return false;
            }
        }

        /// <summary>
        /// Verifies if the object exists in cache. 
        /// </summary>
        /// <param name="key">code</param> 
        public bool ContainsKey(string key)
        {
            // Empty strings are rejected before delegating to the MCode overload.
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            return ContainsKey(new MCode(key));
        }

        /// <summary>
        /// Verifies if the index model exists in cache.
        /// </summary>
        /// <param name="Key">code</param> 
        public new bool ContainsKey(MCode key)
        {
            if (key == null || string.IsNullOrEmpty(key.Code)) throw new ArgumentNullException("key");

            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Adds an index model to cache.
        /// To add an item into cache, it needs to exist in the back-end database first.
        /// Can raise a unhandled exception if the index model does not exist (not found exception)
        /// </summary>
        /// <param name="Value">New model to add</param>
        public new bool Add(MIndexModelInfo value)
        {
            // A null model is rejected before anything else is attempted.
            if (value == null) throw new ArgumentNullException("value");

            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Updates an index model into cache.
        /// To update an item into cache, it needs to exist already in the cache dictionary.
        /// </summary>
        /// <param name="Value">The index model to update.</param> 
        public new bool Update(MIndexModelInfo value)
        {
            if (value == null) throw new ArgumentNullException("value");

            // The model is cast to MIndexModelCreateData to read its Code.
            if (ContainsKey(((TorroVan.Messages.MIndexModelCreateData)value).Code))
            {
                throw new System.NotImplementedException();
            }
            else
                throw new IndexModelNotFoundException();
        }

        /// <summary>
        /// Removes an index model from cache.
        /// This will not remove the item from back-end  database.
        /// </summary>
        /// <param name="key"></param>
        public new bool Remove(string key)
        {
            // An empty key is rejected before anything else is attempted.
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Removes a model from cache.
        /// This will not remove the index model from back-end database.
        /// </summary>
        /// <param name="key">code</param>
        public new bool Remove(MCode key)
        {
            // A null MCode and an empty code are both rejected before the existence check.
            if (key == null || string.IsNullOrEmpty(key.Code)) throw new ArgumentNullException("key");

            if (ContainsKey(key))
            {
                throw new System.NotImplementedException();
            }
            else
                throw new IndexModelNotFoundException(); 
        }

        /// <summary>
        /// Clears the cache
        /// </summary>
        public void Flush()
        {
            // Flush on a collection whose list was never set does nothing; otherwise the list is
            // emptied and then dropped.
            if (_Values != null)
            {
                _Values.Clear();
                _Values = null;
            }
        }

        /// <summary>
        /// Returns the associated IndexModel to the DCObject for a given Object Type
        /// reference. The cache is searched only and should return a value 
        /// </summary> 
        /// <param name="objTypeName">OT Code</param>
        /// <param name="value">out Value</param>
        public bool TryGetValueFromObjectType(string objTypeName, out MIndexModelInfo value)
        {
            // Empty object type names are rejected before building the MCode.
            if (string.IsNullOrEmpty(objTypeName)) throw new ArgumentNullException("objTypeName");
            return TryGetValueFromObjectType(new MCode(objTypeName), out value);
        }

        /// <summary>
        /// Returns the associated IndexModel to the DCObject for a given Object Type
        /// reference. The cache is searched only and should return a value 
        /// </summary> 
        /// <param name="ObjTypeCode">OT Code</param>
        /// <param name="value">out Value</param>
        public bool TryGetValueFromObjectType(MCode ObjTypeCode, out MIndexModelInfo value)
        {
            if (ObjTypeCode == null || string.IsNullOrEmpty(ObjTypeCode.Code)) throw new ArgumentNullException("ObjTypeCode");

            var objectTypeService = _MyContext.ServiceFactory.GetCacheService<IDCObjectTypeService>();
            // The object type is loaded first so that its IndexModel reference can be followed; a
            // load failure here propagates instead of returning false.
            var objTypeInstance = objectTypeService.Load(ObjTypeCode);
            
            return TryGetValueFromObjectType(objTypeInstance, out value);
        }

        /// <summary>
        /// This method get the IndexModel linked to an Obj. type.
        /// The Index Model is gotten from cache only. The Obj-Type linked to the pseudo-user
        /// could have granted permissions for the given user to the referenced Index Model
        /// which is not going to be obtained because it was navigated with the administrator user. 
        /// </summary>
        /// <param name="ObjTypeInstance">Instance of the Obj Type to navigate</param>
        /// <param name="value">Reference to the Index Model cache instance</param>
        /// <returns>True/False</returns> 
        public bool TryGetValueFromObjectType(TorroVan.Messages.MDCObjectTypeInfo ObjTypeInstance, out MIndexModelInfo value)
        {
            // The out value stays null whenever the load fails.
            value = null;
            try
            {
                // A null ObjTypeInstance throws inside the try and is reported as false like any
                // other failure.
                var oService = _MyContext.ServiceFactory.GetCacheService<IIndexModelService>();
                value = oService.Load(ObjTypeInstance.IndexModel);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Formats with the current culture's short date and long time patterns joined by a space,
        /// e.g. "dd/MM/yyyy HH:mm:ss" under a culture with those two patterns.
        /// </summary>
        private string GetDateTimeValue(DateTime DateValue)
        {
            DateTimeFormatInfo dtFormat = CultureInfo.CurrentCulture.DateTimeFormat;
            string shortPattern = dtFormat.ShortDatePattern;
            string longPattern = dtFormat.LongTimePattern;

            return DateValue.ToString(shortPattern + " " + longPattern);
        }

        /// <summary>
        /// This method will reformat a string based on the ExtraColumns indexModel FieldGroup / Field reference.
        /// </summary> 
        /// <param name="FieldInfo">The Field Group/Field Definition</param>
        /// <param name="field">string formatted containing the value to be exported.</param>
        /// <returns>Formatted string</returns> 
        public string GetFieldValue(MIndexModelFieldInfo FieldInfo, string field)
        {
            // Reading FieldInfo.Code.Code assumes Code itself is non-null; only the field and its
            // code string are checked.
            if (FieldInfo == null || string.IsNullOrEmpty(FieldInfo.Code.Code)) throw new ArgumentNullException("FieldInfo");
            // An empty raw value is rejected here, although the MIndexField overload would return
            // an empty string for it.
            if (string.IsNullOrEmpty(field)) throw new ArgumentNullException("field");

            var indexField = new MIndexField();
            // The raw value doubles as the field code so that the code check in the other overload
            // passes.
            indexField.Code = new MCode(field);//shortcut to avoid linq sentence
            indexField.Value = field;

            //Now using the indexed information available on each field the string can be formatted
            return GetFieldValue(FieldInfo, indexField); 
        }

        /// <summary>
        /// This method will reformat a string based on the ExtraColumns indexModel FieldGroup / Field reference.
        /// </summary>
        /// <param name="FieldInfo">The Field Group/Field Definition</param>
        /// <param name="Field">string formatted containing the value to be exported.</param>
        /// <returns>Formatted string</returns> 
        public string GetFieldValue(MIndexModelFieldInfo FieldInfo, MIndexField Field)
        {
            // Both the field definition and the field need a non-empty code.
            if (FieldInfo == null || string.IsNullOrEmpty(FieldInfo.Code.Code)) throw new System.ArgumentNullException("FieldInfo");
            // A field without a code is rejected even when it holds a value.
            if (Field == null || string.IsNullOrEmpty(Field.Code.Code)) throw new ArgumentNullException("Field");

            // The authority and thesaurus services are fetched before the type is known, so both
            // are requested even for plain fields.
            var oAuthorityCacheService = _MyContext.ServiceFactory.GetCacheService<IAuthorityListService>();
            DateTime oDate;
            var oThesaurusService = _MyContext.ServiceFactory.GetCacheService<IThesaurusService>();
            
            // An empty value is returned as an empty string with no type-specific formatting.
            if (string.IsNullOrEmpty(Field.Value))
                return string.Empty;

            // Authority list values are shown by their entry label in the session language,
            // falling back to the entry code; values with no entry are returned unchanged.
            if (FieldInfo.Type == ReservedObjects.RESERVED_FIELD_TYPE_AUTHORITY_LIST)
            {
                // The indexer on AuthorityLists is used, so an unknown authority list code may
                // throw rather than fall back.
                var columnAuthoriyItem = _MyContext.AuthorityLists[FieldInfo.AuthorityList].GetEntry(Field.Value);
                if (columnAuthoriyItem != null)
                    return columnAuthoriyItem.Labels.GetValueByLanguageOrDefault(_MyContext.Session.Database.Language.Code, columnAuthoriyItem.Code);
                else
                    return Field.Value;
            }
            else if (FieldInfo.Type == ReservedObjects.RESERVED_FIELD_TYPE_DATETIME)
            {
                // Date-time values are parsed as universal time and shifted to the local zone
                // before formatting, so a stored UTC value shows in the user's time.
                oDate = DateTime.Parse(Field.Value, null, System.Globalization.DateTimeStyles.AdjustToUniversal).UtcToLocal(TimeZoneInfo.Local);
                return GetDateTimeValue(oDate);
            }
            else if (FieldInfo.Type == ReservedObjects.RESERVED_FIELD_TYPE_DATE)
            {
                // Date values are parsed with the current culture and no time zone change, and
                // shown as the short date.
                oDate = DateTime.Parse(Field.Value);
                return oDate.ToShortDateString();
            }
            else if (FieldInfo.Type == ReservedObjects.RESERVED_FIELD_TYPE_TIME)
            {
                // Time values are parsed with the current culture and shown as the long time.
                oDate = DateTime.Parse(Field.Value);
                return oDate.ToLongTimeString();
            }
            else if (FieldInfo.Type == ReservedObjects.RESERVED_FIELD_TYPE_THESAURUS)
            {
                // The thesaurus concepts are scanned linearly, and the first concept whose code
                // matches the value exactly (case-sensitive) gives the label.
                var freeThesaurus = oThesaurusService.Load(FieldInfo.Thesaurus);
                foreach (MThesaurusConcept thesaurusConcept in freeThesaurus.Concepts)
                {
                    if (thesaurusConcept.Code.Code == Field.Value)
                        return thesaurusConcept.Labels.GetValueByLanguageOrDefault(_MyContext.Session.Database.Language.Code, thesaurusConcept.Code);
                }
                // An unmatched thesaurus value is returned as stored.
                return Field.Value;
            }
            else if (FieldInfo.Type == ReservedObjects.RESERVED_FIELD_TYPE_USER)
            {
                // A user code that the service cannot load raises the service's exception; there
                // is no fallback to the raw value.
                var userService = _MyContext.ServiceFactory.GetCacheService<IUserService>();
                var user = userService.Load(new MCode(Field.Value));
                // Shows the user's label in the session language, falling back to the user code.
                return user.Data.Labels.GetValueByLanguageOrDefault(_MyContext.Session.Database.Language.Code, user.Code);
            }
            else if (FieldInfo.Type == ReservedObjects.RESERVED_FIELD_TYPE_EXTERNAL_TABLE_LIST)
            {
                // External table values are matched by exact code, first match wins, and unmatched
                // values are returned as stored.
                var externalListTableService = _MyContext.ServiceFactory.GetCacheService<IExternalTableListService>();
                var oExternalTableList = externalListTableService.Load(FieldInfo.ExternalTableList);
                foreach (MExternalTableListValueData externalTableListItem in oExternalTableList.Values)
                {
                    if (externalTableListItem.Code.Code == Field.Value)
                        return externalTableListItem.Labels.GetValueByLanguageOrDefault(_MyContext.Session.Database.Language.Code, externalTableListItem.Code);
                }
                return Field.Value;
            }

            // Any other field type is returned unchanged.
            return Field.Value;
        }


        /// <summary>
        /// Gets a model reference based on the index field that has
        /// the Defining field property activated
        /// </summary>
        /// <param name="IndexFieldCode">The index field code</param>
        /// <returns>An instance of an index model</returns>
        /// <exception cref="TorroVan.SDK.ExceptionHandling.IndexModelNotFoundException">In case of not found</exception>
        public MIndexModelInfo GetIndexModelFromDefiningIndexField(MCode IndexFieldCode)
        {
            // Unlike the other members, a missing code raises ArgumentException, not
            // ArgumentNullException.
            if (IndexFieldCode == null || string.IsNullOrEmpty(IndexFieldCode.Code)) throw new System.ArgumentException("IndexFieldCode");

            var searchCriteria = new MIndexModelSearchCriteria();
            searchCriteria.DefiningField = IndexFieldCode;

            var indexModelService = _MyContext.ServiceFactory.GetCacheService<IIndexModelService>();

            // Several models can have the same defining field; the first result returned by the
            // service is used.
            var results = indexModelService.SearchWithCriteria(searchCriteria);

            // An empty result is reported as IndexModelNotFoundException.
            if (results.Count == 0)
                throw new IndexModelNotFoundException();

            return results[0];
        }

        /// <summary>
        /// Gets an index field value based on an index model's defining
        /// index field code
        /// </summary>
        /// <param name="IndexFieldCode">The index field code</param>
        /// <returns>A string containing the value</returns>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="TorroVan.SDK.ExceptionHandling.IndexModelNotFoundException"></exception>
        public string GetFieldValueFromIndexModelDefiningIndexField(MCode IndexFieldCode)
        {
            // A null code or an empty code string both raise ArgumentNullException.
            if (IndexFieldCode == null || string.IsNullOrEmpty(IndexFieldCode.Code))
                throw new System.ArgumentNullException("IndexFieldCode");


            // The cast needs the cache service to be a PresentationIndexModelService; any other
            // implementation throws InvalidCastException.
            var indexModelService = (PresentationIndexModelService)_MyContext.ServiceFactory.GetCacheService<IIndexModelService>();
            // Looks up the model whose defining field has this code.
            var model = indexModelService.GetIndexModelDefiningField(IndexFieldCode);

            //Use fields in order to get the correct label
            foreach (var group in model.Groups)
            {
                foreach (var field in group.Fields)
                {
                    // Field codes are compared exactly (case-sensitive) across all groups, and the
                    // first match gives the field label.
                    if (field.Code.Code == IndexFieldCode.Code)
                        return field.Labels.GetValueByLanguageOrDefault(_MyContext.Session.Database.Language.Code, field.Code);
                }
            }

            // When no field matches, the code itself is returned as the label.
            return IndexFieldCode.Code;
        }

        /// <summary>
        /// Gets an index field value based on an index model's defining
        /// index field code
        /// </summary>
        /// <param name="IndexFieldCode">The index field code</param>
        /// <returns>A string containing the value</returns>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="TorroVan.SDK.ExceptionHandling.IndexModelNotFoundException"></exception>
        public string GetFieldValueFromIndexModelDefiningIndexField(MIndexModelInfo IndModInfo, MCode IndexFieldCode)
        {
            // The code is checked before the model, so a call with both missing reports
            // IndexFieldCode.
            if (IndexFieldCode == null || string.IsNullOrEmpty(IndexFieldCode.Code))
                throw new System.ArgumentNullException("IndexFieldCode");

            if (IndModInfo == null)
                throw new System.ArgumentNullException("IndModInfo");

            //Use fields in order to get the correct label
            foreach (var group in IndModInfo.Groups)
            {
                // Same label search as the other overload, but on the model the caller passes in,
                // with no service call.
                foreach (var field in group.Fields)
                {
                    if (field.Code.Code == IndexFieldCode.Code)
                        return field.Labels.GetValueByLanguageOrDefault(_MyContext.Session.Database.Language.Code, field.Code);
                }
            }

            // When no field matches, the code itself is returned as the label.
            return IndexFieldCode.Code;
        }

    }
}
