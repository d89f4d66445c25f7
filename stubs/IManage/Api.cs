// Stand-in for the WorkSite (iManage) client COM library (IManage): the enumerations and the
// interfaces of the objects the WorkSite connector uses.
using System;
using System.Collections;

namespace IManage
{
    /// <summary>
    /// Declares the enumerations and interfaces a caller uses to drive the document store. A DMS
    /// adds sessions by server name, and a session logs in and exposes its work area and databases.
    /// A database leads to workspaces, tabs, folders and documents. Documents are read and changed
    /// by profile attribute id, and are checked out and back in by file path, with result objects
    /// that report success or an error message. Search parameter objects come from the DMS and are
    /// filled by attribute id before a search. ManStrings is the only class here: a list of
    /// strings, such as database names, handed to searches.
    /// </summary>
    public enum imObjectType
    {
        imTypeDatabase = 1, imTypeDocument = 2, imTypeFolder = 3, imTypeDocumentFolder = 4, imTypeWorkspace = 5,
        imTypeWorkspaces = 6, imTypeTab = 7, imTypeSubscriptionFolder = 8, imTypeFolderShortcut = 9, imTypeWorkArea = 10
    }

    /// <summary>Profile attribute ids; 25–54 are the custom fields (25–36 and 53–54 with value lists).</summary>
    public enum imProfileAttributeID
    {
        imProfileDocNum = 1, imProfileVersion = 2, imProfileDescription = 3, imProfileName = 4, imProfileAuthor = 5,
        imProfileOperator = 6, imProfileType = 7, imProfileClass = 8, imProfileSubClass = 9,
        imProfileCustom1 = 25, imProfileCustom2 = 26, imProfileCustom13 = 37, imProfileCustom17 = 41,
        imProfileCustom21 = 45, imProfileCustom25 = 49, imProfileCustom29 = 53,
        imProfileContainerID = 60, imProfileFileCreateDate = 61, imProfileFileModifyDate = 62
    }

    public enum imAttributeType { imString, imLong, imDate, imBoolean }

    public enum imSearchAttributeType { imSearchID, imSearchDescription, imSearchBoth }

    public enum imSearchEnabledDisabled { imSearchEnabledOnly, imSearchDisabledOnly, imSearchEnabledOrDisabled }

    public enum imPreferenceType { imPreferenceFavorites, imPreferenceSubscriptions, imPreferenceRecentWorkspaces, imPreferenceWorklist }

    public enum imFolderAttributeID { imFolderName, imFolderDescription, imFolderOwner, imFolderSubtype, imFolderParentID }

    public enum imCheckinOptions { imDontKeepCheckedOut, imKeepCheckedOut }

    public enum imCheckOutOptions { imDontReplaceExistingFile, imReplaceExistingFile }

    public enum imCheckinDisposition { imCheckinReplaceOriginal, imCheckinNewVersion, imCheckinNewDocument }

    public interface IManObjectType { imObjectType ObjectType { get; } }

    public interface IManObject
    {
        string ObjectID { get; }
        IManObjectType ObjectType { get; }
    }

    public interface IManDMS
    {
        IManSessions Sessions { get; }
        object GetObjectByID(string objectID);
        void Close();
        IManDateRange CreateDateRange();
        IManProfileSearchParameters CreateProfileSearchParameters();
        IManWorkspaceSearchParameters CreateWorkspaceSearchParameters();
        IManFolderSearchParameters CreateFolderSearchParameters();
    }

    public interface IManSessions { IManSession Add(string serverName); }

    public interface IManSession
    {
        void Login(string userID, string password);
        void Logout();
        bool Connected { get; }
        int MaxRowsForSearch { get; }
        int MaxRowsNonSearch { get; }
        IManWorkArea WorkArea { get; }
        IManDatabases Databases { get; }
        IManDMS DMS { get; }
        IManFolders SearchWorkspaces(ManStrings databases, IManProfileSearchParameters profileParameters, IManWorkspaceSearchParameters workspaceParameters);
    }

    public interface IManDatabases : IEnumerable { int Count { get; } }

    public interface IManPreferences { string GetCaptionByID(imPreferenceType type); }

    public interface IManWorkArea : IManObject
    {
        IManFolder FavoritesFolder { get; }
        IManSubscriptionFolder SubscriptionFolder { get; }
        IManWorkspaces RecentWorkspaces { get; }
        IManObject Worklist { get; }
        IManPreferences UserPreferences { get; }
        IManSession Session { get; }
        IManFolders SearchFolders(ManStrings databases, IManFolderSearchParameters parameters);
    }

