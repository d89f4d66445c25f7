/*
 * Connects to the document server over COM and presents it to the host as a tree of string ids for
 * folders, case definitions, cases, categories, documents and document streams, told apart by the
 * number and place of '@' separators. Connect logs on, temporarily rewrites the client's registry
 * transport settings, and caches the accessible folder, category and case definition lists that
 * browsing and path building read. TheFieldMapper turns server fields into generic IndexField
 * entries whose Link ties category fields to case definition fields. Archiving runs AddObject and
 * then CreateDocument, which finds an auto-append target, fills the index card, finds or creates a
 * case when needed, and archives the files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Microsoft.Win32;
using DrareNo.Base;

namespace DrareNo.Therefore
{
    using Therefore = global::Therefore;

    /// <summary>
    /// Connector wrapper for the document server. It maps folders, case definitions, cases,
    /// categories, documents and document streams onto string node ids, and it builds index data
    /// when archiving.
    /// </summary>
    internal class Wrapper : Base.Wrapper
    {
        public class Context
        {
            public Context() { }
        }

        /// <summary>
        /// GetTheNodeType returns one of these values for each id. GetNode and GetNodes have no
        /// branch for Unsupported, so such an id gives an empty node or an empty list.
        /// </summary>
        enum TheNodeType
        {
            Unsupported,
            /// <summary>
            /// A bare integer such as "12". An empty id counts as folder "0", the root.
            /// </summary>
            Folder,
            CaseDefinition,
            Case,
            /// <summary>
            /// The number followed by '@', e.g. "5@".
            /// </summary>
            Category,
            CaseCategory,
            /// <summary>
            /// Document number, '@', then the category id, e.g. "100@5@".
            /// </summary>
            CategoryDocument,
            CaseCategoryDocument,
            /// <summary>
            /// A category document id plus ":stream index", e.g. "100@5@:2" for stream 2 of
            /// document 100.
            /// </summary>
            CategoryDocumentFile,
            CaseCategoryDocumentFile
        }

        /// <summary>
        /// Adapts a category or case definition field to the generic IndexField. It decides type,
        /// visibility, list source, cascade link and whether a value is required.
        /// </summary>
        private class TheFieldMapper : IndexField
        {
            /// <summary>
            /// Used only to build list ids through the wrapper's id builders, so list ids share the
            /// node and object type id format.
            /// </summary>
            private readonly Wrapper _owner;

            /// <summary>
            /// Label, table and image fields never carry a value. Custom fields that are hidden
            /// single keywords or hidden foreign types are also skipped. The constructor throws
            /// NotSupportedException for these, and callers catch that to skip the field.
            /// </summary>
            public static bool Ignore(Therefore.API.ITheCategoryField theCategoryField)
            {
                if (theCategoryField.FieldType == Therefore.API.TheCategoryFieldType.LabelField
                || theCategoryField.FieldType == Therefore.API.TheCategoryFieldType.TableField
                || theCategoryField.FieldType == Therefore.API.TheCategoryFieldType.ImageField)
                    return true;
                // Only custom fields are tested for hidden keyword or foreign types. A hidden
                // single keyword of another type passes here, but IsForbidden marks it forbidden,
                // so the callers drop it as hidden and forbidden.
                if (theCategoryField.FieldType == Therefore.API.TheCategoryFieldType.CustomField)
                {
                    if (theCategoryField.IsSingleKeyword && !theCategoryField.Visible)
                        return true;
                    if(theCategoryField.IsForeignDatatype && !theCategoryField.Visible)
                        return true;
                }
                return false;
            }

            public TheFieldMapper(Wrapper owner, Therefore.API.ITheCategory theCategory, Therefore.API.ITheCaseDefinition theCaseDefinition, Therefore.API.ITheCategoryField theCategoryField, List<Therefore.API.ITheCategoryField> theCaseDefinitionFields)
            {
                if(Ignore(theCategoryField))
                {
                    throw new System.NotSupportedException();
                }
                this._owner = owner;
                // The field number as text is the IndexField id. Rule field labels and
                // CreateCategoryIndexCard look fields up by this same string.
                this.Id = theCategoryField.FieldNo.ToString();
                // Type is set before List below, because List is filled only when Type is "List".
                this.Type = GetType(theCategory, theCategoryField);
                // Fields inside a table are named "Table#Column", e.g. "Items#Amount", so columns
                // with the same caption in different tables stay apart.
                this.Name = (this.BelongsToTable(theCategoryField)) ? string.Format("{0}#{1}", theCategory.GetFieldByFieldNo(theCategoryField.BelongsToTable).Caption, theCategoryField.Caption) : theCategoryField.Caption;
                this.Multiline = false;
                // Values for a multiple keyword are later split on ',' by GetFieldValue.
                this.Multiple = theCategoryField.IsMultipleKeyword;
                // Auto-append fields are marked Unique, because SearchDocumentForAutoAppend uses
                // them to find the document to append to.
                this.Unique = theCategory.IsAutoAppendField(theCategoryField.FieldNo);
                this.Hidden = !theCategoryField.Visible;
                // IsDependent, IsExternal and IsForbidden use only the category and the field, so
                // their order here does not matter. Only Link and Required are order-sensitive.
                this.Dependent = TheFieldMapper.IsDependent(theCategory, theCategoryField);
                this.External = IsExternal(theCategory, theCategoryField);
                this.Forbidden = IsForbidden(theCategory, theCategoryField);
                this.Language = "";
                // Link must be set before Required is computed, because IsMandatory reads
                // this.Link.
                this.Link = GetLink(theCategory, theCategoryField, theCaseDefinitionFields);
                // The list id has the form "objectType/fieldNo". GetList parses it by splitting at
                // the last '/'.
                this.List = (this.Type == "List") ? GetList(theCategory, theCategoryField, theCaseDefinition) : "";
                this.Required = IsMandatory(theCategoryField, theCaseDefinitionFields);
                this.Value = "";
            }

            /// <summary>
            /// This overload skips the Ignore test, so a table or image field of a case definition
            /// is mapped rather than rejected. GetCaseDefinitionFields has already removed label
            /// fields.
            /// </summary>
            public TheFieldMapper(Wrapper owner, Therefore.API.ITheCaseDefinition theCaseDefinition, Therefore.API.ITheCategoryField theCaseDefinitionField, string link)
            {
                this._owner = owner;
                this.Id = theCaseDefinitionField.FieldNo.ToString();
                this.Type = GetType(theCaseDefinition, theCaseDefinitionField);
                this.Name = (this.BelongsToTable(theCaseDefinitionField)) ? string.Format("{0}#{1}", theCaseDefinition.GetFieldByFieldNo(theCaseDefinitionField.BelongsToTable).Caption, theCaseDefinitionField.Caption) : theCaseDefinitionField.Caption;
                this.Multiline = false;
                this.Multiple = theCaseDefinitionField.IsMultipleKeyword;
                // Case definition fields never count as unique and never as forbidden. Only
                // category fields take part in auto-append.
                this.Unique = false;
                this.Hidden = !theCaseDefinitionField.Visible;
                // The case definition overloads of IsDependent and IsExternal are chosen by the
                // ITheCaseDefinition argument.
                this.Dependent = TheFieldMapper.IsDependent(theCaseDefinition, theCaseDefinitionField);
                this.External = IsExternal(theCaseDefinition, theCaseDefinitionField);
                this.Forbidden = false;
                this.Language = "";
                // For case definition fields, Link carries the id of the category field they were
                // matched to, or null when built from the case definition alone.
                this.Link = link;
                // Gives e.g. "@7/12" for field 12 of case definition 7. GetList(string) resolves
                // this form through TryGetTheCaseDefinitionId.
                this.List = (this.Type == "List") ? GetList(theCaseDefinition, theCaseDefinitionField) : "";
                // Only counters make a case definition field optional here. Link is not consulted,
                // unlike the category overload.
                this.Required = IsMandatory(theCaseDefinitionField);
                this.Value = "";
            }

            /// <summary>
            /// Field types not named in the switch, such as keyword or foreign types, keep "Custom"
            /// unless IsList turns them into "List".
            /// </summary>
            private static string GetType(Therefore.API.ITheCategory theCategory, Therefore.API.ITheCategoryField theCategoryField)
            {
                string result = "Custom";
                switch (theCategoryField.FieldType)
                {
                    case Therefore.API.TheCategoryFieldType.DateField:
                        result = "DateTime";
                        break;
                    // A numeric counter maps to Integer just like a plain integer field. The
                    // counter handling lives in IsMandatory and IsForbidden.
                    case Therefore.API.TheCategoryFieldType.IntField:
                    case Therefore.API.TheCategoryFieldType.NumericCounter:
                        result = "Integer";
                        break;
                    case Therefore.API.TheCategoryFieldType.LogicalField:
                        result = "Boolean";
                        break;
                    case Therefore.API.TheCategoryFieldType.MoneyField:
                        result = "Money";
                        break;
                    // A text counter is reported as a plain String.
                    case Therefore.API.TheCategoryFieldType.StringField:
                    case Therefore.API.TheCategoryFieldType.TextCounter:
                        result = "String";
                        break;
                }
                // List wins over the base type: a multiple keyword, a cascaded field, a visible
                // foreign type or the subcategory field is always offered as a list.
                if(IsList(theCategory, theCategoryField)) 
                    result = "List";
                return result;
            }

            /// <summary>
            /// The tests run in order, and the first true one decides. The last one compares the
            /// field with the category's subcategory field index, so the subcategory selector is a
            /// list even without any of the other flags.
            /// </summary>
            private static bool IsList(Therefore.API.ITheCategory theCategory, Therefore.API.ITheCategoryField theCategoryField)
            {
                if (theCategoryField.IsMultipleKeyword)
                    return true;
                // Any field with a parent field is offered as a list.
                if (theCategoryField.BelongsTo > 0)
                    return true;
                if (theCategoryField.IsForeignDatatype && theCategoryField.Visible)
                    return true;
                return theCategoryField.FieldNo == theCategory.SubCtgryFieldIx;
            }

            /// <summary>
            /// Same mapping as the category overload. Only IsList differs, because it compares with
            /// the case definition's subcase field index.
            /// </summary>
            private static string GetType(Therefore.API.ITheCaseDefinition theCaseDefinition, Therefore.API.ITheCategoryField theCaseDefinitionField)
            {
                string result = "Custom";
                switch (theCaseDefinitionField.FieldType)
                {
                    case Therefore.API.TheCategoryFieldType.DateField:
                        result = "DateTime";
                        break;
                    case Therefore.API.TheCategoryFieldType.IntField:
                    case Therefore.API.TheCategoryFieldType.NumericCounter:
                        result = "Integer";
                        break;
                    case Therefore.API.TheCategoryFieldType.LogicalField:
                        result = "Boolean";
                        break;
                    case Therefore.API.TheCategoryFieldType.MoneyField:
                        result = "Money";
                        break;
                    case Therefore.API.TheCategoryFieldType.StringField:
                    case Therefore.API.TheCategoryFieldType.TextCounter:
                        result = "String";
                        break;
                }
                if (IsList(theCaseDefinition, theCaseDefinitionField))
                    result = "List";
                return result;
            }

            private static bool IsList(Therefore.API.ITheCaseDefinition theCaseDefinition, Therefore.API.ITheCategoryField theCaseDefinitionField)
            {
                if (theCaseDefinitionField.IsMultipleKeyword)
                    return true;
                if (theCaseDefinitionField.BelongsTo > 0)
                    return true;
                if (theCaseDefinitionField.IsForeignDatatype && theCaseDefinitionField.Visible)
                    return true;
                // The subcase selector field of a case definition is always a list.
                return theCaseDefinitionField.FieldNo == theCaseDefinition.SubCaseFieldIx;
            }

            private bool BelongsToTable(Therefore.API.ITheCategoryField theCategoryField)
            {
                try
                {
                    // Reading BelongsToTable can throw for some fields. That is treated as "not in
                    // a table".
                    return theCategoryField.BelongsToTable > 0;
                }
                catch (Exception ex)
                {
                    Logger.TraceException(ex);
                }
                // Reached only after an exception, so the field name falls back to the plain
                // caption.
                return false;
            }

            /// <summary>
            /// Dependent when the field belongs to a multi-valued parent, or to a single keyword
            /// that itself belongs to an existing field. This is at most two levels up.
            /// </summary>
            private static bool IsDependent(Therefore.API.ITheCategory theCategory, Therefore.API.ITheCategoryField theCategoryField)
            {
                if (theCategoryField.BelongsTo > 0)
                {
                    // A parent number that resolves to no field leaves the field independent.
                    Therefore.API.TheCategoryField category = theCategory.GetFieldByFieldNo(theCategoryField.BelongsTo);
                    if (category != null)
                    {
                        if (!category.IsSingleKeyword)
                            return true;
                        // Example: field 9 belongs to single keyword 7, which belongs to field 3.
                        // Field 9 is dependent because field 3 exists. If field 7 were not a
                        // single keyword, field 9 would already be dependent at the test above.
                        if (category.BelongsTo > 0 && theCategory.GetFieldByFieldNo(category.BelongsTo) != null)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Only one level is checked here, unlike the category overload. A field under a single
            /// keyword is never dependent, whatever that keyword belongs to.
            /// </summary>
            private static bool IsDependent(Therefore.API.ITheCaseDefinition theCaseDefinition, Therefore.API.ITheCategoryField theCaseDefinitionField)
            {
                // ReSharper disable once InvertIf
                if (theCaseDefinitionField.BelongsTo > 0)
                {
                    Therefore.API.TheCategoryField caseDefinitionCategory = theCaseDefinition.GetFieldByFieldNo(theCaseDefinitionField.BelongsTo);
                    return caseDefinitionCategory != null && !caseDefinitionCategory.IsSingleKeyword;
                }
                return false;
            }

            /// <summary>
            /// Table columns, and fields filled from a foreign (non case number) parent, are filled
            /// by the server. CreateCategoryIndexCard does not skip linked fields that are
            /// external.
            /// </summary>
            private static bool IsExternal(Therefore.API.ITheCategory theCategory, Therefore.API.ITheCategoryField theCategoryField)
            {
                if (theCategoryField.BelongsToTable > 0)
                    return true;
                // ReSharper disable once InvertIf
                if (theCategoryField.BelongsTo > 0)
                {
                    Therefore.API.ITheCategoryField parentCategoryField = theCategory.GetFieldByFieldNo(theCategoryField.BelongsTo);
                    // When the parent is the case number field, the field is not external.
                    // CreateCategoryIndexCard then skips it whenever it carries a Link.
                    return parentCategoryField != null && parentCategoryField.IsForeignDatatype && !IsCaseNo(parentCategoryField);
                }
                return false;
            }

            private static bool IsExternal(Therefore.API.ITheCaseDefinition theCaseDefinition, Therefore.API.ITheCategoryField theCaseDefinitionField)
            {
                if (theCaseDefinitionField.BelongsToTable > 0)
                    return true;
                // ReSharper disable once InvertIf
                if (theCaseDefinitionField.BelongsTo > 0)
                {
                    Therefore.API.ITheCategoryField caseDefinitionCategory = theCaseDefinition.GetFieldByFieldNo(theCaseDefinitionField.BelongsTo);
                    return caseDefinitionCategory != null && caseDefinitionCategory.IsForeignDatatype && !IsCaseNo(caseDefinitionCategory);
                }
                return false;
            }

            private bool IsMandatory(Therefore.API.ITheCategoryField theCategoryField, List<Therefore.API.ITheCategoryField> theCaseDefinitionFields)
            {
                // Counters are filled by the server, so they are never required from the user. The
                // same holds when the linked case definition field is a counter.
                if (theCategoryField.FieldType == Therefore.API.TheCategoryFieldType.NumericCounter || theCategoryField.FieldType == Therefore.API.TheCategoryFieldType.TextCounter)
                    return false;
                // Without a link, or without a case definition field list, the category field's
                // own Mandatory flag decides.
                if (string.IsNullOrEmpty(this.Link) || theCaseDefinitionFields == null)
                    return theCategoryField.Mandatory;
                // Link holds a field number here, so Convert throws if it is ever not numeric.
                // Callers catch that per field.
                int fieldNo = Convert.ToInt32(this.Link);
                // The lookup runs over the case definition's non-label fields. When no field has
                // that number, the category flag decides at the end.
                Therefore.API.ITheCategoryField caseDefinitionField = theCaseDefinitionFields.Find(f => f.FieldNo == fieldNo);
                if (caseDefinitionField != null && (caseDefinitionField.FieldType == Therefore.API.TheCategoryFieldType.NumericCounter || caseDefinitionField.FieldType == Therefore.API.TheCategoryFieldType.TextCounter))
                    return false;
                return theCategoryField.Mandatory;
            }

            private static bool IsMandatory(Therefore.API.ITheCategoryField theCaseDefinitionField)
            {
                if (theCaseDefinitionField.FieldType == Therefore.API.TheCategoryFieldType.NumericCounter || theCaseDefinitionField.FieldType == Therefore.API.TheCategoryFieldType.TextCounter)
                    return false;
                return theCaseDefinitionField.Mandatory;
            }

            /// <summary>
            /// Forbidden when the field is a counter that is not an auto-append field, a hidden
            /// single keyword, or a case number. Callers drop a field only when it is both hidden
            /// and forbidden.
            /// </summary>
            private static bool IsForbidden(Therefore.API.ITheCategory theCategory, Therefore.API.ITheCategoryField theCategoryField)
            {
                // Worked case: a visible numeric counter that is not an auto-append field fails
                // the first term, so it is forbidden. Because it is visible, the callers still
                // keep it. A visible counter that is an auto-append field is forbidden only if it
                // is a case number.
                return !((theCategoryField.FieldType != Therefore.API.TheCategoryFieldType.NumericCounter || theCategory.IsAutoAppendField(theCategoryField.FieldNo)) && 
                        (theCategoryField.FieldType != Therefore.API.TheCategoryFieldType.TextCounter || theCategory.IsAutoAppendField(theCategoryField.FieldNo)) &&
                        (!theCategoryField.IsSingleKeyword || theCategoryField.Visible)) || IsCaseNo(theCategoryField);
            }

            /// <summary>
            /// A case number is a foreign field whose type group is the case definition group.
            /// </summary>
            private static bool IsCaseNo(Therefore.API.ITheCategoryField theCategoryField)
            {
                return theCategoryField.IsForeignDatatype && theCategoryField.TypeGroup == Therefore.API.TheTypeGroup.CaseDefinitionTypeGroup;
            }

            private string GetList(Therefore.API.ITheCategory theCategory, Therefore.API.ITheCategoryField theCategoryField, Therefore.API.ITheCaseDefinition theCaseDefinition)
            {
                // Gives "5@/12" for field 12 of plain category 5, and "5@@7/12" when the category
                // belongs to case definition 7. GetList(string) tries the category form first,
                // then the case definition category form.
                return theCaseDefinition == null ? string.Format("{0}/{1}", this._owner.GetCategoryId(theCategory.CtgryNo), theCategoryField.FieldNo) : string.Format("{0}/{1}", this._owner.GetCaseDefCategoryObjectTypeId(theCategory.CtgryNo, theCaseDefinition.CaseDefinitionNo), theCategoryField.FieldNo);
            }

            private string GetList(Therefore.API.ITheCaseDefinition theCaseDefinition, Therefore.API.ITheCategoryField theCaseDefinitionField)
            {
                return string.Format("{0}/{1}", this._owner.GetCaseDefId(theCaseDefinition.CaseDefinitionNo), theCaseDefinitionField.FieldNo);
            }

            /// <summary>
            /// Follows the BelongsTo chain upward through single keywords until it reaches a
            /// non-keyword field, e.g. the case number. parentCategoryField ends as the field just
            /// below it.
            /// </summary>
            private static string GetLink(Therefore.API.ITheCategory theCategory, Therefore.API.ITheCategoryField theCategoryField, List<Therefore.API.ITheCategoryField> theCaseDefinitionFields)
            {
                // The walk starts at the direct parent. A field with no parent skips the loop,
                // keeps theCaseDefinitionField null, and gets an empty link.
                int theCaseDefinitionFieldNo = theCategoryField.BelongsTo;
                Therefore.API.ITheCategoryField parentCategoryField = theCategoryField;
                Therefore.API.ITheCategoryField theCaseDefinitionField = null;
                string link = "";

                while (theCaseDefinitionFieldNo > 0)
                {
                    // parentCategoryField trails one step behind the walk. After the loop it is
                    // the last field visited before the top ancestor, or the field itself when its
                    // direct parent is the top.
                    if (theCaseDefinitionField != null) parentCategoryField = theCaseDefinitionField;
                    theCaseDefinitionField = theCategory.GetFieldByFieldNo(theCaseDefinitionFieldNo);
                    if (theCaseDefinitionField != null)
                    {
                        // A non-keyword ancestor ends the walk. A missing field keeps the same
                        // number and loops again, so the chain is assumed never to point at an
                        // absent field.
                        if (theCaseDefinitionField.IsSingleKeyword)
                            theCaseDefinitionFieldNo = theCaseDefinitionField.BelongsTo;
                        else
                            theCaseDefinitionFieldNo = 0;
                    }
                }

                // theCaseDefinitionField is case number
                // parentCategoryField is cascaded with case number and is associated with theCaseDefinitionField

                // ReSharper disable once InvertIf
                if(theCaseDefinitionField != null && theCaseDefinitionField.TypeGroup == Therefore.API.TheTypeGroup.CaseDefinitionTypeGroup)
                {
                    // The first match is on column name. The fallback matches on foreign column
                    // and requires that the candidate's parent is the case definition field
                    // matching the cascade parent.
                    Therefore.API.ITheCategoryField foreignCategoryField = theCaseDefinitionFields.Find(f => f.ColName == theCategoryField.ForeignCol);
                    if(foreignCategoryField != null)
                        link = foreignCategoryField.FieldNo.ToString();
                    else
                    {
                        // Example: a category field has ForeignCol "Name", and its parent has
                        // ForeignCol "CustNo". A case definition field with ForeignCol "Name" is
                        // chosen only if some case definition field has its BelongsTo number and
                        // ColName "CustNo".
                        foreignCategoryField = theCaseDefinitionFields.Find(f => f.ForeignCol == theCategoryField.ForeignCol && theCaseDefinitionFields.Exists(p => p.FieldNo == f.BelongsTo && p.ColName == parentCategoryField.ForeignCol));
                        if (foreignCategoryField != null) link = foreignCategoryField.FieldNo.ToString();
                    }
                }

                // ReSharper disable once InvertIf
                if(theCaseDefinitionField != null && string.IsNullOrEmpty(link) && !theCaseDefinitionField.IsSingleKeyword)
                    link = theCategoryField.BelongsTo.ToString();

                // The result is a case definition field number when a match was found. Otherwise
                // it is the direct parent's number when the top ancestor is not a single keyword,
                // and an empty string in all other cases.
                return link;
            }
        }

        /// <summary>
        /// These are set only through SetParameter, where any change clears the login flags.
        /// </summary>
        private string _username;
        private string _password;
        private string _server = "";

        /// <summary>
        /// Created by Connect and cleared by Reset. Every server call below goes through this
        /// instance.
        /// </summary>
        private Therefore.API.TheServer _theServer;
        /// <summary>
        /// After Connect this list is trimmed by CacheFolders. Before that, it briefly holds
        /// whatever the last GetObjects call returned.
        /// </summary>
        private Therefore.API.TheFolderList _theFolders;
        /// <summary>
        /// Categories the user may access, loaded once per connection. Each item's Data and
        /// FolderNo drive browsing and the object type ids.
        /// </summary>
        private Therefore.API.TheFolderItemList _theCategories;
        /// <summary>
        /// Stays null while cases are disabled, which CacheFolders, GetPath and
        /// GetCaseDefinitionsAsNodes test for.
        /// </summary>
        private Therefore.API.TheFolderItemList _theCaseDefinitions;
        /// <summary>
        /// Filled by GetVersion after logon. Only the major number is used, to set _caseEnabled.
        /// </summary>
        private int _ptrMajor;
        private int _ptrMinor;
        private int _ptrBuild; 
        /// <summary>
        /// Set only after a successful connection. All case parsers and case browsing consult it
        /// through IsCaseEnabled.
        /// </summary>
        private bool _caseEnabled;
            
        /// <summary>
        /// Recomputed on each Connect from whether a server was supplied.
        /// </summary>
        private bool _usingRegistry = true;
        /// <summary>
        /// Backup of the current user's client settings. null and -1 mean the value was not read,
        /// and RestoreRegistrySettings then leaves it alone.
        /// </summary>
        private string _regTenantCu;
        private string _regDcomServerCu;
        private string _regXmlServerCu;
        private int _regDcomEnabledCu = -1;
        private int _regXmlEnabledCu = -1;
        private int _regDcomEnabledLm = -1;
        private int _regXmlEnabledLm = -1;
        /// <summary>
        /// Transport chosen for the next logon. When Connect sees a server, exactly one of these
        /// flags is 1 and the other transport's server string is empty.
        /// </summary>
        private int _xmlEnabled;
        private int _dcomEnabled;
        private string _xmlServer;
        private string _dcomServer;
        /// <summary>
        /// An empty tenant means SetTenant is not called before logon.
        /// </summary>
        private string _tenant = "";

        public Wrapper(Base.ConfigBase config) : base(config)
        {
            // The object type stays null until a caller sets it. GetIndexFields then falls back to
            // the first object type of the configured node.
            this.ObjectType = null;
        }

        /// <summary>
        /// False until a successful Connect reads a server major version of at least 12.
        /// </summary>
        private bool IsCaseEnabled()
        {
            return _caseEnabled;
        }

        /// <summary>
        /// Changing server, user name, password or tenant drops the current login, so the next
        /// Prepare reconnects with the new values. The comparison ignores case, so a value
        /// differing only in case keeps the session.
        /// </summary>
        public override bool SetParameter(string label, string value)
        {
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.SetParameter:: \"{0}\"", label));
            // The base handles its own labels first. Only when it declines are the four connection
            // labels tested, and false tells the caller the label is unknown.
            if (base.SetParameter(label, value)) return true;
            if(label.Equals("server", StringComparison.InvariantCultureIgnoreCase))
            {
                // A null value resets the login even when the stored value is already null.
                if (value == null || !value.Equals(_server, StringComparison.InvariantCultureIgnoreCase))
                {
                    // ReSharper disable once RedundantAssignment
                    base.Logged = base.Connected = false;
                }
                // A null server is stored as null. Connect treats it like an empty one and does
                // not rewrite the registry.
                _server = value;
                return true;
            }
            if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_username, StringComparison.InvariantCultureIgnoreCase))
                {
                    // ReSharper disable once RedundantAssignment
                    base.Logged = base.Connected = false;
                }
                _username = value;
                return true;
            }
            if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_password, StringComparison.InvariantCultureIgnoreCase))
                {
                    // ReSharper disable once RedundantAssignment
                    base.Logged = base.Connected = false;
                }
                _password = value;
                return true;
            }
            if (label.Equals("tenant", StringComparison.InvariantCultureIgnoreCase))
            {
                if (value == null || !value.Equals(_tenant, StringComparison.InvariantCultureIgnoreCase))
                {
                    // ReSharper disable once RedundantAssignment
                    base.Logged = base.Connected = false;
                }
                _tenant = value;
                return true;
            }
            return false;
        }

        public override string GetParameter(string label)
        {
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetParameter:: \"{0}\"", label));
            // Both recognised labels append to the same result, so any other label returns an
            // empty string.
            string result = "";
            if (string.IsNullOrEmpty(label))
                return result;

            label = label.ToLower();

            // The descriptor lists the steps and parameters the configuration interface asks for.
            if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                result += "<descriptor>";
                result += "<step name=\"connection\">";
                result += "<parameter name=\"server\" type=\"url\"/>";
                result += "<parameter name=\"username\" type=\"username\"/>";
                result += "<parameter name=\"password\" type=\"password\"/>";
                result += "<parameter name=\"tenant\" type=\"string\"/>";
                result += "</step>";
                result += "<step name=\"node\"/>";
                result += "<step name=\"indexFields\"/>";
                result += "</descriptor>";
            }

            if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase))
            {
                // The password is written only in encrypted form into the saved configuration.
                string pw = Crypto.Encrypt(_password);
                result += string.Format("<config target=\"DrareNo.Therefore.dll\">");
                result += string.Format("<connection name=\"(Default)\"");
                result += string.Format(" server=\"{0}\"", _server);
                result += string.Format(" username=\"{0}\"", _username);
                result += string.Format(" password=\"{0}\"", pw);
                result += string.Format(" tenant=\"{0}\">", _tenant);
                result += "<ruleset name=\"(Default)\">";
                result += "<rule";
                // The path and type attributes are written only when set, matching the rule
                // attributes Config reads back.
                if (!string.IsNullOrEmpty(Node))
                    result += string.Format(" path=\"{0}\"", Node);
                if (!string.IsNullOrEmpty(ObjectType))
                    result += string.Format(" type=\"{0}\"", ObjectType);
                result += ">";
                // base.WriteFields supplies the field mappings inside the rule element.
                result += base.WriteFields();
                result += "</rule>";
                result += "</ruleset>";
                result += "</connection>";
                result += "</config>";
            }
            return result;
        }

        public override bool Connect()
        {
            Logger.TraceVerbose("Therefore.Wrapper.Connect::");
            // base.Disconnect runs before each attempt, whether or not a session already exists.
            base.Disconnect();
            if (!String.IsNullOrEmpty(_server))
            {
                // An http or https address selects the XML web service transport, and anything
                // else is treated as a DCOM server name. Exactly one of the two is enabled.
                _usingRegistry = true;
                if (_server.StartsWith("http://") || _server.StartsWith("https://"))
                {
                    _xmlEnabled = 1;
                    _xmlServer = _server;
                    _dcomEnabled = 0;
                    _dcomServer = "";
                }
                else
                {
                    _dcomEnabled = 1;
                    _dcomServer = _server;
                    _xmlEnabled = 0;
                    _xmlServer = "";
                }
                
            }
            else
            {// server specified in job (connector gui) has priority over user registry
                // Without a job server, the registry settings are left untouched, because all
                // three registry methods check _usingRegistry.
                _usingRegistry = false; 
            }

            base.Config.Debug("Connect()::Initialize", null);
            // When base.Connected is already true, none of the logon steps run and the current
            // state is returned.
            if (!base.Connected)
            {
                try
                {
                    // If the server object cannot be created, this is reported as an internal
                    // error and false is returned before any registry value is touched.
                    _theServer = new Therefore.API.TheServer();
                }
                catch (Exception ex)
                {
                    base.Config.Err(ErrorCode.InternalError, "Internal error", "Internal Error", ex);
                    return false;
                }
                try
                {
                    // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
                    if (!string.IsNullOrEmpty(_username) && !string.IsNullOrEmpty(_password))
                    {
                        try
                        {
                            // The registry settings are backed up before being overwritten and
                            // restored on both success and failure. The catch restores before
                            // rethrowing so a failed logon leaves the user's client settings
                            // intact.
                            BackupRegistrySettings();
                            UpdateRegistrySettings();
                            // SetTenant runs before Connect, so the logon takes place within that
                            // tenant.
                            if (!string.IsNullOrEmpty(_tenant))
                            {
                                try
                                {
                                    _theServer.SetTenant(_tenant);
                                }
                                catch (Exception ex)
                                {
                                    base.Config.Err(ErrorCode.NoConnection, "Unavailable server", string.Format("Connect()::theServer.SetTenant({0})", _tenant), ex);
                                    throw;
                                }
                            }                            
                            // Explicit credentials are used only when both user name and password
                            // are set. Otherwise the plain Connect overload at 544 is used.
                            _theServer.Connect(Therefore.API.TheClientType.CustomApplication, _username, _password, "", "", false, true);
                            RestoreRegistrySettings();
                        }
                        catch (Exception ex)
                        {
                            base.Config.Err(ErrorCode.NoConnection, "Unavailable server", string.Format("Connect()::theServer.Connect(TheClientType.CustomApplication, {0}, {1}, \"\", \"\", false)", _username, "***"), ex);
                            RestoreRegistrySettings();
                            throw;
                        }
                    }
                    else
                    {
                        try
                        {
                            BackupRegistrySettings();
                            UpdateRegistrySettings();
                            _theServer.Connect(Therefore.API.TheClientType.CustomApplication);
                            RestoreRegistrySettings();
                        }
                        catch (Exception ex)
                        {
                            base.Config.Err(ErrorCode.NoConnection, "Unavailable server", "Connect()::theServer.Connect(TheClientType.CustomApplication)", ex);
                            RestoreRegistrySettings();
                            throw;
                        }
                    }
                    // Logged simply mirrors Connected, because logon and connection happen in the
                    // same call.
                    base.Connected = base.Logged = _theServer.Connected;
                    if (base.Connected)
                    {
                        try
                        {
                            // A failure here is rethrown into the outer handler below, so Connect
                            // returns false.
                            _theServer.GetVersion(out _ptrMajor, out _ptrMinor, out _ptrBuild);
                        }
                        catch (Exception ex)
                        {
                            base.Config.Err(ErrorCode.NoConnection, "Unavailable server", "Connect()::theServer.GetVersion(out ptrMajor, out ptrMinor, out ptrBuild)", ex);
                            throw;
                        }
                        // Case definitions and cases are only offered for server major version 12
                        // or later. Every case-related path checks IsCaseEnabled.
                        _caseEnabled = _ptrMajor >= 12;
                    }
                    // Object lists are loaded once per connection. Reset clears them so a
                    // reconnect reloads them.
                    if (_theFolders == null)
                    {
                        // With cases disabled, _theCaseDefinitions stays null and only categories
                        // are loaded.
                        if(IsCaseEnabled())
                        {
                            try
                            {
                                // Both GetObjects calls write _theFolders. The category call runs
                                // last and asks for all folders, so its list is the one
                                // CacheFolders trims.
                                _theServer.GetObjects(Therefore.API.TheObjectType.CaseDefinition, Therefore.API.ThePermissionType.AccessPermission, Therefore.API.TheGetObjectFlags.GetNoFolders, out _theCaseDefinitions, out _theFolders);
                            }
                            catch (Exception ex)
                            {
                                base.Config.Err(ErrorCode.NoConnection, "Unavailable server", "Connect()::theServer.GetObjects(TheObjectType.CaseDefinition, ThePermissionType.AccessPermission, TheGetObjectFlags.GetNoFolders, out theCaseDefinitions, out theFolders)", ex);
                                throw;
                            }
                        }
                        try
                        {
                            // GetAllFolders on this call fills _theFolders with every folder,
                            // which CacheFolders then reduces.
                            _theServer.GetObjects(Therefore.API.TheObjectType.CategoryObject, Therefore.API.ThePermissionType.AccessPermission, Therefore.API.TheGetObjectFlags.GetAllFolders, out _theCategories, out _theFolders);
                        }
                        catch (Exception ex)
                        {
                            base.Config.Err(ErrorCode.NoConnection, "Unavailable server", "Connect()::theServer.GetObjects(TheObjectType.CategoryObject, ThePermissionType.AccessPermission, TheGetObjectFlags.GetAllFolders, out theCategories, out theFolders)", ex);
                            throw;
                        }
                        // Runs only on the first load after Reset, so the trimmed list is never
                        // trimmed twice.
                        CacheFolders();
                    }
                }
                catch (Exception ex)
                {
                    // ReSharper disable once UseNullPropagation
                    if (ex is System.Runtime.InteropServices.COMException)
                    {
                        var comEx = ex as System.Runtime.InteropServices.COMException;
                        int code = comEx.ErrorCode;
                        // These two COM error codes are reported as invalid credentials, and every
                        // other failure as an unavailable server. Either way Connect returns false
                        // instead of throwing.
                        if (code == -1073741823 || code == -1073741797)
                        {
                            base.Config.Err(ErrorCode.AuthenticationFailed, "Invalid credentials", "Connect()::Connect fail", ex);
                            return false;
                        }
                    }
                    // Inner handlers already reported the failing call, so most failures are
                    // reported twice: once with the call, and once here with the outcome.
                    base.Config.Err(ErrorCode.NoConnection, "Unavailable server", "Connect()::Connect fail", ex);
                    return false;
                }
            }
            // Also reached when the session already existed, without checking the server again.
            return base.Connected;
        }

        /// <summary>
        /// Only ancestors of reachable case definitions and categories are kept. Folders that lead
        /// to nothing accessible disappear from browsing and paths.
        /// </summary>
        private void CacheFolders()
        {
            //collect all ancestor folders of all case definitions and categories
            Therefore.API.TheFolderList theCachedFolders = new Therefore.API.TheFolderList();
            // ReSharper disable once PossibleNullReferenceException
            if (this._theCaseDefinitions != null)
            foreach (Therefore.API.TheFolderItem theCaseDefinition in this._theCaseDefinitions)
            {
                // A category or case definition whose folder cannot be found adds nothing, because
                // CacheAscendants returns on null.
                Therefore.API.TheFolder theCaseDefinitionFolder = this._theFolders.Find(theCaseDefinition.FolderNo);
                this.CacheAscendants(theCaseDefinitionFolder, theCachedFolders);
            }
            // ReSharper disable once PossibleNullReferenceException
            foreach (Therefore.API.TheFolderItem theCategory in this._theCategories)
            {
                Therefore.API.TheFolder category = this._theFolders.Find(theCategory.FolderNo);
                this.CacheAscendants(category, theCachedFolders);
            }
            // From here on, GetSubFoldersAsNodes, GetNode and GetPath see only the trimmed list.
            this._theFolders = theCachedFolders;
        }

        private void CacheAscendants(Therefore.API.TheFolder theFolder, Therefore.API.TheFolderList theCachedFolders)
        {
            // A missing parent ends the climb.
            if (theFolder == null)
                return;
            // Adding before recursing, and stopping at folders already cached, keeps shared
            // ancestors from being walked or added twice.
            if (!theCachedFolders.Contains(theFolder.FolderNo))
            {
                // A negative parent number ends the recursion. Folder 0 is still looked up and
                // cached if the server listed it.
                theCachedFolders.Add(theFolder);
                // ReSharper disable once PossibleNullReferenceException
                if (theFolder.ParentFolderNo >= 0)
                    CacheAscendants(this._theFolders.Find(theFolder.ParentFolderNo), theCachedFolders);
            }
        }


        /// <summary>
        /// Clearing the cached lists forces Connect to fetch them again after a reconnect.
        /// </summary>
        protected override void Reset()
        {
            // disconnect
            // ReSharper disable once PossibleNullReferenceException
            if (this._theServer != null && this._theServer.Connected)
                this._theServer.Disconnect();
            // state
            this._theServer = null;
            // Connect reloads the lists because this field becomes null.
            this._theFolders = null;
            this._theCategories = null;
            this._theCaseDefinitions = null;
        }

        /// <summary>
        /// The id may be a category document or a case category document. Only the document number
        /// is used.
        /// </summary>
        public override bool Download(string id, string target)
        {
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.Download:: \"{0}\" \"{1}\"", id, target));
            // Without a session, nothing is downloaded and false is returned.
            if (!base.Prepare()) return false;
            int theDocId, theCatId;
            // The category form is tried first. An id ending in '@' can only match it, and any
            // other id goes on to the case category parser.
            if (!TryGetTheCategoryDocumentId(id, out theDocId, out theCatId))
            {// invalid id
                if (!TryGetTheCaseCategoryDocumentId(id, out theDocId, out theCatId, out _, out _))
                {// invalid id
                    return false;
                }
            }
            // A new document object is created for each download and is not shared with browsing.
            Therefore.API.ITheDocument theDocument = new Therefore.API.TheDocument();
            // Retrieve writes the document to a local file that must be deleted after use. Each
            // stream is then extracted into target.
            string theFileName = theDocument.Retrieve(theDocId, "", _theServer);
            // ReSharper disable once ConvertIfStatementToSwitchStatement
            if(!string.IsNullOrEmpty(theFileName) && File.Exists(theFileName))
            {
                // All streams go to the same target, one call per stream index.
                for (int i = 0; i < theDocument.StreamCount; i++)
                {
                    theDocument.ExtractStream(i, target);
                }
                theDocument.Close();
                File.Delete(theFileName);
            }
            // True is returned once the id parses, whether or not Retrieve produced a file.
            return true;
        }

        public override bool Delete(string id)
        {
            // Only the document number is used, so a case category document id deletes the same
            // document as its plain category form.
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.Delete:: \"{0}\"", id));
            bool result;
            if(!base.Prepare())
                result = false;
            else 
            {
                result = false;
                int theDocId, theCatId;
                // Either document id form is accepted. The category and case parts are not checked
                // against the server.
                if (TryGetTheCategoryDocumentId(id, out theDocId, out theCatId) || TryGetTheCaseCategoryDocumentId(id, out theDocId, out theCatId, out _, out _))
                {
                    try
                    {
                        // This removes the whole document. A file id such as "100@5@:2" fails both
                        // parsers above and is refused.
                        _theServer.DeleteDoc(theDocId);
                        Config.Debug(string.Format("Delete()::document No. {0} deleted", id), null);
                        result = true;
                    }
                    catch
                    {
                        // Any exception is swallowed and only logged, so the caller sees false.
                        Config.Debug(string.Format("Delete():: failed to delete document No. {0}", id), null);
                    }
                }
            }
            return result;
        }

        public override Node GetNode(string id)
        {
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetNode:: \"{0}\"", id));
            // Every path that fails to parse or to find its object returns this empty node.
            Node result = new Node();
            if (!base.Prepare())
                return result;
            // Each branch reparses the id with its own parser. A parse failure or a missing object
            // breaks out to the empty node.
            switch (Wrapper.GetTheNodeType(id))
            {
                // The case is found by running a case query on its case definition and scanning
                // the results for the case number. Its cost grows with the number of cases.
                case Wrapper.TheNodeType.Case:
                    {
                        int theDocId, theCaseDefId;
                        // The first out value is the case number, held here in theDocId. It is
                        // compared with each row's DocNo in the case query.
                        if (this.TryGetTheCaseId(id, out theDocId, out theCaseDefId))
                        {
                            Therefore.API.ITheQuery theQuery = new Therefore.API.TheQuery();
                            theQuery.Mode = Therefore.API.TheQueryMode.CaseQuery;
                            theQuery.CaseDefinition.Load(theCaseDefId, this._theServer);
                            Therefore.API.ITheQueryResult theQueryResult = theQuery.Execute(this._theServer);
                            foreach (Therefore.API.ITheQueryResultRow theQueryResultRow in theQueryResult)
                            {
                                if (theQueryResultRow.DocNo == theDocId)
                                {
                                    result.Id = id;
                                    // A case is named by its number, since cases have no name of
                                    // their own here.
                                    result.Name = theQueryResultRow.DocNo + "";
                                    result.Type = "Folder";
                                    result.Icon = "Case";
                                    result.Path = GetPath(result.Id, null);
                                    return result;
                                }
                            }
                        }
                    }
                    break;
                case Wrapper.TheNodeType.CaseCategory:
                    {
                        int theCatId, theCaseId, theCaseDefId;
                        if (TryGetTheCaseCategoryId(id, out theCatId, out theCaseId, out theCaseDefId))
                        {
                            // Only the category is checked against the cached list. The case and
                            // definition parts are trusted as parsed.
                            Therefore.API.TheFolderItem c = _theCategories.Find(theCatId);
                            if (c != null)
                            {
                                result.Id = id;
                                result.Name = c.Name;
                                result.Type = "Folder";
                                result.Icon = "CaseCategory";
                                result.Path = GetPath(result.Id, null);
                                return result;
                            }
                        }
                        break;
                    }
                case Wrapper.TheNodeType.CaseCategoryDocument:
                    {
                        int theDocId;
                        if (TryGetTheCaseCategoryDocumentId(id, out theDocId, out _, out _, out _))
                        {
                            // Document nodes carry no Path. Only folder-like nodes get one.
                            Therefore.API.ITheDocumentProperties theDocProps = new Therefore.API.TheDocumentProperties();
                            theDocProps.Load(theDocId, 0, _theServer);
                            result.Id = id;
                            result.Name = string.Format("{0}", theDocProps.DocNo);
                            result.Type = "Document";
                            result.Icon = "CaseCategoryDocument";
                            return result;
                        }
                        break;
                    }
                case Wrapper.TheNodeType.CaseDefinition:
                    {
                        int theCaseDefId;
                        if (TryGetTheCaseDefinitionId(id, out theCaseDefId))
                        {
                            Therefore.API.TheFolderItem theCaseDefinition = this._theCaseDefinitions.Find(theCaseDefId);
                            if (theCaseDefinition != null)
                            {
                                result.Id = id;
                                result.Name = theCaseDefinition.Name;
                                result.Type = "Folder";
                                result.Icon = "CaseDefinition";
                                result.Path = GetPath(result.Id, null);
                                return result;
                            }
                        }
                    }
                    break;
                case Wrapper.TheNodeType.Category:
                    {
                        int theCatId;
                        if (TryGetTheCategoryId(id, out theCatId))
                        {
                            Therefore.API.TheFolderItem theCategory = this._theCategories.Find(theCatId);
                            if (theCategory != null)
                            {
                                result.Id = id;
                                result.Name = theCategory.Name;
                                result.Type = "Folder";
                                result.Icon = "Category";
                                result.Path = GetPath(result.Id, null);
                                return result;
                            }
                        }
                    }
                    break;
                case Wrapper.TheNodeType.CategoryDocument:
                    {
                        int theDocId;
                        if (TryGetTheCategoryDocumentId(id, out theDocId, out _))
                        {
                            Therefore.API.ITheDocumentProperties theDocProps = new Therefore.API.TheDocumentProperties();
                            theDocProps.Load(theDocId, 0, _theServer);
                            result.Id = id;
                            result.Name = string.Format("{0}", theDocProps.DocNo);
                            result.Type = "Document";
                            result.Icon = "CategoryDocument";
                            return result;
                        }
                    }
                    break;
                case Wrapper.TheNodeType.Folder:
                    {
                        int theFolderId;
                        // Any integer parses as a folder id, but the node is filled only if
                        // CacheFolders kept that folder.
                        if (TryGetTheFolderId(id, out theFolderId))
                        {
                            Therefore.API.TheFolder theFolder = this._theFolders.Find(theFolderId);
                            if (theFolder != null)
                            {
                                result.Id = id;
                                result.Name = theFolder.Name;
                                result.Type = "Folder";
                                result.Icon = "Folder";
                                result.Path = GetPath(result.Id, null);
                                return result;
                            }
                        }
                    }
                    break;
                case Wrapper.TheNodeType.CategoryDocumentFile:
                    {
                        // File ids are "documentId:streamIndex". The stream name is read from a
                        // temporary retrieval that is closed and deleted before returning.
                        string[] identity = id.Split(':');
                        int theStreamNo;
                        // An id with more than one ':', or with a non-numeric stream part, falls
                        // through to the empty node.
                        if (identity.Length == 2 && int.TryParse(identity[1], out theStreamNo))
                        {
                            id = identity[0];
                            int theDocId, theCatId;
                            if (TryGetTheCategoryDocumentId(id, out theDocId, out theCatId))
                            {
                                Therefore.API.ITheDocument theDocument = new Therefore.API.TheDocument();
                                // The whole document is retrieved to a temporary file just to read
                                // one stream name.
                                string theFileName = theDocument.Retrieve(theDocId, "", _theServer);
                                if (!string.IsNullOrEmpty(theFileName) && File.Exists(theFileName))
                                {
                                    string theStreamName;
                                    theDocument.GetStreamInfo(theStreamNo, out theStreamName);
                                    theDocument.Close();
                                    File.Delete(theFileName);
                                    // The id is rebuilt from its parts, so "100@5@:02" comes back
                                    // as "100@5@:2".
                                    result.Id = string.Format("{0}:{1}", id, theStreamNo);
                                    result.Name = theStreamName;
                                    result.Type = "File";
                                    result.Icon = "File";
                                    return result;
                                }
                            }
                        }
                    }
                    break;
                case Wrapper.TheNodeType.CaseCategoryDocumentFile:
                    {
                        // Same handling as the category file branch, for ids such as
                        // "100@5@@30@7:2".
                        string[] identity = id.Split(':');
                        int theStreamNo;
                        if (identity.Length == 2 && int.TryParse(identity[1], out theStreamNo))
                        {
                            id = identity[0];
                            int theDocId, theCatId, theCaseId, theCaseDefId;
                            if (TryGetTheCaseCategoryDocumentId(id, out theDocId, out theCatId, out theCaseId, out theCaseDefId))
                            {
                                Therefore.API.ITheDocument theDocument = new Therefore.API.TheDocument();
                                string theFileName = theDocument.Retrieve(theDocId, "", _theServer);
                                if (!string.IsNullOrEmpty(theFileName) && File.Exists(theFileName))
                                {
                                    string theStreamName;
                                    theDocument.GetStreamInfo(theStreamNo, out theStreamName);
                                    theDocument.Close();
                                    File.Delete(theFileName);
                                    result.Id = string.Format("{0}:{1}", id, theStreamNo);
                                    result.Name = theStreamName;
                                    result.Type = "File";
                                    result.Icon = "File";
                                    return result;
                                }
                            }
                        }
                    }
                    break;
            }
            return result;
        }

        public override List<Node> GetNodes(string id)
        { 
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetNodes:: \"{0}\"", id));
            var nodes = new List<Node>();
            if (!base.Prepare())
                return nodes;
            // An empty id browses the root folder 0.
            if (string.IsNullOrEmpty(id)) id = "0";
            // The type is computed once and used by both branches below.
            var theNodeType = Wrapper.GetTheNodeType(id);
            // Without ShowFiles only the folder tree is browsed: subfolders and case definitions,
            // with no categories, cases or documents.
            if(!this.ShowFiles)
            {
                // With ShowFiles off, any id other than a folder gives an empty list.
                if (theNodeType == Wrapper.TheNodeType.Folder)
                {
                    this.GetSubFoldersAsNodes(id, nodes);  
                    if(IsCaseEnabled())
                        this.GetCaseDefinitionsAsNodes(id, nodes);
                }
            }
            else
            {           
                switch (theNodeType)
                {
                    case Wrapper.TheNodeType.Folder:
                        this.GetSubFoldersAsNodes(id, nodes);
                        this.GetFolderCategoriesAsNodes(id, nodes);
                        if (IsCaseEnabled())
                            this.GetCaseDefinitionsAsNodes(id, nodes);
                        break;
                    case Wrapper.TheNodeType.Category:
                        // Lists one node per result row of a query on the category.
                        this.GetCategoryDocumentsAsNodes(id, nodes);
                        break;
                    case Wrapper.TheNodeType.CaseDefinition:
                        if (IsCaseEnabled())
                            this.GetCasesAsNodes(id, nodes);
                        break;
                    // A case expands to the categories bound to its case definition.
                    case Wrapper.TheNodeType.Case:
                        if (IsCaseEnabled())
                            this.GetCaseCategoriesAsNodes(id, nodes);
                        break;
                    case Wrapper.TheNodeType.CaseCategory:
                        if (IsCaseEnabled())
                            this.GetCaseCategoryDocumentsAsNodes(id, nodes);
                        break;
                    case Wrapper.TheNodeType.CategoryDocument:
                        // Listing a document's files retrieves the whole document to a temporary
                        // file.
                        this.GetCategoryDocumentFilesAsNodes(id, nodes);
                        break;
                    case Wrapper.TheNodeType.CaseCategoryDocument:
                        if (IsCaseEnabled())
                            this.GetCaseCategoryDocumentFilesAsNodes(id, nodes);
                        break;
                }
            }
            return nodes;
        }

        public override List<string> GetList(string id)
        {
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetList:: \"{0}\"", id));
            var theListContents = new List<string>();
            if (!base.Prepare())
                return theListContents;
            // The split is at the last '/' because the restriction id itself contains no '/'. For
            // "5@/12" the restriction is category "5@" and the field is 12.
            int theSeparatorIx = id.LastIndexOf('/');
            // An id without '/' gives an empty list.
            if (theSeparatorIx < 0) return theListContents;
            string theRestrictionId = id.Substring(0, theSeparatorIx);
            string theFieldId = id.Substring(theSeparatorIx + 1);
            //The list id is a category, case definition category or case definition id, followed by '/' and the field number
            Therefore.API.TheCategory tfCategory = new Therefore.API.TheCategory();
            int theCatId;
            // The category test runs first. "5@@7" fails it because it does not end in '@', and
            // then matches the case definition category form.
            if (this.TryGetTheCategoryId(theRestrictionId, out theCatId))
            {
                tfCategory.Load(theCatId, this._theServer);
                // Convert.ToInt32 throws for a non-numeric field part, and nothing here catches
                // it.
                Therefore.API.ITheObjectList theKeywords = tfCategory.GetKeywords(Convert.ToInt32(theFieldId), false, _theServer);
                // Null keywords are skipped and the others trimmed, so " Red " becomes "Red".
                foreach (object keyword in theKeywords)
                {
                    if (keyword != null)
                        theListContents.Add(keyword.ToString().Trim());
                }
                return theListContents;
            }
            int theCaseDefCatId;
            int theCaseDefId;
            if(TryGetTheCaseDefCategoryId(theRestrictionId, out theCaseDefCatId, out theCaseDefId))
            {
                // Only the category part of the id is used for the keyword lookup, as in the plain
                // category branch.
                tfCategory.Load(theCaseDefCatId, this._theServer);
                Therefore.API.ITheObjectList theKeywords = tfCategory.GetKeywords(Convert.ToInt32(theFieldId), false, _theServer);
                foreach (object keyword in theKeywords)
                {
                    if (keyword != null)
                        theListContents.Add(keyword.ToString().Trim());
                }
                return theListContents;
            }
            Therefore.API.TheCaseDefinition tfCaseDefinition = new Therefore.API.TheCaseDefinition();
            int theCaseDefinitionId;
            if (this.TryGetTheCaseDefinitionId(theRestrictionId, out theCaseDefinitionId))
            {
                // The case definition form "@7" is tried last. Its parser fails while cases are
                // disabled.
                tfCaseDefinition.Load(theCaseDefinitionId, this._theServer);
                Therefore.API.TheCase tfCase = new Therefore.API.TheCase();
                // Keywords of a case definition field are read through an empty case's index data
                // bound to that definition.
                tfCase.IndexData.CaseDefinition = tfCaseDefinition;
                Therefore.API.ITheObjectList theKeywords = tfCase.IndexData.GetKeywords(Convert.ToInt32(theFieldId), false, _theServer);
                foreach (object keyword in theKeywords)
                {
                    if (keyword != null)
                        theListContents.Add(keyword.ToString().Trim());
                }
                return theListContents;
            }
            // An unrecognised restriction id gives an empty list.
            return theListContents;
        }
 
        public override List<IndexField> GetIndexFields(string id)
        {
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetIndexFields:: \"{0}\"", id));
            var indexFields = new List<IndexField>();
            if (!base.Prepare()) return indexFields;
            // An explicit id takes precedence over the wrapper's ObjectType, which in turn takes
            // precedence over the node's first object type.
            string objectType = id;
            if (string.IsNullOrEmpty(objectType))
                objectType = this.ObjectType;
            // Without an object type, the first object type of the configured node is used, which
            // is the first after sorting by name and id.
            if(string.IsNullOrEmpty(objectType) && !string.IsNullOrEmpty(Node))
            {
                List<ObjectType> types = this.GetObjectTypes();
                if (types.Count > 0)
                    objectType = types[0].Id;
            }
            if (!string.IsNullOrEmpty(objectType))
            {
                int theCatId, theCaseDefId;
                // Tried first, so "5@" never reaches the case branches.
                if (TryGetTheCategoryId(objectType, out theCatId))
                {
                    Therefore.API.ITheCategory theCategory = new Therefore.API.TheCategory();
                    theCategory.Load(theCatId, _theServer);
                    Config.Debug(string.Format("GetIndexFields()::get index fields from category {0} ({1})", theCategory.Name, theCatId), null);
                    this.GetCategoryIndexFields(null, theCategory, indexFields);
                    Config.Debug(string.Format("GetIndexFields()::got index fields from category {0} ({1})", theCategory.Name, theCatId), null);
                }
                else
                {
                    if (IsCaseEnabled())
                    {
                        int theCaseDefCatId;
                        // The case definition category form "5@@7" is tested before the bare "@7"
                        // form.
                        if (this.TryGetTheCaseDefCategoryId(objectType, out theCaseDefCatId, out theCaseDefId))
                        {
                            Therefore.API.ITheCategory theCategory = new Therefore.API.TheCategory();
                            theCategory.Load(theCaseDefCatId, _theServer);
                            Therefore.API.ITheCaseDefinition theCaseDefinition = new Therefore.API.TheCaseDefinition();
                            theCaseDefinition.Load(theCaseDefId, _theServer);
                            Config.Debug(string.Format("GetIndexFields()::get index fields from category {0} ({1}) in case definition {2} ({3})", theCategory.Name, theCaseDefCatId, theCaseDefinition.Name, theCaseDefId), null);
                            // Passing the case definition lets GetLink tie each category field to
                            // a case definition field.
                            this.GetCategoryIndexFields(theCaseDefinition, theCategory, indexFields);
                            Config.Debug(string.Format("GetIndexFields()::got index fields from category {0} ({1}) in case definition {2} ({3})", theCategory.Name, theCaseDefCatId, theCaseDefinition.Name, theCaseDefId), null);
                        }
                        else if (this.TryGetTheCaseDefinitionId(objectType, out theCaseDefId))
                        {
                            Therefore.API.ITheCaseDefinition theCaseDefinition = new Therefore.API.TheCaseDefinition();
                            theCaseDefinition.Load(theCaseDefId, _theServer);
                            // A bare case definition yields its own fields, each with a null Link.
                            this.GetCaseDefinitionIndexFields(theCaseDefinition, indexFields);
                        }
                    }
                }
            }
            // This is logged even when no object type resolved and the list is empty.
            Config.Debug("GetIndexFields()::succeed", null);
            return indexFields;
        }

        public override List<IndexField> SetIndexFields(string objectType, string label, string value)
        {
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.SetIndexFields:: \"{0}\" \"{1}\" \"{2}\"", objectType, label, value));
            var indexFields = new List<IndexField>();
            if (!base.Prepare()) return indexFields;
            // The label may be a list id "objectType/fieldNo". Only the part after the first '/'
            // is used as the field number.
            int slashIndex = label.IndexOf('/');
            if (slashIndex > -1) label = label.Substring(slashIndex + 1);
            // Convert.ToInt32 throws if the part after the slash is not a number.
            int theFieldId = Convert.ToInt32(label);
            int theCatId, theCaseDefId;
            // For a case definition category only the category number is used, so cascades resolve
            // within the category alone.
            if(TryGetTheCategoryId(objectType, out theCatId) || TryGetTheCaseDefCategoryId(objectType, out theCatId, out theCaseDefId))
            {
                Therefore.API.TheCategory theCategory = new Therefore.API.TheCategory();
                theCategory.Load(theCatId, _theServer);
                // The field is used without a null test, so the number must exist in the category.
                Therefore.API.TheCategoryField theCategoryField = theCategory.GetFieldByFieldNo(theFieldId);
                object objValue = null;
                // An empty value leaves objValue null, and null is what gets set on the field.
                GetFieldValue(theCategoryField, value, ref objValue);
                // A fresh index data, tied to no document, holds the single value so the server
                // can compute the fields that depend on it.
                Therefore.API.TheIndexData theIndexData = new Therefore.API.TheIndexData();
                theIndexData.SetCategory(theCategory);
                theIndexData.SetValueByFieldNo(theFieldId, objValue);
                try
                {
                    // Failure to fill dependent fields is only logged. The fields are then
                    // returned with whatever values were set.
                    theIndexData.FillDependentFields(_theServer);
                }
                catch(Exception ex)
                {
                    Logger.TraceException(ex);
                }
                Therefore.API.TheCategoryField theParentCategoryField;
                // The controlling field is moved up to the top of its cascade, at most two levels.
                // If field 9 belongs to 7 and 7 belongs to 3, fields under 3 are returned.
                if (theCategoryField.BelongsTo != 0 && GetBelongsToTable(theCategoryField) == 0)
                {
                    theParentCategoryField = theCategory.GetFieldByFieldNo(theCategoryField.BelongsTo);
                    // If field 7 has no parent itself, field 7 becomes the controlling field.
                    theFieldId = theParentCategoryField.BelongsTo == 0 ? theCategoryField.BelongsTo : theParentCategoryField.BelongsTo;
                }
                // Each non-ignored field that is the controlling field, its child or its
                // grandchild is returned with its value from the index data.
                for (int ix = 0; ix < theCategory.FieldCount; ix++)
                {
                    theCategoryField = theCategory.GetFieldByIndex(ix);
                    if (TheFieldMapper.Ignore(theCategoryField))
                        continue;
                    bool belongsToControlledField = false;
                    if (theCategoryField.FieldNo == theFieldId)
                    {
                        belongsToControlledField = true;
                    }
                    else if (theCategoryField.BelongsTo > 0)
                    {
                        if (theCategoryField.BelongsTo == theFieldId)
                        {
                            belongsToControlledField = true;
                        }
                        else
                        {
                            theParentCategoryField = theCategory.GetFieldByFieldNo(theCategoryField.BelongsTo);
                            // This assumes every BelongsTo target exists. A missing parent would
                            // throw here.
                            if (theParentCategoryField.BelongsTo > 0)
                            {
                                if (theParentCategoryField.BelongsTo == theFieldId)
                                {
                                    belongsToControlledField = true;
                                }
                            }
                        }
                    }
                    if(belongsToControlledField)
                    {
                        // Values are returned as strings, and a missing value becomes an empty
                        // string.
                        objValue = theIndexData.GetValueByFieldNo(theCategoryField.FieldNo) ?? "";
                        indexFields.Add(new IndexField { Id = theCategoryField.FieldNo.ToString(), Value = objValue.ToString() });
                    }
                }
            }
            return indexFields;
        }

        public override List<ObjectType> GetObjectTypes(string id = null)
        {
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetObjectTypes:: \"{0}\"", id));
            var objectTypes = new List<ObjectType>();
            // Unlike the other entry points, a failed Prepare returns a new list instead of the
            // one built above.
            if (!base.Prepare()) return new List<ObjectType>();
            string theNodeId =  id;
            // An explicit node id takes precedence over the configured Node. With neither set,
            // every category is listed.
            if (string.IsNullOrEmpty(theNodeId) && !string.IsNullOrEmpty(this.Node))
                theNodeId = this.Node;
            // ReSharper disable once ConvertIfStatementToSwitchStatement
            if (!string.IsNullOrEmpty(theNodeId))
            {
                switch (Wrapper.GetTheNodeType(theNodeId))
                {
                    // A folder gives its stand-alone categories and a case definition gives its
                    // bound categories. Other node kinds give an empty list.
                    case Wrapper.TheNodeType.Folder:
                        this.GetFolderCategoriesAsObjectTypes(theNodeId, objectTypes);
                        break;
                    case Wrapper.TheNodeType.CaseDefinition:
                        if (IsCaseEnabled())
                            this.GetCaseDefinitionCategoriesAsObjectTypes(theNodeId, objectTypes);
                        break;
                }
            }
            else
            {
                this.GetAllCategoriesAsObjectTypes(objectTypes);
            }
            // Sorting on Name followed by Id with an ordinal comparison makes the order, and so
            // the "first type" default, stable for equal names.
            objectTypes.Sort((x, y) => string.Compare(string.Format("{0}{1}", x.Name, x.Id), string.Format("{0}{1}", y.Name, y.Id), StringComparison.Ordinal));
            return objectTypes;
        }

        private void GetCategoryIndexFields(Therefore.API.ITheCaseDefinition theCaseDefinition, Therefore.API.ITheCategory theCategory, List<IndexField> indexFields)
        {
            Config.Debug(string.Format("GetCategoryIndexFields()::get index fields from category {0} ({1})", theCategory.Name, theCategory.CtgryNo), null);
            // ReSharper disable once PossibleNullReferenceException
            List<Therefore.API.ITheCategoryField> theCaseDefinitionFields = GetCaseDefinitionFields(theCaseDefinition);
            // theCaseDefinitionFields, built just above, is empty for a plain category. GetLink
            // can then only fall back to the parent's number, and IsMandatory finds no counterpart
            // and uses the category's own flag.
            List<Therefore.API.ITheCategoryField> theCategoryFields = GetCategoryFields(theCategory);
            foreach (Therefore.API.ITheCategoryField theCategoryField in theCategoryFields)
            {
                Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetCategoryIndexFields::category field: {0}", GetTFFieldsDetails(theCategoryField)));
                // There are two try levels. The inner one skips fields rejected by TheFieldMapper.
                // The outer one logs any other failure, such as a non-numeric Link in IsMandatory,
                // and moves on to the next field.
                try
                {
                    Config.Debug(string.Format("GetCategoryIndexFields()::get IndexField from field {0} ({1}) in category {2} ({3})", theCategoryField.Caption, theCategoryField.FieldNo, theCategory.Name, theCategory.CtgryNo), null);
                    try
                    {
                        // The case definition fields are passed so each category field can be
                        // linked to its case definition counterpart.
                        IndexField indexField = new TheFieldMapper(this, theCategory, theCaseDefinition, theCategoryField, theCaseDefinitionFields);
                        // A field is dropped only when it is both hidden and forbidden.
                        if (!indexField.Hidden || !indexField.Forbidden)
                        {
                            Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetCategoryIndexFields::indexField added: {0}", indexField));
                            // Kept fields stay in the category's field order.
                            indexFields.Add(indexField);
                        }
                        else
                        {
                            Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetCategoryIndexFields::indexField skipped: {0}", indexField));
                        }
                    }
                    catch (NotSupportedException)
                    {
                        Config.Debug(string.Format("GetCategoryIndexFields()::{0} field {1} ignored", theCategoryField.FieldType, theCategoryField.FieldNo), null);
                    }
                }
                catch(Exception ex)
                {
                    Config.Debug(string.Format("GetCategoryIndexFields()::error: {0}", ex.Message), null);
                }
            }
        }

        /// <summary>
        /// Label fields are dropped here. Table and image fields remain and are rejected later by
        /// TheFieldMapper.Ignore.
        /// </summary>
        private List<Therefore.API.ITheCategoryField> GetCategoryFields(Therefore.API.ITheCategory theCategory)
        {
            List<Therefore.API.ITheCategoryField> categoryFields = new List<Therefore.API.ITheCategoryField>();
            if (theCategory != null)
            {
                for (int theCategoryFieldIndex = 0; theCategoryFieldIndex < theCategory.FieldCount; theCategoryFieldIndex++)
                {
                    Therefore.API.TheCategoryField theCategoryField = theCategory.GetFieldByIndex(theCategoryFieldIndex);
                    if (theCategoryField.FieldType != Therefore.API.TheCategoryFieldType.LabelField)
                    {
                        categoryFields.Add((Therefore.API.ITheCategoryField)theCategoryField);
                    }
                }
            }
            return categoryFields;
        }

        /// <summary>
        /// A null case definition gives an empty list, never null. GetCategoryIndexFields relies on
        /// this for plain categories.
        /// </summary>
        private List<Therefore.API.ITheCategoryField> GetCaseDefinitionFields(Therefore.API.ITheCaseDefinition theCaseDefinition)
        {
            List<Therefore.API.ITheCategoryField> caseDefinitionFields = new List<Therefore.API.ITheCategoryField>();
            if (theCaseDefinition != null)
            {
                for (int theCaseDefinitionFieldIndex = 0; theCaseDefinitionFieldIndex < theCaseDefinition.FieldCount; theCaseDefinitionFieldIndex++)
                {
                    Therefore.API.TheCategoryField theCaseDefinitionField = theCaseDefinition.GetFieldByIndex(theCaseDefinitionFieldIndex);
                    if (theCaseDefinitionField.FieldType != Therefore.API.TheCategoryFieldType.LabelField)
                    {
                        caseDefinitionFields.Add((Therefore.API.ITheCategoryField)theCaseDefinitionField);
                    }
                }
            }
            return caseDefinitionFields;
        }


        /// <summary>
        /// Returns the case definition fields that the given category fields link to. TryGetCaseNo
        /// uses them to build the case query and to fill a new case.
        /// </summary>
        private List<IndexField> GetCaseDefinitionCategoryIndexFields(Therefore.API.ITheCaseDefinition theCaseDefinition, List<IndexField> categoryIndexFields)
        {
            Config.Debug(string.Format("GetCaseDefinitionCategoryIndexFields()::get index fields from case definition {0} ({1})", theCaseDefinition.Name, theCaseDefinition.FolderNo), null);
            List<IndexField> indexFields = new List<IndexField>();
            List<Therefore.API.ITheCategoryField> theCaseDefinitionFields = this.GetCaseDefinitionFields(theCaseDefinition);

            // ReSharper disable once InvertIf
            if (categoryIndexFields != null && theCaseDefinitionFields != null)
            {
                 foreach (Therefore.API.ITheCategoryField theCaseDefinitionField in theCaseDefinitionFields)
                {
                    Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetCaseDefinitionCategoryIndexFields::case definition field: {0}", GetTFFieldsDetails(theCaseDefinitionField)));
                    try
                    {
                        Config.Debug(string.Format("Therefore.Wrapper.GetCaseDefinitionCategoryIndexFields::get IndexField from field {0} ({1}) in case definition {2} ({3})", theCaseDefinitionField.Caption, theCaseDefinitionField.FieldNo, theCaseDefinition.Name, theCaseDefinition.FolderNo), null);
                        // Only case definition fields linked from a category field are returned.
                        // The new field's Link holds the category field id.
                        IndexField indexField = categoryIndexFields.Find(f => f.Link == theCaseDefinitionField.FieldNo.ToString());
                        if (indexField != null)
                        {
                            try
                            {
                                // Here Link holds the category field's id, the reverse of the
                                // category side. CreateQueryData and CreateCaseIndexCard match
                                // rule field labels against it.
                                IndexField theCaseDefinitionIndexField = new TheFieldMapper(this, theCaseDefinition, theCaseDefinitionField, indexField.Id);
                                if (!theCaseDefinitionIndexField.Hidden || !theCaseDefinitionIndexField.Forbidden)
                                {
                                    Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetCaseDefinitionCategoryIndexFields::indexField added: {0}", theCaseDefinitionIndexField));
                                    indexFields.Add(theCaseDefinitionIndexField);
                                }
                                else
                                {
                                    Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetCaseDefinitionCategoryIndexFields::indexField skipped: {0}", theCaseDefinitionIndexField));
                                }
                            }
                            catch (NotSupportedException)
                            {
                                Config.Debug(string.Format("GetCaseDefinitionCategoryIndexFields()::{0} field {1} ignored", theCaseDefinitionField.FieldType, theCaseDefinitionField.FieldNo), null);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        Config.Debug(string.Format("GetCaseDefinitionCategoryIndexFields()::error: {0}", ex.Message), null);
                    }
                }
            }
            return indexFields;
        }

        private void GetCaseDefinitionIndexFields(Therefore.API.ITheCaseDefinition theCaseDefinition, List<IndexField> indexFields)
        {
            Config.Debug(string.Format("GetCaseDefinitionIndexFields()::get index fields from case definition {0} ({1})", theCaseDefinition.Name, theCaseDefinition.FolderNo), null);
            List<Therefore.API.ITheCategoryField> theCaseDefinitionFields = this.GetCaseDefinitionFields(theCaseDefinition);
            // ReSharper disable once PossibleNullReferenceException
            foreach (Therefore.API.ITheCategoryField theCaseDefinitionField in theCaseDefinitionFields)
            {
                Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetCaseDefinitionIndexFields::case definition field: {0}", GetTFFieldsDetails(theCaseDefinitionField)));
                try
                {
                    try
                    {
                        // A null link marks these fields as not tied to any category field.
                        IndexField theCaseDefinitionIndexField = new TheFieldMapper(this, theCaseDefinition, theCaseDefinitionField, null);
                        if (!theCaseDefinitionIndexField.Hidden || !theCaseDefinitionIndexField.Forbidden)
                        {
                            Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetCaseDefinitionIndexFields::indexField added: {0}", theCaseDefinitionIndexField));
                            indexFields.Add(theCaseDefinitionIndexField);
                        }
                        else
                        {
                            Logger.TraceVerbose(string.Format("Therefore.Wrapper.GetCaseDefinitionIndexFields::indexField skipped: {0}", theCaseDefinitionIndexField));
                        }
                    }
                    catch (NotSupportedException)
                    {
                        Config.Debug(string.Format("GetCaseDefinitionIndexFields()::{0} field {1} ignored", theCaseDefinitionField.FieldType, theCaseDefinitionField.FieldNo), null);
                    }
                }
                catch (Exception ex)
                {
                    Config.Debug(string.Format("GetCaseDefinitionIndexFields()::error: {0}", ex.Message), null);
                }
            }
        }

        /// <summary>
        /// Used only for verbose tracing. It lists the nineteen field properties, one per line.
        /// </summary>
        private string GetTFFieldsDetails(Therefore.API.ITheCategoryField theCategoryField)
        {
            return string.Format(new StringBuilder()
            .Append("\n\t- BelongsTo: {0}")
            .Append("\n\t- BelongsToTable: {1}")
            .Append("\n\t- Caption: {2}")
            .Append("\n\t- CaseSensitive: {3}")
            .Append("\n\t- ColName: {4}")
            .Append("\n\t- CounterMode: {5}")
            .Append("\n\t- DefaultVal: {6}")
            .Append("\n\t- DependencyMode: {7}")
            .Append("\n\t- FieldNo: {8}")
            .Append("\n\t- FieldType: {9}")
            .Append("\n\t- ForeignCol: {10}")
            .Append("\n\t- IndexDataFieldName: {11}")
            .Append("\n\t- IndexType: {12}")
            .Append("\n\t- IsForeignDatatype: {13}")
            .Append("\n\t- IsSingleKeyword: {14}")
            .Append("\n\t- IsMultipleKeyword: {15}")
            .Append("\n\t- Mandatory: {16}")
            .Append("\n\t- TypeGroup: {17}")
            .Append("\n\t- Visible: {18}")
            .ToString(),
                theCategoryField.BelongsTo,
                theCategoryField.BelongsToTable,
                theCategoryField.Caption,
                theCategoryField.CaseSensitive,
                theCategoryField.ColName,
                theCategoryField.CounterMode,
                theCategoryField.DefaultVal,
                theCategoryField.DependencyMode,
                theCategoryField.FieldNo,
                theCategoryField.FieldType,
                theCategoryField.ForeignCol,
                theCategoryField.IndexDataFieldName,
                theCategoryField.IndexType,
                theCategoryField.IsForeignDatatype,
                theCategoryField.IsSingleKeyword,
                theCategoryField.IsMultipleKeyword,
                theCategoryField.Mandatory,
                theCategoryField.TypeGroup,
                theCategoryField.Visible);
        }

        private void GetCaseDefinitionCategoriesAsObjectTypes(string id, List<ObjectType> objectTypes)
        {
            if(IsCaseEnabled())
            {
                int theCaseDefId;
                // ReSharper disable once InvertIf
                if (TryGetTheCaseDefinitionId(id, out theCaseDefId))
                {
                    // ReSharper disable once PossibleNullReferenceException
                    foreach (Therefore.API.ITheFolderItem theCategory in this._theCategories)
                    {
                        // A category's Data holds the number of the case definition it belongs to,
                        // and 0 means a stand-alone category.
                        if (theCategory.Data == theCaseDefId)
                        {
                            // Ids take the "cat@@caseDef" form, e.g. "5@@7", and Model is the case
                            // definition id "@7".
                            objectTypes.Add(new ObjectType { Id = GetCaseDefCategoryObjectTypeId(theCategory.ID, theCaseDefId), Name = theCategory.Name, Model = GetCaseDefObjectTypeId(theCaseDefId) });
                        }
                    }
                }
            }
        }

        private void GetFolderCategoriesAsObjectTypes(string id, List<ObjectType> objectTypes)
        {
            int theFolderId;
            // With cases enabled, case-bound categories are left out of folders and appear only
            // under their case definition.
            if (TryGetTheFolderId(id, out theFolderId))
            {
                // ReSharper disable once PossibleNullReferenceException
                foreach (Therefore.API.ITheFolderItem theCategory in this._theCategories)
                {
                    // ReSharper disable once InvertIf
                    if ((!IsCaseEnabled() || theCategory.Data == 0) && theFolderId == theCategory.FolderNo)
                    {
                        objectTypes.Add(new ObjectType { Id = this.GetCategoryObjectTypeId(theCategory.ID), Name = theCategory.Name });
                    }
                }
            }
        }

        private void GetAllCategoriesAsObjectTypes(List<ObjectType> objectTypes)
        { 
            // ReSharper disable once PossibleNullReferenceException
            foreach (Therefore.API.ITheFolderItem theCategory in this._theCategories)
            {
                // Without cases, categories in folder 0 are not listed. With cases, all categories
                // are listed, and case-bound ones get the "cat@@caseDef" id form.
                if(IsCaseEnabled() || theCategory.FolderNo != 0)
                {
                    // E.g. category 5 bound to case definition 7 gives "5@@7", and an unbound
                    // category 5 gives "5@".
                    string id = (IsCaseEnabled() && theCategory.Data != 0)
                        ? GetCaseDefCategoryObjectTypeId(theCategory.ID, theCategory.Data)
                        : this.GetCategoryObjectTypeId(theCategory.ID);
                    objectTypes.Add(new ObjectType { Id = id, Name = theCategory.Name });
                }
            }
        }

        private void GetSubFoldersAsNodes(string id, List<Node> nodes)
        {
            int theFolderId;
            if (TryGetTheFolderId(id, out theFolderId))
            {
                // ReSharper disable once PossibleNullReferenceException
                // ReSharper disable once InvertIf
                if (this._theFolders != null)
                {
                    foreach (Therefore.API.ITheFolder theChildFolder in this._theFolders)
                    {
                        // Children are found by scanning for the parent number, so only folders
                        // kept by CacheFolders appear.
                        if (theChildFolder.ParentFolderNo == theFolderId)
                        {
                            string folderId = this.GetFolderId(theChildFolder.FolderNo);
                            nodes.Add(new Node { Id = folderId, Name = theChildFolder.Name, Type = "Folder", Icon = "Folder", Path = GetPath(folderId, null) });
                        }
                    }
                }
            }
        }

        private void GetFolderCategoriesAsNodes(string id, List<Node> nodes)
        {
            int theFolderId;
            if (TryGetTheFolderId(id, out theFolderId))
            {
                // ReSharper disable once PossibleNullReferenceException
                foreach (Therefore.API.ITheFolderItem theCategory in this._theCategories)
                {
                    // ReSharper disable once InvertIf
                    if ((!IsCaseEnabled() || theCategory.Data == 0) && theFolderId == theCategory.FolderNo)
                    {
                        // The node id equals the category's object type id, e.g. "5@".
                        string categoryId = this.GetCategoryId(theCategory.ID);
                        nodes.Add(new Node { Id = categoryId, Name = theCategory.Name, Type = "Folder", Icon = "Category", Path = GetPath(categoryId, null) });
                    }
                }
            }
        }

        private void GetCaseCategoriesAsNodes(string id, List<Node> nodes)
        {
            int theCaseDefId, theCaseId;
            // No IsCaseEnabled test is needed here, because TryGetTheCaseId already fails when
            // cases are disabled.
            if (TryGetTheCaseId(id, out theCaseId, out theCaseDefId))
            {
                // ReSharper disable once PossibleNullReferenceException
                // ReSharper disable once InvertIf
                foreach(Therefore.API.ITheFolderItem theCategory in this._theCategories)
                {
                    // Every category bound to the case's definition is listed, whether or not the
                    // case holds documents in it.
                    if(theCategory.Data == theCaseDefId)
                    {
                        string categoryId = this.GetCaseCategoryId(theCategory.ID, theCaseId, theCaseDefId);
                        nodes.Add(new Node { Id = categoryId, Name = theCategory.Name, Type = "Folder", Icon = "CaseCategory", Path = GetPath(categoryId, null) });
                    }
                }
            }
        }

        private void GetCaseDefinitionsAsNodes(string id, List<Node> nodes)
        {
            if(IsCaseEnabled())
            {
                // ReSharper disable once InvertIf
                if (this._theCaseDefinitions != null)
                {
                    int theFolderId;
                    if (TryGetTheFolderId(id, out theFolderId))
                    {
                        // ReSharper disable once PossibleNullReferenceException
                        foreach (Therefore.API.ITheFolderItem theCaseDefinition in this._theCaseDefinitions)
                        {
                            if (theCaseDefinition.FolderNo == theFolderId)
                            {
                                // The node id equals the object type id of the case definition,
                                // e.g. "@7".
                                string folderId = this.GetCaseDefId(theCaseDefinition.ID);
                                nodes.Add(new Node { Id = folderId, Name = theCaseDefinition.Name, Type = "Folder", Icon = "CaseDefinition", Path = GetPath(folderId, null) });
                            }
                        }
                    }
                }
            }
        }

        private void GetCasesAsNodes(string id, List<Node> nodes)
        {
            if(IsCaseEnabled())
            {
                int theCaseDefId;
                if (TryGetTheCaseDefinitionId(id, out theCaseDefId))
                {
                    Therefore.API.ITheQuery query = new Therefore.API.TheQuery();
                    query.Mode = Therefore.API.TheQueryMode.CaseQuery;
                    query.CaseDefinition.Load(theCaseDefId, this._theServer);
                    // The case query has no conditions, so each row it returns becomes a case node
                    // named by its number.
                    Therefore.API.ITheQueryResult queryResult = query.Execute(this._theServer);
                    foreach (Therefore.API.ITheQueryResultRow queryResultRow in queryResult)
                    {
                        string caseId = this.GetCaseId(queryResultRow.DocNo, theCaseDefId);
                        nodes.Add(new Node { Id = caseId, Name = string.Format("{0}", queryResultRow.DocNo), Type = "Folder", Icon = "Case", Path = GetPath(caseId, null) });
                    }
                }
            }
        }

        private void GetCategoryDocumentsAsNodes(string id, List<Node> nodes)
        {
            int theCatId;
            if (TryGetTheCategoryId(id, out theCatId))
            {
                Therefore.API.ITheQuery query = new Therefore.API.TheQuery();
                query.Category.Load(theCatId, _theServer);
                Therefore.API.ITheQueryResult queryResult = query.Execute(this._theServer);
                foreach (Therefore.API.ITheQueryResultRow queryResultRow in queryResult)
                {
                    // Document nodes carry no Path. Their id is "doc@cat@", e.g. "100@5@".
                    nodes.Add(new Node { Id = GetCategoryDocumentId(queryResultRow.DocNo, theCatId), Name = queryResultRow.DocNo + "", Type = "Document", Icon = "CategoryDocument" });
                }
            }
        }

        private void GetCaseCategoryDocumentsAsNodes(string id, List<Node> nodes)
        {
            int theCatId, theCaseId, theCaseDefId;
            if (IsCaseEnabled() && TryGetTheCaseCategoryId(id, out theCatId, out theCaseId, out theCaseDefId))
            {
                Therefore.API.ITheCase theCase = new Therefore.API.TheCase();
                theCase.Load(theCaseId, _theServer);
                // Documents of a case are listed per category through the case, not by query.
                Therefore.API.TheIntArray theDocIds = theCase.GetDocuments(theCatId);
                for (int docIx = 0; docIx < theDocIds.Count; docIx++)
                {
                    // E.g. document 100 in category 5 of case 30, definition 7, gives
                    // "100@5@@30@7".
                    nodes.Add(new Node { Id = GetCaseCategoryDocumentId(theDocIds[docIx], theCatId, theCaseId, theCaseDefId), Name = theDocIds[docIx] + "", Type = "Document", Icon = "CaseCategoryDocument" });
                }
            }
        }

        private void GetCategoryDocumentFilesAsNodes(string id, List<Node> nodes)
        {
            int theCatId;
            int theDocId;
            if (TryGetTheCategoryDocumentId(id, out theDocId, out theCatId))
            {
                Therefore.API.ITheDocument theDocument = new Therefore.API.TheDocument();
                string theFileName = theDocument.Retrieve(theDocId, "", _theServer);
                if (!string.IsNullOrEmpty(theFileName) && File.Exists(theFileName))
                {
                    for (int streamIx = 0; streamIx < theDocument.StreamCount; streamIx++)
                    {
                        string theStreamName;
                        theDocument.GetStreamInfo(streamIx, out theStreamName);
                        // File ids append ":index" to the document id, which GetNode and
                        // GetTheNodeType split apart again.
                        nodes.Add(new Node { Id = string.Format("{0}:{1}", id, streamIx), Name = theStreamName, Type = "File", Icon = "File" });
                    }
                    theDocument.Close();
                    File.Delete(theFileName);
                }
            }
        }

        private void GetCaseCategoryDocumentFilesAsNodes(string id, List<Node> nodes)
        {
            int theCatId;
            int theCaseId;
            int theCaseDefId;
            int theDocId;
            if (TryGetTheCaseCategoryDocumentId(id, out theDocId, out theCatId, out theCaseId, out theCaseDefId))
            {
                Therefore.API.ITheDocument theDocument = new Therefore.API.TheDocument();
                // Same retrieval and cleanup as for plain category documents.
                string theFileName = theDocument.Retrieve(theDocId, "", _theServer);
                if (!string.IsNullOrEmpty(theFileName) && File.Exists(theFileName))
                {
                    for (int streamIx = 0; streamIx < theDocument.StreamCount; streamIx++)
                    {
                        string theStreamName;
                        theDocument.GetStreamInfo(streamIx, out theStreamName);
                        nodes.Add(new Node { Id = string.Format("{0}:{1}", id, streamIx), Name = theStreamName, Type = "File", Icon = "File" });
                    }
                    theDocument.Close();
                    File.Delete(theFileName);
                }
            }
        }

        /// <summary>
        /// The path is built from leaf to root by prefixing each name. For category 5 "Invoices" in
        /// folder 12 "Finance", whose parent is 0, this gives "/Finance/Invoices". Folder 0 and
        /// missing entries add nothing, and an empty result becomes "/".
        /// </summary>
        private string GetPath(string id, string path)
        {
            // The first call starts with an empty suffix. Recursive calls pass the part already
            // built.
            if (path == null) path = "";
            int theId;
            int theCaseDefId;
            // ReSharper disable once InvertIf
            if (TryGetTheCaseDefinitionId(id, out theId) && this._theCaseDefinitions != null)
            {
                Therefore.API.TheFolderItem theCaseDefinition = this._theCaseDefinitions.Find(theId);
                if (theCaseDefinition != null)
                {
                    path = string.Format("/{0}{1}", theCaseDefinition.Name, path);
                    if(theCaseDefinition.FolderNo > 0)
                        path = GetPath(GetFolderId(theCaseDefinition.FolderNo), path);
                }
            }
            else if (TryGetTheCaseDefCategoryId(id, out theId, out theCaseDefId) && this._theCategories != null)
            {
                // ReSharper disable once InvertIf
                Therefore.API.TheFolderItem theCategory = this._theCategories.Find(theId);
                if (theCategory != null)
                {
                    path = string.Format("/{0}{1}", theCategory.Name, path);
                    // Example: "5@@7", where category 5 "Invoices" belongs to definition 7
                    // "Contracts" in folder 12 "Finance", gives "/Invoices", then
                    // "/Contracts/Invoices", then "/Finance/Contracts/Invoices".
                    if(theCaseDefId > 0)
                        path = GetPath(GetCaseDefId(theCaseDefId), path);
                }
            }
            else if (TryGetTheCategoryId(id, out theId) && this._theCategories != null)
            {
                // ReSharper disable once InvertIf
                Therefore.API.TheFolderItem theCategory = this._theCategories.Find(theId);
                if (theCategory != null)
                {
                    path = string.Format("/{0}{1}", theCategory.Name, path);
                    if(theCategory.FolderNo > 0)
                        path = GetPath(GetFolderId(theCategory.FolderNo), path);
                }
            }
            else if (TryGetTheFolderId(id, out theId) && this._theFolders != null)
            {
                Therefore.API.TheFolder theFolder = this._theFolders.Find(theId);
                if (theFolder != null)
                {
                    path = string.Format("/{0}{1}", theFolder.Name, path);
                    // Recursion stops at a parent number of 0, so the root folder never adds a
                    // name.
                    if(theFolder.ParentFolderNo > 0)
                        path = GetPath(GetFolderId(theFolder.ParentFolderNo), path);
                }
            }
            // A case id such as "@30@7", or a case category id, matches none of the four forms, so
            // such nodes get "/".
            return path == "" ? "/" : path;
        }

        public override bool AddObject<T>(T ruleSetBase, Base.Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
        {
            Logger.TraceVerbose("Therefore.Wrapper.AddObject::");
            // The file list is built once, because each rule's CreateDocument enumerates it.
            IList<string> tfiles = files as IList<string> ?? files.ToList();
            Config.RuleSet ruleset = ruleSetBase as Config.RuleSet;
            if (ruleset == null)
                throw new ICException(ErrorCode.InternalError, "Internal error", "Provided ruleset is incompatible");
            // Rules are tried in order. The first rule that archives a document ends the call, and
            // false means no rule succeeded.
            foreach (var rulesetRule in ruleset.Rules)
            {
                // ReSharper disable once PossibleInvalidCastException
                Config.Rule rule = (Config.Rule)rulesetRule;
                Logger.TraceVerbose("Therefore.Wrapper.AddObject::creating document");
                int docId;
                // A failing rule reports through Config and the next rule is tried. Exceptions
                // that leave CreateDocument, such as DocumentAlreadyExists, end the whole call.
                if (CreateDocument(rule, evaluator, fields, tfiles, out docId))
                {
                    Config.Debug("AddObject()::create document succeeded", null);

                    // The trace records the rule set id, the rule id and the new or appended
                    // document number.
                    Config.SaveTrace(ruleset.Id, rule.Id, string.Format("{0}", docId));

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A document for a case-bound category needs a case number. The case is looked up from the
        /// linked field values and created when no case matches. More than one match is a
        /// configuration error.
        /// </summary>
        private bool TryGetCaseNo(Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields, int theCaseDefinitionId, int theCategoryId, out int caseNo)
        {
            caseNo = 0;
            // The index fields of the case-bound category carry the Links that select the case
            // definition fields used as query conditions.
            List<IndexField> categoryIndexFields = this.GetIndexFields(GetCaseDefCategoryObjectTypeId(theCategoryId, theCaseDefinitionId));
            Config.Debug(string.Format("TryGetCaseNo()::got index fields from category {0} in case {1}", theCategoryId, theCaseDefinitionId), null);
            Therefore.API.TheQuery theQuery = new Therefore.API.TheQuery
            {
                Mode = Therefore.API.TheQueryMode.CaseQuery
            };
            theQuery.CaseDefinition.Load(theCaseDefinitionId, _theServer);
            Config.Debug(string.Format("TryGetCaseNo()::case definition {0} loaded for querying", theCaseDefinitionId), null);
            Config.Debug("TryGetCaseNo()::setting query conditions", null);
            Dictionary<int, object> values = new Dictionary<int, object>();
            // The case definition already loaded into the query is reused to match the linked
            // fields.
            List<IndexField> theCaseDefinitionIndexFields = this.GetCaseDefinitionCategoryIndexFields(theQuery.CaseDefinition, categoryIndexFields);
            // ReSharper disable once InvertIf
            if (this.CreateQueryData(rule, evaluator, fields, theCaseDefinitionId, theCaseDefinitionIndexFields, ref values))
            {
                foreach (int theControllingFieldNo in values.Keys)
                {
                    try
                    {
                        // A null value becomes an "EMPTY" condition, while a non-null value that
                        // prints as empty adds no condition at all.
                        if(values[theControllingFieldNo] != null)
                        {
                            string value = values[theControllingFieldNo] + "";
                            if(!string.IsNullOrEmpty(value))
                            {
                                Config.Debug(string.Format("TryGetCaseNo()::adding condition to query : field {0} == {1}", theControllingFieldNo, value), null);
                                // E.g. field 3 with value 1042 adds the condition 3 = "1042".
                                theQuery.Conditions.Add(theControllingFieldNo, value);
                            }
                        }
                        else
                        {
                            Config.Debug(string.Format("TryGetCaseNo()::adding condition to query : field {0} == EMPTY", theControllingFieldNo), null);
                            theQuery.Conditions.Add(theControllingFieldNo, "EMPTY");
                        }
                    }
                    catch(Exception ex)
                    {
                        // A failure while adding conditions aborts the lookup, and no case is
                        // created.
                        Config.Err(ErrorCode.InvalidQuery, "TryGetCaseNo()::exception occured when building query", ex);
                        return false;
                    }
                }
            }
            else
            {
                Config.Err(ErrorCode.InvalidQuery, "TryGetCaseNo():: something goes wrong when creating the query data", null);
                return false;
            }
            // With no condition at all, a query would match every case, so this is refused.
            if (theQuery.Conditions.Count > 0)
            {
                Config.Debug("TryGetCaseNo()::executing query", null);
                Therefore.API.TheQueryResult theQueryResult = theQuery.Execute(this._theServer);
                Config.Debug("TryGetCaseNo()::query executed", null);
                // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
                if (theQueryResult != null)
                {
                    Config.Debug("TryGetCaseNo()::query has result", null);
                    // Exactly one match is reused. CreateDocument stores its number in the
                    // document's CaseNo column.
                    if (theQueryResult.Count == 1)
                    {
                        Config.Debug("TryGetCaseNo()::query result is unique", null);
                        caseNo = theQueryResult[0].DocNo;
                        Config.Debug(string.Format("TryGetCaseNo()::got case No. {0}", caseNo), null);
                    }
                    else if (theQueryResult.Count == 0)
                    {
                        Config.Debug("TryGetCaseNo()::query result is empty", null);
                        // The same linked fields that formed the query conditions fill the new
                        // case's index card.
                        if (!this.TryCreateCase(rule, evaluator, fields, theCaseDefinitionId, theCaseDefinitionIndexFields, out caseNo))
                            return false;
                    }
                    else
                    {
                        Config.Err(ErrorCode.InvalidConfiguration, "Invalid configuration", "TryGetCaseNo()::case cannot be uniquely identified", null);
                        return false;
                    }
                }
                else
                {
                    Config.Err(ErrorCode.InvalidConfiguration, "Invalid configuration", "TryGetCaseNo()::query for case had no result", null);
                    return false;
                }
            }
            else
            {
                Config.Err(ErrorCode.InvalidConfiguration, "Invalid configuration", "TryGetCaseNo()::unable to query for case: no condition", null);
                return false;
            }
            // caseNo now holds either the found case or the newly created one.
            return true;
        }

        private bool TryCreateCase(Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields, int theCaseDefinitionId, List<IndexField> caseDefinitionIndexFields, out int caseNo)
        {
            caseNo = 0;
            Logger.TraceVerbose("Therefore.Wrapper.TryCreateCase::intanciating new case");
            Therefore.API.TheCase theCase = new Therefore.API.TheCase();
            Logger.TraceVerbose("Therefore.Wrapper.TryCreateCase::new case intanciated");
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.TryCreateCase::setting case definition id {0} to case index data", theCaseDefinitionId));
            // ReSharper disable once PossibleNullReferenceException
            theCase.IndexData.SetCaseDefinition(theCaseDefinitionId, this._theServer);
            // The index data is bound to the case definition before the definition is loaded into
            // the case.
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.TryCreateCase::case definition id {0} set to case index data", theCaseDefinitionId));
            theCase.CaseDefinition.Load(theCaseDefinitionId, this._theServer);
            Logger.TraceVerbose(string.Format("Therefore.Wrapper.TryCreateCase::creating index card for new case from case definition {0}", theCaseDefinitionId));
            // ReSharper disable once InvertIf
            if (this.CreateCaseIndexCard(rule, evaluator, fields, theCaseDefinitionId, theCase.IndexData, caseDefinitionIndexFields))
            {
                Config.Debug("TryCreateCase()::try to create new case", null);
                try
                {
                    // Create returns the new case number. On failure the error is reported, and
                    // false is returned with caseNo left at 0.
                    caseNo = theCase.Create(this._theServer);
                    Config.Debug(string.Format("TryCreateCase()::new case created with No. {0}", caseNo), null);
                    return true;
                }
                catch (Exception ex)
                {
                    Config.Err(ErrorCode.InvalidQuery, "Unexpected error", string.Format("TryCreateCase()::case creation failed : {0}", ex.Message), ex);
                }
            }
            return false;
        }

        private bool CreateDocument(Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files, out int docId)
        {
            Logger.TraceVerbose("Therefore.Wrapper.Wrapper.CreateDocument::");
            Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::intanciating a new document");
            Therefore.API.TheDocument theDocument = new Therefore.API.TheDocument();
            Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::new document instanciated");
            // -1 marks "not archived". Only a successful Archive call changes it.
            docId = -1;
            Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::retrieving object type for new document");
            // Node is set from the rule so GetObjectTypes and GetIndexFields below work from the
            // rule's path.
            Node = rule.Path;
            string objectTypeId = rule.ObjectType;
			// With no object type in the rule, the first type of the rule's path is used, e.g. the
			// first category by name in that folder.
			if ((string.IsNullOrEmpty(objectTypeId)) && (!string.IsNullOrEmpty(Node)))
            {
                List<ObjectType> types = this.GetObjectTypes();
				if (types.Count > 0)
                    objectTypeId = types[0].Id;
            }
            // theCaseDefinitionId stays -1 unless the object type has the "cat@@caseDef" form.
            int theCategoryId, theCaseDefCatId, theCaseDefinitionId = -1;
            // Index fields are read before the id is checked. CreateCategoryIndexCard uses them to
            // skip linked fields and to warn about empty mandatory ones.
            var indexFields = this.GetIndexFields(objectTypeId);
            if (TryGetTheCategoryId(objectTypeId, out theCategoryId))
            {
                Logger.TraceVerbose(string.Format("Therefore.Wrapper.CreateDocument::document object type is category {0}", theCategoryId));
            }
            else if (TryGetTheCaseDefCategoryId(objectTypeId, out theCaseDefCatId, out theCaseDefinitionId))
            {
                theCategoryId = theCaseDefCatId;
                Logger.TraceVerbose(string.Format("Therefore.Wrapper.CreateDocument::document object type is category {0} belonging to case definition {1}", theCategoryId, theCaseDefinitionId));
            }
            else
            {
                Config.Err(ErrorCode.InvalidConfiguration, "Invalid configuration", "CreateDocument()::invalid configuration: invalid object type id", null);
                return false;
            }
            string theFileName = "";
            try
            {
                Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::creating a temporary file");
                // Create writes a temporary file name into theFileName, and the finally block
                // deletes that file.
                theDocument.Create(ref theFileName);
                Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::temporary file created");
                Therefore.API.TheAutoAppendMode tfAutoAppendMode;
                // The auto-append search runs before the category is set. A document number above
                // 0 means the files are appended to that existing document.
                if (!this.SearchDocumentForAutoAppend(rule, evaluator, fields, theCategoryId, out var theAutoAppendDocNo, out tfAutoAppendMode))
                    return false;                
                Logger.TraceVerbose(string.Format("Therefore.Wrapper.CreateDocument::setting document category to {0}", theCategoryId));
                // ReSharper disable once PossibleNullReferenceException
                theDocument.IndexData.SetCategory(theCategoryId, this._theServer);
                // Category defaults are applied only to new documents, so appending does not
                // overwrite the existing index values with defaults.
                if (theAutoAppendDocNo <= 0)
                {
                    theDocument.IndexData.ResetToCategoryDefaults(this._theServer);
                }
				Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::filling index data for document");
                // The auto-append document number is passed so counter fields are written only
                // when appending.
                if (!this.CreateCategoryIndexCard(rule, evaluator, fields, theCategoryId, theDocument.IndexData, indexFields, theAutoAppendDocNo))
                {
                    Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::filling index data for document failed");
                    return false;
                }
                Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::index data filled for document");
                // theCaseDefinitionId stays -1 for plain categories, so only case-bound categories
                // ask for a case number.
                if (theCaseDefinitionId > 0)
                {
                    Logger.TraceVerbose(string.Format("Therefore.Wrapper.CreateDocument::get case No. for document from case definition {0}", theCaseDefinitionId));
                    int caseNo;
                    if (this.TryGetCaseNo(rule, evaluator, fields, theCaseDefinitionId, theCategoryId, out caseNo))
                    {
                        Logger.TraceVerbose(string.Format("Therefore.Wrapper.CreateDocument::got case No. {0} from case definition {1}", caseNo, theCaseDefinitionId));
                        // The case number is set by column name, after all other index values are
                        // in place.
                        theDocument.IndexData.SetValueByColName("CaseNo", caseNo);
                    }
                    else
                    {
                        Config.Err(ErrorCode.InvalidQuery, "Unexpected error", "CreateDocument()::unable to get case no for document", null);
                        return false;
                    }
                }
                Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::filling dependent fields");
                // Runs after every value, including CaseNo, has been set.
                theDocument.IndexData.FillDependentFields(this._theServer);
                Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::dependent fields filled");
                if (theAutoAppendDocNo > 0)
                {
                    Logger.TraceVerbose(string.Format("Therefore.Wrapper.CreateDocument::document {0} found for auto append", theAutoAppendDocNo));
                    // The mode read from the category during the search is applied only when a
                    // target document was found.
                    theDocument.IndexData.AutoAppendMode = tfAutoAppendMode;
                    theDocument.IndexData.FillAutoAppendFields(this._theServer);
                }
                else
                {
                    Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::no document found for auto append");
                }
                Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::adding file stream(s) to document");
                // Each file becomes a stream named by its file name without the directory.
                foreach (string file in files)
                    theDocument.AddStream(file, Path.GetFileName(file), 0);
                Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::file stream(s) added to document");
                Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::archiving document");
                // Archiving with an existing number appends to that document and returns its id.
                // Otherwise a new document is created.
                docId = theAutoAppendDocNo > 0 ? theDocument.Archive(this._theServer, theAutoAppendDocNo, "", false) : theDocument.Archive(this._theServer, theAutoAppendDocNo);
                Logger.TraceVerbose(theAutoAppendDocNo > 0 ? 
                    string.Format("Therefore.Wrapper.CreateDocument::document {0} updated (auto-append)", docId) :
                    string.Format("Therefore.Wrapper.CreateDocument()::document {0} created", docId));
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::failed to create document", ex);
                // This COM code is turned into a DocumentAlreadyExists exception that propagates.
                // Other failures are only reported, and false is returned through docId staying
                // -1.
                if (ex.ErrorCode == -1073741722)
                    throw new ICException(ErrorCode.DocumentAlreadyExists, "File already exists", "CreateDocument()::failed to create document", ex);
                // Other COM failures are only reported, and the method goes on to return false.
                Config.Err(ErrorCode.InvalidQuery, "Unexpected error", "CreateDocument()::failed to create document", ex);
            }
            catch (Exception ex)
            {
                Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::failed to create document", ex);
                Config.Err(ErrorCode.InvalidQuery, "Unexpected error", "CreateDocument()::failed to create document", ex);
            }
            finally
            {
                // ReSharper disable once UseNullPropagation
                if (theDocument != null)
                {
                    // finally also runs on the early returns inside try, so the temporary file is
                    // removed even when the auto-append search or the index card fails.
                    theDocument.Close();
                    // ReSharper disable once InvertIf
                    if (!string.IsNullOrEmpty(theFileName) && File.Exists(theFileName))
                    {
                        Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::deleting tempory file");
                        File.Delete(theFileName);
                        Logger.TraceVerbose("Therefore.Wrapper.CreateDocument::tempory file deleted");
                    }
                }
            }
            // Early returns above give false directly. Past the try, only a successful Archive
            // makes this true.
            return docId != -1;
        }

        public override string GetPath(string id)
        {
            string path = string.Empty;
            // Returns an empty string when Prepare fails, and "/" when the id matches nothing.
            return !Prepare() ? path : GetPath(id, null);
        }

        /// backup connection settings
        private void BackupRegistrySettings()
        {
            // The client's connection settings are swapped only for interactive runs that use the
            // registry. The three registry methods share this guard, so backup, update and restore
            // always pair up.
            if (this._usingRegistry && Config.IsInteractive)
            { 
                // All backup fields are reset first, so values read during an earlier logon are
                // never restored.
                this._regTenantCu = null;
                this._regDcomEnabledCu = -1;
                this._regXmlEnabledCu = -1;
                this._regDcomServerCu = null;
                this._regXmlServerCu = null;
                this._regDcomEnabledLm = -1;
                this._regXmlEnabledLm = -1;

                object objvalue;
                try
                {
                    // CreateSubKey opens the key for writing and creates it if absent. On the
                    // machine hive this can fail without administrator rights, and the catch then
                    // only logs.
                    RegistryKey machineKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Therefore\\Client");
                    if (machineKey != null)
                    {
                        objvalue = machineKey.GetValue("XMLEnabled");
                        // A missing value makes ToString throw. The catch below then leaves the
                        // remaining fields at their "unknown" markers (-1 or null).
                        int.TryParse(objvalue.ToString(), out this._regXmlEnabledLm);
                        objvalue = machineKey.GetValue("DCOMEnabled");
                        int.TryParse(objvalue.ToString(), out this._regDcomEnabledLm);
                        machineKey.Close();
                    }
                }
                catch (Exception e)
                {
                    Logger.TraceException(e);
                }

                try
                {
                    RegistryKey userKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Therefore\\Client");
                    if (userKey != null)
                    {
                        // String values are read with "as", so a missing or non-string value
                        // becomes null and RestoreRegistrySettings skips it.
                        this._regTenantCu = userKey.GetValue("Tenant") as string;
                        objvalue = userKey.GetValue("XMLEnabled");
                        // A missing XMLEnabled makes ToString throw before XMLServer, DCOMEnabled
                        // and DCOMServer are read, so none of those are restored.
                        int.TryParse(objvalue.ToString(), out this._regXmlEnabledCu);
                        this._regXmlServerCu = userKey.GetValue("XMLServer") as string;
                        objvalue = userKey.GetValue("DCOMEnabled");
                        int.TryParse(objvalue.ToString(), out this._regDcomEnabledCu);
                        this._regDcomServerCu = userKey.GetValue("DCOMServer") as string;
                        userKey.Close();
                    }
                }
                catch (Exception e)
                {
                    Logger.TraceException(e);
                }
            }
        }

        /// update connection settings
        private void UpdateRegistrySettings()
        {
            if (this._usingRegistry && Config.IsInteractive)
            {
                try
                {
                    RegistryKey userKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Therefore\\Client");
                    // ReSharper disable once PossibleNullReferenceException
                    if (userKey != null)
                    {
                        // A null tenant is turned into an empty string so it can be written below.
                        if (this._tenant == null) this._tenant = "";
                        // With no server in the job, the user's stored XML server wins over the
                        // DCOM server. The stored tenant is only taken when none was given.
                        if (String.IsNullOrEmpty(_server)) // no server defined in job
                        {
                            // ReSharper disable once ConvertIfStatementToSwitchStatement
                            if (this._regXmlEnabledCu == 1 && !String.IsNullOrEmpty(this._regXmlServerCu))
                            {
                                this._xmlServer = this._regXmlServerCu;
                                this._xmlEnabled = 1;
                                this._dcomServer = "";
                                this._dcomEnabled = 0;
                                if (string.IsNullOrEmpty(_tenant))
                                {
                                    _tenant = this._regTenantCu;
                                }
                            }
                            else if (this._regDcomEnabledCu == 1 && !String.IsNullOrEmpty(this._regDcomServerCu))
                            {
                                this._dcomServer = this._regDcomServerCu;
                                this._dcomEnabled = 1;
                                this._xmlServer = "";
                                this._xmlEnabled = 0;
                            }
                        }
                        // The tenant is written even when empty, which clears any stored tenant
                        // for the duration of the logon.
                        userKey.SetValue("Tenant", this._tenant);
                        // ReSharper disable once IfStatementWithIdenticalBranches
                        if (this._xmlEnabled == 1 && !string.IsNullOrEmpty(this._xmlServer))
                        { 
                            // The two blocks below overlap. With XML on, this block writes the XML
                            // values and blanks DCOM, and the second block then finds DCOM off and
                            // writes the same blanks again.
                            userKey.SetValue("XMLEnabled", 1);
                            userKey.SetValue("XMLServer", this._xmlServer);
                            this._dcomEnabled = 0;
                            // ReSharper disable once IdentifierTypo
                            userKey.SetValue("DCOMEnabled", this._dcomEnabled);
                            // ReSharper disable once IdentifierTypo
                            this._dcomServer = "";
                            // ReSharper disable once IdentifierTypo
                            userKey.SetValue("DCOMServer", this._dcomServer);
                        }
                        else
                        {
                            this._xmlEnabled = 0;
                            userKey.SetValue("XMLEnabled", this._xmlEnabled);
                            this._xmlServer = "";
                            userKey.SetValue("XMLServer", this._xmlServer);
                        }
                        // ReSharper disable once IfStatementWithIdenticalBranches
                        if (this._dcomEnabled == 1 && !string.IsNullOrEmpty(this._dcomServer))
                        {
                            // With DCOM on, the first block has already blanked XML, and this
                            // block writes the DCOM values and blanks XML once more.
                            userKey.SetValue("DCOMEnabled", 1);
                            // ReSharper disable once IdentifierTypo
                            userKey.SetValue("DCOMServer", this._dcomServer);
                            this._xmlEnabled = 0;
                            userKey.SetValue("XMLEnabled", this._xmlEnabled);
                            _xmlServer = "";
                            userKey.SetValue("XMLServer", this._xmlServer);
                        }
                        else
                        {
                            this._dcomEnabled = 0;
                            // ReSharper disable once IdentifierTypo
                            userKey.SetValue("DCOMEnabled", this._dcomEnabled);
                            this._dcomServer = "";
                            // ReSharper disable once IdentifierTypo
                            userKey.SetValue("DCOMServer", this._dcomServer);
                        }
                        // When neither transport has a server, both are written as disabled with
                        // empty server strings.
                        userKey.Close();
                    }
                }
                catch (Exception e)
                {
                    Config.Debug(string.Format("UpdateRegistrySettings()::error {0}", e.Message), null);
                }
            }
        }

        /// restore connection settings
        private void RestoreRegistrySettings()
        {
            // A user value is put back only when the key still holds what UpdateRegistrySettings
            // wrote. If the value was changed in the meantime, that change is left as it is.
            if (this._usingRegistry && Config.IsInteractive)
            {
                // There is no try/catch here, unlike backup and update, so a registry exception
                // reaches Connect's handlers.
                RegistryKey userKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Therefore\\Client");
                // ReSharper disable once PossibleNullReferenceException
                if (userKey != null)
                {
                    if (this._tenant == null) this._tenant = "";
                    // ReSharper disable once AssignNullToNotNullAttribute
                    if (this._regTenantCu != null && userKey.GetValue("Tenant") as string == this._tenant)
                        userKey.SetValue("Tenant", this._regTenantCu);
                    // Example: backed-up server "srvA" and written "": if the key still holds "",
                    // "srvA" is put back. If someone set "srvB" meanwhile, "srvB" stays.
                    if (this._regXmlServerCu != null && userKey.GetValue("XMLServer") as string == this._xmlServer)
                        userKey.SetValue("XMLServer", this._regXmlServerCu);
                    // The cast assumes the value is stored as a DWORD, which
                    // UpdateRegistrySettings guarantees by writing an int.
                    if (this._regXmlEnabledCu > -1 && (int)userKey.GetValue("XMLEnabled") == this._xmlEnabled)
                        userKey.SetValue("XMLEnabled", this._regXmlEnabledCu);
                    if (this._regDcomServerCu != null && userKey.GetValue("DCOMServer") as string == this._dcomServer)
                        userKey.SetValue("DCOMServer", this._regDcomServerCu);
                    if (this._regDcomEnabledCu > -1 && (int)userKey.GetValue("DCOMEnabled") == this._dcomEnabled)
                        userKey.SetValue("DCOMEnabled", this._regDcomEnabledCu);
                    userKey.Close();
                }
            }
        }

        /// <summary>
        /// Same tolerance as TheFieldMapper.BelongsToTable: a property that throws counts as 0,
        /// meaning not in a table.
        /// </summary>
        private int GetBelongsToTable(Therefore.API.ITheCategoryField catField)
        {
            try
            {
                return catField.BelongsToTable;
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex);
            }
            return 0;
        }
        
        /// <summary>
        /// An empty value leaves objValue as it was, which is null for every caller. A multiple
        /// keyword value is split on ',' so "A,B" gives {"A","B"}. The type conversions below apply
        /// to the whole string and replace that array.
        /// </summary>
        private void GetFieldValue(Therefore.API.ITheCategoryField catField, string value, ref object objValue)//<- extract field value from field.Value chain
        {
            if (string.IsNullOrEmpty(value))
                return;
            objValue = value;
            if (catField.IsMultipleKeyword)
            {
                // Items are not trimmed, so "A, B" gives "A" and " B".
                string[] strings = value.Split(',');
                int count = strings.Length;
                object[] objects = new object[count];
                for (int i = 0; i < count; i++)
                {
                    objects[i] = strings[i];
                }
                objValue = objects;
            }//<- done with possible muliple fields

            // A failed integer conversion is raised as InvalidFormat rather than passed on as a
            // raw string.
            if (catField.FieldType == Therefore.API.TheCategoryFieldType.IntField || catField.TypeGroup == Therefore.API.TheTypeGroup.UserInt)
            {
                // ReSharper disable once InvertIf
                try
                {
                    // The TypeGroup test also converts user-defined integer types whose FieldType
                    // is not IntField.
                    objValue = Convert.ToInt32(value);
                }
                catch(Exception ex)
                {
                    throw new ICException(ErrorCode.InvalidFormat, "Invalid format", string.Format("Invalid integer expression {0}", value), ex);
                }
            }
            else
            {   // ReSharper disable once SwitchStatementMissingSomeCases
                // Field types not listed here, such as strings and keywords, keep the string or
                // the split array.
                switch (catField.FieldType)
                {
                    case Therefore.API.TheCategoryFieldType.DateField:
                        objValue = Tools.CreateDateTime(value);
                        break;
                    case Therefore.API.TheCategoryFieldType.MoneyField:
                        objValue = Tools.CreateDouble(value, NumberStyles.Currency);
                        break;
                    case Therefore.API.TheCategoryFieldType.LogicalField:
                        // Logical values are stored as 1 or 0.
                        objValue = Tools.CreateLogical(value) ? 1 : 0;
                        break; 
                }
            }
        }

        private bool CreateCategoryIndexCard(Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields, int theCategoryId, Therefore.API.ITheIndexData theCategoryIndexData, List<IndexField> categoryIndexfields, int theDocumentNo)
        {
            Logger.TraceVerbose("Therefore.Wrapper.CreateCategoryIndexCard::");
            // The category is loaded again here, separately from the one GetIndexFields used.
            Therefore.API.ITheCategory theCategory = new Therefore.API.TheCategory();
            Logger.TraceVerbose(string.Format("Therefore.CreateCategoryIndexCard::loading category {0}", theCategoryId));
            theCategory.Load(theCategoryId, this._theServer);
            Logger.TraceVerbose(string.Format("Therefore.CreateCategoryIndexCard::category {0} loaded", theCategoryId));
            // Line items are keyed by row number and sorted, so table rows are written in
            // ascending row order.
            SortedDictionary<int, Dictionary<string, string>> lineItems = new SortedDictionary<int, Dictionary<string, string>>(Base.Parser.GetLineItems(fields));
            Dictionary<int, Therefore.API.TheTableDataType> theCategoryTableValues = new Dictionary<int, Therefore.API.TheTableDataType>();
            // The subcategory field number. A value of 0 or less means the category has none, and
            // no permission check is made.
            int theDestCategoryId = theCategory.SubCtgryFieldIx;
            foreach (Base.Field field in rule.Fields)
            {
                // Rule field labels are category field numbers. A non-numeric label fails the
                // whole card.
                if (int.TryParse(field.Label, out var fieldNo))
                {
                    IndexField controllingIndexField = categoryIndexfields.Find(f => f.Id == field.Label);
                    // Linked fields that are not external are left to the server, which fills them
                    // from the link.
                    if (!string.IsNullOrEmpty(controllingIndexField?.Link) && !controllingIndexField.External)
                        continue;
                    string value = null;
                    Therefore.API.TheCategoryField theCategoryField = theCategory.GetFieldByFieldNo(fieldNo);
                    // Read directly, so unlike GetBelongsToTable an exception here reaches
                    // CreateDocument's handler.
                    int belongsToTable = theCategoryField.BelongsToTable;
                    if (belongsToTable > 0)
                    {
                        // With line items, a table column is evaluated once per row. Without them,
                        // a single row 0 is written.
                        if (lineItems.Keys.Count > 0)
                        {
                            foreach (int lineItemKey in lineItems.Keys)
                            {
                                object theCategoryTableFieldValue = null;
                                try
                                {
                                    // value is declared once per rule field, so after a failed
                                    // evaluation it still holds the previous row's result.
                                    value = evaluator.Evaluate(field.Value, lineItems[lineItemKey]);
                                }
                                catch (Exception ex)
                                {
                                    Config.Err(ErrorCode.BadExpression, "Invalid expression", string.Format("CreateCategoryIndexCard()::invalid expression '{0}'", field.Value), ex);
                                }
                                // A row whose value is empty is skipped, and that cell keeps
                                // whatever the table value already had.
                                if (string.IsNullOrEmpty(value))
                                    continue;
                                this.GetFieldValue(theCategoryField, value, ref theCategoryTableFieldValue);
                                // Table values are fetched once per table, filled across all its
                                // columns, and written back together at the end.
                                if (!theCategoryTableValues.ContainsKey(belongsToTable))
                                    theCategoryTableValues.Add(belongsToTable, theCategoryIndexData.GetTableValue(belongsToTable));
                                // Row keys come from the line items as they are, so rows 1, 2 and
                                // 5 are written at those indexes, not renumbered.
                                theCategoryTableValues[belongsToTable].SetValue(fieldNo, lineItemKey, theCategoryTableFieldValue);
                            }
                        }
                        else
                        {
                            object theCategoryTableFieldValue = null;
                            try
                            {
                                value = evaluator.Evaluate(field.Value, fields);
                            }
                            catch (Exception ex)
                            {
                                Config.Err(ErrorCode.BadExpression, "Invalid expression", string.Format("CreateCategoryIndexCard()::invalid expression '{0}'", field.Value), ex);
                            }
                            if (string.IsNullOrEmpty(value))
                                continue;
                            this.GetFieldValue(theCategoryField, value, ref theCategoryTableFieldValue);
                            if (!theCategoryTableValues.ContainsKey(belongsToTable))
                                theCategoryTableValues.Add(belongsToTable, theCategoryIndexData.GetTableValue(belongsToTable));
                            theCategoryTableValues[belongsToTable].SetValue(fieldNo, 0, theCategoryTableFieldValue);
                        }
                    }
                    else
                    {
                        // Counters are generated by the server. They are only written when
                        // appending and the counter is an auto-append field, where it identifies
                        // the target document.
                        if ((theCategoryField.FieldType == Therefore.API.TheCategoryFieldType.NumericCounter || theCategoryField.FieldType == Therefore.API.TheCategoryFieldType.TextCounter) && (theDocumentNo <= 0 || !theCategory.IsAutoAppendField(theCategoryField.FieldNo)))
                        {
                            continue;
                        }
                        try
                        {
                            value = evaluator.Evaluate(field.Value, fields);
                        }
                        catch (Exception ex)
                        {
                            Config.Err(ErrorCode.BadExpression, "Invalid expression", string.Format("CreateCategoryIndexCard()::invalid expression '{0}'", field.Value), ex);
                        }
                        if (string.IsNullOrEmpty(value))
                        {
                            // A missing mandatory value only warns. The field is left unset and
                            // the card continues.
                            if(controllingIndexField != null && controllingIndexField.Required)
                                Config.Warn(ErrorCode.BadExpression, string.Format("CreateCategoryIndexCard()::invalid expression: value of mandatory field ({0}) is null or empty.", controllingIndexField.Name), null);
                            continue;
                        }
                        // Converted before the permission test, because the subcategory field's
                        // keyword id comes from this value.
                        object objectValue = null;
                        this.GetFieldValue(theCategoryField, value, ref objectValue);
                        // When the category has a subcategory field, archive permission is checked
                        // for the chosen subcategory keyword before the value is set. A denial
                        // stops the whole index card.
                        if(theDestCategoryId > 0)
                        {
                            Therefore.API.TheCategoryField theDestCategory = theCategory.GetFieldByFieldNo(theDestCategoryId);
                            int keywordId = -1;
                            // The subcategory field itself converts straight to the keyword id. A
                            // field under a single-keyword subcategory is looked up by text in the
                            // keyword dictionary.
                            if (theCategoryField.FieldNo == theDestCategoryId)
                                keywordId = (int)objectValue;
                            else if (theDestCategory.IsSingleKeyword && theCategoryField.BelongsTo == theDestCategoryId)
                            {
                                Therefore.API.TheKeywordDictionary theKeywordDictionary = new Therefore.API.TheKeywordDictionary();
                                theKeywordDictionary.LoadByTypeNo(theDestCategory.TypeNo, this._theServer);
                                // The keyword is looked up by the evaluated text, not by the
                                // converted value.
                                Therefore.API.TheKeyword keyword = theKeywordDictionary.GetKeyword(value);
                                if (keyword != null) keywordId = keyword.ID;
                            }
                            if(keywordId >= 0)
                            {
                                // A negative keyword id, meaning no keyword was found or the field
                                // is unrelated, skips the check.
                                if(!this._theServer.HasPermission(Therefore.API.TheObjectType.CategoryObject, theCategoryId, keywordId, Therefore.API.ThePermissionType.CategoryArchivePermission))
                                {
                                    Config.Err(ErrorCode.AccessDenied, "Access denied", string.Format("CreateCategoryIndexCard()::access denied to sub-category {0} in category {1}", theDestCategoryId, theCategory.Name), null);
                                    return false;
                                }
                            }
                        }
                        theCategoryIndexData.SetValueByFieldNo(theCategoryField.FieldNo, objectValue);
                        Config.Debug(string.Format("CreateCategoryIndexCard()::field {0} set to {1}", theCategoryField.Caption, objectValue), null);
                    }
                }
                else
                {
                    Config.Err(ErrorCode.InvalidConfiguration, "Invalid configuration", "CreateCategoryIndexCard()::invalid configuration: invalid field id", null);
                    return false;
                }
            }
            // Tables are written back only after all rule fields, so several columns of one table
            // end up in one table value.
            if (theCategoryTableValues.Keys.Count > 0)
            {
                foreach (int theTableFieldNo in theCategoryTableValues.Keys)
                {
                    if (theCategoryTableValues[theTableFieldNo] != null)
                        theCategoryIndexData.SetTableValue(theTableFieldNo, theCategoryTableValues[theTableFieldNo]);
                }
            }
            return true;
        }

        private bool CreateQueryData(Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields, int theCaseDefinitionId, List<IndexField> caseDefinitionIndexFields, ref Dictionary<int, object> values)
        {
            Logger.TraceVerbose("Therefore.Wrapper.CreateQueryData::");
            Therefore.API.ITheCaseDefinition theCaseDefinition = new Therefore.API.TheCaseDefinition();
            Logger.TraceVerbose(string.Format("Therefore.CreateQueryData::loading case definition {0}", theCaseDefinitionId));
            theCaseDefinition.Load(theCaseDefinitionId, this._theServer);
            Logger.TraceVerbose(string.Format("Therefore.CreateQueryData::case definition {0} loaded", theCaseDefinitionId));
            // A counter with no value yields a placeholder condition: "EMPTY" for text counters
            // and "<0" for numeric ones. Only the last such placeholder is kept, and it is used
            // only when no real value was found.
            KeyValuePair<int, object> emptyValue = new KeyValuePair<int, object>();
            // Only fields outside tables become query conditions.
            foreach (IndexField caseDefinitionIndexField in caseDefinitionIndexFields)
            {
                int caseDefinitionFieldNo;
                // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
                if (int.TryParse(caseDefinitionIndexField.Id, out caseDefinitionFieldNo))
                {
                    Therefore.API.TheCategoryField theCaseDefinitionField = theCaseDefinition.GetFieldByFieldNo(caseDefinitionFieldNo);
                    bool caseDefinitionTextCounter = theCaseDefinitionField.FieldType == Therefore.API.TheCategoryFieldType.TextCounter;
                    bool caseDefinitionNumericCounter = theCaseDefinitionField.FieldType == Therefore.API.TheCategoryFieldType.NumericCounter;
                    // ReSharper disable once InvertIf
                    if (theCaseDefinitionField.BelongsToTable <= 0)
                    {
                        // Only non-external linked fields take their value from the rule field
                        // named by the link.
                        Base.Field theCaseDefintionField = rule.Fields.Find(field => field.Label == caseDefinitionIndexField.Link && caseDefinitionIndexField.External == false);
                        if (theCaseDefintionField != null)
                        {
                            string value = null;
                            try
                            {
                                value = evaluator.Evaluate(theCaseDefintionField.Value, fields);
                            }
                            catch (Exception ex)
                            {
                                Config.Err(ErrorCode.BadExpression, string.Format("CreateQueryData()::invalid expression '{0}'", theCaseDefintionField.Value), ex);
                            }
                            if (string.IsNullOrEmpty(value))
                            {
                                if(caseDefinitionTextCounter)
                                {
                                    emptyValue = new KeyValuePair<int, object>(theCaseDefinitionField.FieldNo, "EMPTY");
                                }
                                else if (caseDefinitionNumericCounter)
                                {
                                    emptyValue = new KeyValuePair<int, object>(theCaseDefinitionField.FieldNo, "<0");
                                }
                                continue;
                            }
                            object objectValue = null;
                            this.GetFieldValue(theCaseDefinitionField, value, ref objectValue);
                            // Add would throw on a repeated number, but each case definition field
                            // occurs once in the list.
                            values.Add(theCaseDefinitionField.FieldNo, objectValue);
                            Config.Debug(string.Format("CreateQueryData()::field {0} set to {1}", theCaseDefinitionField.Caption, objectValue), null);
                        }
                        else
                        {
                            if (caseDefinitionTextCounter)
                            {
                                emptyValue = new KeyValuePair<int, object>(theCaseDefinitionField.FieldNo, "EMPTY");
                            }
                            else if (caseDefinitionNumericCounter)
                            {
                                emptyValue = new KeyValuePair<int, object>(theCaseDefinitionField.FieldNo, "<0");
                            }
                        }
                    }
                }
            }
            // Example: counter field 4 has no value and nothing else does either, so the only
            // condition is 4 = "<0". Any real value discards the placeholder.
            if (values.Count == 0 && emptyValue.Key > 0)
                values.Add(emptyValue.Key, emptyValue.Value);
            // Every path that completes returns true. Problems surface only through Config
            // reports.
            return true;
        }

        private bool CreateCaseIndexCard(Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields, int theCaseDefinitionId, Therefore.API.ITheIndexData theCaseIndexData, List<IndexField> caseDefinitionIndexFields)
        {
            Logger.TraceVerbose("Therefore.Wrapper.CreateCaseIndexCard::");
            SortedDictionary<int, Dictionary<string, string>> lineItems = new SortedDictionary<int, Dictionary<string, string>>(Base.Parser.GetLineItems(fields));
            Dictionary<int, Therefore.API.TheTableDataType> theCaseTableValues = new Dictionary<int, Therefore.API.TheTableDataType>();
            Therefore.API.ITheCaseDefinition theCaseDefinition = new Therefore.API.TheCaseDefinition();
            Logger.TraceVerbose(string.Format("Therefore.CreateCaseIndexCard::loading case definition {0}", theCaseDefinitionId));
            theCaseDefinition.Load(theCaseDefinitionId, this._theServer);
            Logger.TraceVerbose(string.Format("Therefore.CreateCaseIndexCard::case definition {0} loaded", theCaseDefinitionId));
            int theDestCaseId = theCaseDefinition.SubCaseFieldIx;
            // Rule fields not linked to a case definition field are skipped. A non-numeric label
            // fails the card.
            foreach (Base.Field field in rule.Fields)
            {
                int theCategoryFieldNo;
                if (int.TryParse(field.Label, out theCategoryFieldNo))
                {
                    // The rule field's label is a category field number, and the case definition
                    // field linked to it receives the value.
                    IndexField caseDefinitionField = caseDefinitionIndexFields.Find(f => f.Link == theCategoryFieldNo.ToString());
                    if (caseDefinitionField != null)
                    {
                        if (int.TryParse(caseDefinitionField.Id, out var theCaseDefinitionFieldNo))
                        {
                            string value = null;
                            Therefore.API.TheCategoryField caseDefinitionConnectedField = theCaseDefinition.GetFieldByFieldNo(theCaseDefinitionFieldNo);
                            int belongsToTable = caseDefinitionConnectedField.BelongsToTable;
                            if (belongsToTable > 0)
                            {
                                if (lineItems.Keys.Count > 0)
                                {
                                    foreach (int lineItemKey in lineItems.Keys)
                                    {
                                        object theCaseDefinitionTableFieldValue = null;
                                        try
                                        {
                                            value = evaluator.Evaluate(field.Value, lineItems[lineItemKey]);
                                        }
                                        catch (Exception ex)
                                        {
                                            Config.Err(ErrorCode.BadExpression, string.Format("CreateCaseIndexCard()::invalid expression '{0}'", field.Value), ex);
                                        }
                                        // Unlike the category card, empty row values are not
                                        // skipped. GetFieldValue leaves them null, and null is
                                        // written to the cell.
                                        this.GetFieldValue(caseDefinitionConnectedField, value, ref theCaseDefinitionTableFieldValue);
                                        if (!theCaseTableValues.ContainsKey(belongsToTable))
                                            theCaseTableValues.Add(belongsToTable, theCaseIndexData.GetTableValue(belongsToTable));
                                        theCaseTableValues[belongsToTable].SetValue(theCaseDefinitionFieldNo, lineItemKey, theCaseDefinitionTableFieldValue);
                                    }
                                }
                                else
                                {
                                    object theCaseDefinitionTableFieldValue = null;
                                    try
                                    {
                                        value = evaluator.Evaluate(field.Value, fields);
                                    }
                                    catch (Exception ex)
                                    {
                                        Config.Err(ErrorCode.BadExpression, string.Format("CreateCaseIndexCard()::invalid expression '{0}'", field.Value), ex);
                                    }
                                    this.GetFieldValue(caseDefinitionConnectedField, value, ref theCaseDefinitionTableFieldValue);
                                    if (!theCaseTableValues.ContainsKey(belongsToTable))
                                        theCaseTableValues.Add(belongsToTable, theCaseIndexData.GetTableValue(belongsToTable));
                                    theCaseTableValues[belongsToTable].SetValue(theCaseDefinitionFieldNo, 0, theCaseDefinitionTableFieldValue);
                                }
                            }
                            else
                            {
                                try
                                {
                                    value = evaluator.Evaluate(field.Value, fields);
                                }
                                catch(Exception ex)
                                {
                                    Config.Err(ErrorCode.BadExpression, string.Format("CreateCaseIndexCard()::invalid expression '{0}'", field.Value), ex);
                                }
                                // The value is converted before the counter test below, so the
                                // conversion also runs for counters.
                                object caseDefinitionFieldValue = null;
                                this.GetFieldValue(caseDefinitionConnectedField, value, ref caseDefinitionFieldValue);
                                // Counters are skipped after conversion, so the server assigns
                                // them when the case is created.
                                if (caseDefinitionConnectedField.FieldType == Therefore.API.TheCategoryFieldType.NumericCounter || caseDefinitionConnectedField.FieldType == Therefore.API.TheCategoryFieldType.TextCounter)
                                {
                                    continue;
                                }
                                // Same subcategory permission check as the category card, using
                                // the case definition's subcase field.
                                if (theDestCaseId > 0)
                                {
                                    Therefore.API.TheCategoryField theDestCase = theCaseDefinition.GetFieldByFieldNo(theDestCaseId);
                                    int keywordId = -1;
                                    if (caseDefinitionConnectedField.FieldNo == theDestCaseId)
                                        keywordId = (int)caseDefinitionFieldValue;
                                    else if (theDestCase.IsSingleKeyword && caseDefinitionConnectedField.BelongsTo == theDestCaseId)
                                    {
                                        Therefore.API.TheKeywordDictionary theKeywordDictionary = new Therefore.API.TheKeywordDictionary();
                                        theKeywordDictionary.LoadByTypeNo(theDestCase.TypeNo, this._theServer);
                                        Therefore.API.TheKeyword keyword = theKeywordDictionary.GetKeyword(value);
                                        if (keyword != null) keywordId = keyword.ID;
                                    }
                                    if (keywordId >= 0)
                                    {
                                        // The check uses the case definition object type with the
                                        // same archive permission constant as for categories.
                                        if (!this._theServer.HasPermission(Therefore.API.TheObjectType.CaseDefinition, theCaseDefinitionId, keywordId, Therefore.API.ThePermissionType.CategoryArchivePermission))
                                        {
                                            Config.Err(ErrorCode.AccessDenied, "Access denied", string.Format("CreateCaseIndexCard()::access denied to sub-case {0} in category {1}", theDestCaseId, theCaseDefinition.Name), null);
                                            return false;
                                        }
                                    }
                                }
                                theCaseIndexData.SetValueByFieldNo(caseDefinitionConnectedField.FieldNo, caseDefinitionFieldValue);
                                Config.Debug(string.Format("CreateCaseIndexCard()::field {0} set to {1}", caseDefinitionConnectedField.Caption, caseDefinitionFieldValue), null);
                            }
                        }
                        else
                        {
                            Config.Err(ErrorCode.InvalidConfiguration, "CreateCaseIndexCard()::invalid configuration: invalid field id", null);
                            return false;
                        }
                    }
                }
                else
                {
                    Config.Err(ErrorCode.InvalidConfiguration, "CreateCaseIndexCard()::invalid configuration: invalid field label", null);
                    return false;
                }
            }
            // Table values are written before FillDependentFields runs below.
            if (theCaseTableValues.Keys.Count > 0)
            {
                foreach (int tableFieldNo in theCaseTableValues.Keys)
                {
                    if (theCaseTableValues[tableFieldNo] != null)
                        theCaseIndexData.SetTableValue(tableFieldNo, theCaseTableValues[tableFieldNo]);
                }
            }
            // Dependent fields are filled after all values and tables are set, so they derive from
            // the final values.
            theCaseIndexData.FillDependentFields(this._theServer);
            return true;
        }

        /// <summary>
        /// Builds a query from the category's auto-append fields. No result means a new document,
        /// and exactly one means that document is appended to. More than one is an error, and false
        /// stops archiving.
        /// </summary>
        private bool SearchDocumentForAutoAppend(Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields, int theCategoryId, out int theDocumentNo, out Therefore.API.TheAutoAppendMode theAutoAppendMode)
        {
            Logger.TraceVerbose("Therefore.Wrapper.SearchDocumentForAutoAppend::");
            // 0 means no target, and the document is archived as new.
            theDocumentNo = 0;
            Therefore.API.TheQuery theQuery = new Therefore.API.TheQuery();
            theQuery.Category.Load(theCategoryId, this._theServer);
            // The mode is returned even when no document matches. CreateDocument applies it only
            // when appending.
            theAutoAppendMode = theQuery.Category.AutoAppendMode;
            for (int theCategoryFieldIndex = 0; theCategoryFieldIndex < theQuery.Category.FieldCount; theCategoryFieldIndex++)
            {
                Therefore.API.TheCategoryField theCategoryField = theQuery.Category.GetFieldByIndex(theCategoryFieldIndex);
                if (theQuery.Category.IsAutoAppendField(theCategoryField.FieldNo))
                {
                    bool isKeyword = false;
                    // For a single keyword auto-append field, the condition is placed on the field
                    // that belongs to it, found by scanning the category fields.
                    if (theCategoryField.IsSingleKeyword)
                    {
                        isKeyword = true;
                        Therefore.API.TheCategoryField theKeywordCategoryField = theCategoryField;
                        // The scan stops at the first child. If there is none, the loop ends on
                        // the category's last field, which then carries the condition.
                        for (int theCategoryIndex = 0; theCategoryIndex < theQuery.Category.FieldCount; theCategoryIndex++)
                        {
                            theCategoryField = theQuery.Category.GetFieldByIndex(theCategoryIndex);
                            if (theCategoryField.BelongsTo == theKeywordCategoryField.FieldNo)
                            {
                                break;
                            }
                        }
                    }
                    string value = string.Empty;
                    // The rule entry is looked up by the number of the field that carries the
                    // condition, so a keyword's value comes from its child field's rule entry.
                    Base.Field field = rule.Fields.Find(f => f.Label == theCategoryField.FieldNo.ToString());
                    // ReSharper disable once ConvertIfStatementToSwitchStatement
                    if (!string.IsNullOrEmpty(field?.Value))
                    {
                        try
                        {
                            value = evaluator.Evaluate(field.Value, fields);
                        }
                        catch (Exception ex)
                        {
                            Config.Err(ErrorCode.BadExpression, "Invalid expression", string.Format("SearchDocumentForAutoAppend()::invalid expression '{0}'", field.Value), ex);
                            return false;
                        }
                    }
                    if (string.IsNullOrEmpty(value))
                    {
                        if (isKeyword)
                        {// empty keyword: the document cannot be identified
                            Config.Err(ErrorCode.BadExpression, "SearchDocumentForAutoAppend()::document for auto-append cannot be identified (empty keyword)", null);
                            return false;
                        }
                        // Empty values are matched by placeholders: "<0" for numeric counters, an
                        // empty string for logical fields and "EMPTY" otherwise. An empty date or
                        // keyword cannot identify a document.
                        switch (theCategoryField.FieldType)
                        {
                            case Therefore.API.TheCategoryFieldType.DateField:
                                Config.Err(ErrorCode.BadExpression, "SearchDocumentForAutoAppend()::document for auto-append cannot be identified (empty date)", null);
                                return false;
                            case Therefore.API.TheCategoryFieldType.NumericCounter:
                                // "<0" is used as the query condition for an empty numeric
                                // counter.
                                value = "<0";
                                break;
                            case Therefore.API.TheCategoryFieldType.LogicalField:
                                value = "";
                                break;
                            default:
                                value = "EMPTY";
                                break;
                        }
                    }
                    else
                    {
                        object objectValue = null;
                        // ReSharper disable once SwitchStatementMissingSomeCases
                        switch (theCategoryField.FieldType)
                        {
                            case Therefore.API.TheCategoryFieldType.DateField:
                                this.GetFieldValue(theCategoryField, value, ref objectValue);
                                // ReSharper disable once PossibleNullReferenceException
                                value = ((DateTime)objectValue).ToShortDateString();
                                break;
                            case Therefore.API.TheCategoryFieldType.MoneyField:
                                this.GetFieldValue(theCategoryField, value, ref objectValue);
                                value = ((double)objectValue).ToString(System.Globalization.CultureInfo.CurrentCulture);
                                break;
                            case Therefore.API.TheCategoryFieldType.LogicalField:
                                this.GetFieldValue(theCategoryField, value, ref objectValue);
                                // Logical values become "1" or "0".
                                value = objectValue.ToString();
                                break;
                        }
                    }
                    // The field is added to both the select list and the conditions.
                    theQuery.SelectFields.Add(theCategoryField);
                    theQuery.Conditions.Add(theCategoryField.FieldNo, value);
                }
            }
            // Without any auto-append field there are no conditions, and the document is always
            // archived as new.
            if (theQuery.Conditions.Count > 0)
            {
                Therefore.API.TheQueryResult theQueryResult = theQuery.Execute(this._theServer);
                // ReSharper disable once InvertIf
                if (theQueryResult != null)
                {
                    if (theQueryResult.Count == 0)
                        return true;
                    if (theQueryResult.Count == 1)
                    {
                        theDocumentNo = theQueryResult[0].DocNo;
                        return true;
                    }
                    Config.Err(ErrorCode.InvalidConfiguration, "Invalid configuration", "SearchDocumentForAutoAppend()::document for auto-append cannot be uniquely identified", null);
                    return false;
                }
            }
            // A null query result also counts as no match, so the document is archived as new.
            return true;
        }

        private bool TryGetTheFolderId(string id, out int theFolderId)
        {
            // An empty id maps to folder 0, the root, so browsing with no id lists top-level
            // entries.
            if (string.IsNullOrEmpty(id))
            {
                theFolderId = 0;
                return true;
            }
            // Any plain integer is taken as a folder number. Ids containing '@' fail to parse and
            // so never pass as folders.
            return int.TryParse(id, out theFolderId);
        }

        private bool TryGetTheCategoryId(string id, out int theCatId)
        { 
            theCatId = -1;
            // ReSharper disable once RedundantAssignment
            id = id.Trim();
            // A category id is the number followed by a single trailing '@', e.g. "5@". Trim runs
            // first, so surrounding blanks are tolerated.
            if (string.IsNullOrEmpty(id) || !id.EndsWith("@"))
                return false;
            // "100@5@" ends with '@', but "100@5" is not a number, so a document id is never taken
            // for a category.
            return int.TryParse(id.Substring(0, id.Length - 1), out theCatId);
        }

        private bool TryGetTheCaseDefinitionId(string id, out int theCaseDefId)
        {
            theCaseDefId = -1;
            // While cases are disabled, every '@'-prefixed id is refused. Case definitions, cases
            // and case categories then stay unreachable even if such an id is supplied.
            if (!IsCaseEnabled())
                return false;
            // "@7" gives 7. "@30@7" fails because "30@7" is not a number.
            if (string.IsNullOrEmpty(id) || !id.StartsWith("@"))
                return false;
            return int.TryParse(id.Substring(1), out theCaseDefId);
        }

        private bool TryGetTheCaseId(string id, out int theCaseId, out int theCaseDefId)
        {
            theCaseId = -1;
            theCaseDefId = -1;
            if (!IsCaseEnabled())
                return false;
            if (string.IsNullOrEmpty(id) || !id.StartsWith("@"))
                return false;
            // The search starts at 1 to skip the leading '@'. For "@30@7" the case is 30 and "@7"
            // is passed on whole as the case definition id.
            int ix = id.IndexOf("@", 1, StringComparison.Ordinal);
            if (ix > 0)
                return int.TryParse(id.Substring(1, ix - 1), out theCaseId) && this.TryGetTheCaseDefinitionId(id.Substring(ix), out theCaseDefId);
            // A definition part must follow, so "@30" alone is not a case.
            return false;
        }

        private bool TryGetTheCaseCategoryId(string id, out int theCatId, out int theCaseId, out int theCaseDefId)
        {
            theCatId = -1;
            theCaseId = -1;
            theCaseDefId = -1;
            // ReSharper disable once RedundantAssignment
            id = id.Trim();
            if (string.IsNullOrEmpty(id))
                return false;
            // The ix > 0 test rejects ids starting with '@'.
            int ix = id.IndexOf("@", StringComparison.Ordinal);
            // "5@@30@7" gives category 5 and case id "@30@7". Everything after the first '@' must
            // be a full case id.
            return ix > 0 && int.TryParse(id.Substring(0, ix), out theCatId) && this.TryGetTheCaseId(id.Substring(ix + 1), out theCaseId, out theCaseDefId);
        }

        private bool TryGetTheCaseDefCategoryId(string id, out int theCatId, out int theCaseDefId)
        {
            theCatId = -1;
            theCaseDefId = -1;
            // ReSharper disable once RedundantAssignment
            id = id.Trim();
            if (string.IsNullOrEmpty(id))
                return false;
            int ix = id.IndexOf("@", StringComparison.Ordinal);
            // "5@@7" splits at the first '@' into category 5 and "@7". The case definition parser
            // then rejects "@30@7", so a case category id does not match here.
            return ix > 0 && int.TryParse(id.Substring(0, ix), out theCatId) && this.TryGetTheCaseDefinitionId(id.Substring(ix + 1), out theCaseDefId);
        }

        private bool TryGetTheCategoryDocumentId(string id, out int theDocId, out int theCatId)
        {
            theDocId = -1;
            // E.g. "100@5@" splits at its first '@' into document 100 and category "5@".
            theCatId = -1;
            // ReSharper disable once RedundantAssignment
            id = id.Trim();
            if (string.IsNullOrEmpty(id) || !id.EndsWith("@"))
                return false;
            // Only ids ending in '@' get this far, so a case category document id such as
            // "100@5@@30@7" fails here and callers fall back to TryGetTheCaseCategoryDocumentId.
            return int.TryParse(id.Substring(0, id.IndexOf("@", StringComparison.Ordinal)), out theDocId) && this.TryGetTheCategoryId(id.Substring(id.IndexOf("@", StringComparison.Ordinal) + 1), out theCatId);
        }

        private bool TryGetTheCaseCategoryDocumentId(string id, out int theDocId, out int theCatId, out int theCaseId, out int theCaseDefId)
        {
            theDocId = -1;
            theCatId = -1;
            theCaseId = -1;
            theCaseDefId = -1;
            // ReSharper disable once RedundantAssignment
            id = id.Trim();
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            // A leading '@' is a case or case definition id, and a trailing '@' is a plain
            // category document. Rejecting both here keeps this parser from accepting those forms.
            if (id.StartsWith("@"))
            {
                return false;
            }
            if (id.EndsWith("@"))
            {
                return false;
            }
            // Only the first '@' splits the document number from the rest. For "100@5@@30@7" the
            // document is 100 and "5@@30@7" is parsed as the case category.
            return int.TryParse(id.Substring(0, id.IndexOf("@", StringComparison.Ordinal)), out theDocId) && this.TryGetTheCaseCategoryId(id.Substring(id.IndexOf("@", StringComparison.Ordinal) + 1), out theCatId, out theCaseId, out theCaseDefId);
        }

        /// <summary>
        /// Folder ids are bare numbers, which is why any '@'-free integer is read as a folder.
        /// </summary>
        private string GetFolderId(int theFolderId)
        {
            return string.Format("{0}", theFolderId);
        }

        private string GetCaseDefId(int theCaseDefId)
        {
            return string.Format("@{0}", theCaseDefId);
        }

        private string GetCaseId(int theCaseId, int theCaseDefId)
        {
            return string.Format("@{0}{1}", theCaseId, this.GetCaseDefId(theCaseDefId));
        }

        /// <summary>
        /// Used for category node ids and, through TheFieldMapper, for list ids such as "5@/12".
        /// </summary>
        internal string GetCategoryId(int theCatId)
        {
            return string.Format("{0}@", theCatId);
        }

        private string GetCaseCategoryId(int theCatId, int theCaseId, int theCaseDefId)
        {
            // Gives e.g. "5@" + "@30@7" = "5@@30@7".
            return string.Format("{0}{1}", this.GetCategoryId(theCatId), this.GetCaseId(theCaseId, theCaseDefId));
        }

        private string GetCategoryDocumentId(int theDocId, int theCatId)
        {
            // Gives e.g. "100@" + "5@" = "100@5@".
            return string.Format("{0}@{1}", theDocId, this.GetCategoryId(theCatId));
        }

        private string GetCaseCategoryDocumentId(int theDocId, int theCatId, int theCaseId, int theCaseDefId)
        {
            // Gives e.g. "100@" + "5@@30@7" = "100@5@@30@7".
            return string.Format("{0}@{1}", theDocId, this.GetCaseCategoryId(theCatId, theCaseId, theCaseDefId));
        }

        /// <summary>
        /// Same text as GetCategoryId. A category object type id and a category node id are
        /// therefore interchangeable.
        /// </summary>
        private string GetCategoryObjectTypeId(int theCatId)
        {
            return string.Format("{0}@", theCatId);
        }

        /// <summary>
        /// Same text as GetCaseDefId, so a case definition node id is also its object type id.
        /// </summary>
        private string GetCaseDefObjectTypeId(int theCaseDefId)
        {
            return string.Format("@{0}", theCaseDefId);
        }

        private string GetCaseDefCategoryObjectTypeId(int theCatId, int theCaseDefId)
        {
            return string.Format("{0}{1}", this.GetCategoryObjectTypeId(theCatId), this.GetCaseDefObjectTypeId(theCaseDefId));
        }

        private static TheNodeType GetTheNodeType(string id)
        {
            // An empty id means the root folder 0, matching TryGetTheFolderId.
            if (string.IsNullOrEmpty(id)) id = "0";
            if (id.Contains("@"))
            {
                // Counts every '@' in the id, e.g. 4 for "100@5@@30@7".
                int theSepCount = 0;
                int theSepIx = 0;
                const string separator = "@";
                // The index is advanced past each hit so the same '@' is not counted twice.
                while ((theSepIx = id.IndexOf(separator, theSepIx, StringComparison.Ordinal)) >= 0) { theSepCount++; theSepIx++; }
                // With one separator, a leading '@' means a case definition and a trailing one a
                // category. "5@x" is Unsupported.
                if (theSepCount == 1)
                {
                    if (id.StartsWith("@"))
                    {
                        return TheNodeType.CaseDefinition;
                    }
                    if (id.EndsWith("@"))
                    {
                        return TheNodeType.Category;
                    }
                } 
                else if (theSepCount == 2)
                {
                    // With two separators, "@30@7" is a case, "100@5@" is a category document, and
                    // "100@5@:2" is one of its files.
                    if (id.StartsWith("@"))
                    {
                        return TheNodeType.Case;
                    }
                    if (id.EndsWith("@"))
                    {
                        return TheNodeType.CategoryDocument;
                    }
                    // With two separators, a ':' only occurs in the "doc@cat@:stream" file form,
                    // because a case id always starts with '@'.
                    if (id.Contains(":"))
                    {
                        return TheNodeType.CategoryDocumentFile;
                    }
                }
                else if (theSepCount == 3)
                {
                    // Three separators always mean a case category such as "5@@30@7", without
                    // checking where they sit.
                    return TheNodeType.CaseCategory;
                }
                else if (theSepCount == 4)
                {
                    if (id.Contains(":"))
                    {
                        return TheNodeType.CaseCategoryDocumentFile;
                    }
                    return TheNodeType.CaseCategoryDocument;
                }
            }
            else
            {
                // Any '@'-free id, including non-numeric text, is classified as a folder.
                // TryGetTheFolderId then rejects what does not parse.
                return TheNodeType.Folder;
            }
            // A case definition category object type id such as "5@@7" has two separators but
            // neither starts nor ends with '@' and has no ':'. It therefore lands here as
            // Unsupported, so it must never be passed where a node id is expected.
            return TheNodeType.Unsupported;
        }
    }
}