    public interface IManDatabase : IManObject
    {
        string Name { get; }
        IManWorkspaces Workspaces { get; }
        IManDocumentFolder Root { get; }
        IManAttributeDefinitions AttributeDefinitions { get; }
        IEnumerable SearchCustomAttributes(string pattern, imProfileAttributeID attribute, imSearchAttributeType type, imSearchEnabledDisabled enabled, bool returnAll);
        IEnumerable SearchDocumentTypes(string pattern, imSearchAttributeType type, bool returnAll);
        IEnumerable SearchUsers(string pattern, imSearchAttributeType type, bool returnAll);
        IManDocumentClasses SearchDocumentClasses(string pattern, imSearchAttributeType type, bool returnAll);
        IManDocument CreateDocument();
        IManContents SearchDocuments(IManProfileSearchParameters parameters, bool searchSubfolders);
    }

    public interface IManAttributeDefinitions : IEnumerable { }

    public interface IManAttributeDefinition
    {
        imProfileAttributeID AttrID { get; }
        string Caption { get; }
        imAttributeType Type { get; }
    }

    public interface IManCustomAttribute { string Name { get; } string Description { get; } }

    public interface IManDocumentType { string Name { get; } string ApplicationExtension { get; } }

    public interface IManUser { string Name { get; } }

    public interface IManDocumentClasses : IEnumerable { }

    public interface IManDocumentClass
    {
        string ID { get; }
        string Name { get; }
        bool SubClassRequired { get; }
        /// <summary>The attribute ids (numbers) a document of this class must have.</summary>
        IEnumerable RequiredFields { get; }
        IManDocumentClasses GetSubClasses(string pattern, imSearchAttributeType type, bool returnAll);
    }

    public interface IManAdditionalProperty { string Name { get; } string Value { get; set; } }

    public interface IManAdditionalProperties : IEnumerable
    {
        bool ContainsByName(string name);
        IManAdditionalProperty ItemByName(string name);
        IManAdditionalProperty Add(string name, string value);
    }

    public interface IManFolders : IEnumerable
    {
        int Count { get; }
        bool Overflow { get; }
        IManFolder ItemByIndex(int index);
        void Sort(IComparer comparer);
    }

    public interface IManDocumentFolders : IManFolders
    {
        IManDocumentFolder AddNewDocumentFolder(string name, string description);
        IManDocumentFolder AddNewDocumentFolderInheriting(string name, string description);
    }

    public interface IManTabs : IManFolders { IManTab AddNewTabInheriting(string name, string description); }

    public interface IManContent : IManObject { }

    public interface IManContents : IEnumerable
    {
        int Count { get; }
        bool Overflow { get; }
        void Sort(IComparer comparer);
    }

    public interface IManFolder : IManObject
    {
        string Name { get; set; }
        string Description { get; set; }
        bool Hidden { get; }
        int FolderID { get; }
        IManDatabase Database { get; }
        IManFolders SubFolders { get; }
        IManContents Contents { get; }
        IManObject Parent { get; }
        IManAdditionalProperties AdditionalProperties { get; }
        void Update();
    }

    public interface IManDocumentFolder : IManFolder { bool IsRoot { get; } }

    public interface IManTab : IManFolder { IManDocumentFolders DocumentFolders { get; } }

    public interface IManWorkspace : IManFolder
    {
        IManDocumentFolders DocumentFolders { get; }
        IManTabs Tabs { get; }
    }

    public interface IManSubscriptionFolder : IManFolder { }

    public interface IManFolderShortcut : IManFolder
    {
        IManObjectType TargetType { get; }
        IManObject Resolve();
    }

    public interface IManWorkspaces : IManObject, IEnumerable { }

    public interface IManCheckinResult { bool Succeeded { get; } string ErrorMessage { get; } }

    public interface IManDocument : IManContent
    {
        string Name { get; }
        string Description { get; }
        int Number { get; }
        bool Locked { get; }
        IManDatabase Database { get; }
        IManObject Parent { get; }
        object GetAttributeByID(imProfileAttributeID id);
        void SetAttributeByID(imProfileAttributeID id, object value);
        void CheckOut(string path, imCheckOutOptions options, DateTime dueDate, string comments);
        IManCheckinResult CheckInWithResults(string path, imCheckinDisposition disposition, imCheckinOptions options);
        void UnlockContent();
    }

    public interface IManDocument4 : IManDocument
    {
        IManCheckinResult CheckInToFolderAsNewDocumentWithResults(string path, imCheckinOptions options, IManFolder folder);
    }

    public interface IManDateValue { DateTime Value { get; set; } }

    public interface IManDateRange { IManDateValue AbsoluteStartDate { get; } }

    public interface IManProfileSearchParameters { void Add(imProfileAttributeID id, string value); }

    public interface IManWorkspaceSearchParameters { void Add(imFolderAttributeID id, string value); }

    public interface IManFolderSearchParameters { void Add(imFolderAttributeID id, string value); }

    public class ManStrings : IEnumerable
    {
        internal readonly System.Collections.Generic.List<string> Items = new System.Collections.Generic.List<string>();

        public void Add(string value) => Items.Add(value);

        public int Count => Items.Count;

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}
