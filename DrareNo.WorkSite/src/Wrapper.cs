/*
 * Connects the DrareNo base wrapper to a WorkSite document server through the IManage COM API. It
 * also browses and searches that repository as Node lists, describes object types, classes and
 * index fields, and files documents, folders and tabs by rule. SetParameter fills the private
 * connection and search fields and clears Connected or Logged when a connection value changes.
 * Connect then builds the DMS, session and work area, and Init selects the database. Browse and
 * search methods begin with Prepare() and read these shared COM objects. AddObject runs each rule
 * in order, and every step leaves its found or created item in the rule set's Context.CurrentNode,
 * so later rules can build beneath it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using IManage;
using DrareNo.Base;
using ICBase = DrareNo.Base.ConfigBase;
using RuleSet = DrareNo.Base.RuleSetBase;
using Rule = DrareNo.Base.RuleBase;
using Context = DrareNo.WorkSite.Wrapper.Context;
using Field = DrareNo.Base.Field;

namespace DrareNo.WorkSite
{
  internal class Wrapper : Base.Wrapper
  {
    #region Declarations

    /// <summary>
    /// Connection settings are filled only through SetParameter. A changed server, username or
    /// password clears both Logged and Connected, and a changed database clears Connected. Either
    /// way the next Connect rebuilds the whole session.
    /// </summary>
    private string _server;
    private string _username;
    private string _password;
    private string _database;

    /// <summary>
    /// Live COM objects of the current connection. Connect creates the DMS, session and work area,
    /// and Init fills _myDatabase. Reset drops all four. _myDatabase stays null until a configured
    /// database ID is matched, and several browse methods skip their work while it is null.
    /// </summary>
    private IManDMS _myDms;
    private IManSession _mySession;
    private IManWorkArea _myWorkArea;
    private IManDatabase _myDatabase;

    /// <summary>
    /// Search-mode settings. search_type, search_class, search_recursive and search_criteria are
    /// accepted only while _search is true. When it is true, GetNodes delegates to SearchNodes, and
    /// IndexFieldAvailableForType uses its search table instead of the creation table.
    /// </summary>
    private bool _search;
    private string _searchType;
    private string _searchClass;
    private bool _searchRecursive;
    /// <summary>
    /// Each entry is a "field=pattern" string that TryParseCriteria splits later. Entries
    /// accumulate across SetParameter calls until search is switched off.
    /// </summary>
    private List<string> _searchCriteria;

    /// <summary>
    /// Databases reported by the server, filled by SetDatabases during Connect and returned by
    /// GetDatabases. The list is kept between connects, and an entry is added only when Contains
    /// does not already find an equal one.
    /// </summary>
    private List<Database> _databases;

    /// <summary>
    /// Carries the WorkSite item that rule processing currently works in between rule steps. The
    /// create helpers read CurrentNode as the parent and overwrite it with the tab, folder or
    /// workspace they find or create.
    /// </summary>
    public class Context
    {
      public WorkSiteItem CurrentNode;
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Only hands the configuration to the base wrapper; no COM object exists until Connect runs.
    /// </summary>
    public Wrapper(DrareNo.Base.ConfigBase config) : base(config)
    {
    }

    #endregion

    #region DrareNo.Base.Wrapper methods 
    /// <summary>
    /// Builds a backslash path by walking from the item up through WorkSiteItem.Parent and
    /// prepending each name. For an item C in folder B in workspace A, the text grows "C", then
    /// "B\C", then "A\B\C", and the result is "\A\B\C". An empty id returns an empty string, and an
    /// ID the DMS rejects returns "&lt;Item not found&gt;".
    /// </summary>
    public override string GetPath(string id)
    {
      Config.Debug("DrareNo.WorkSite.Wrapper.GetPath");
      var isnextitem = true;
      var string_path = string.Empty;
      if (string.IsNullOrEmpty(id)) return string_path;

      IManObject _o;
      // GetObjectByID may throw for unknown or malformed IDs. The exception is logged and replaced
      // by a placeholder text, so callers such as GetNodes still get a Path string.
      try
      {
        _o = _myDms.GetObjectByID(id) as IManObject;
      }
      catch(Exception e)
      {
        Logger.TraceException(e);
        return "<Item not found>";
      }
      
      // Any exception while reading a name or a parent ends the walk. The result then holds only
      // the names collected so far instead of failing.
      do
      {
        try
        {
          if (_o != null)
          {
            var _wi = new WorkSiteItem(_o);
            // A separator is inserted only once something has been collected, so the innermost
            // name never gets a trailing backslash.
            if (string_path.Length > 0) string_path = $@"\{string_path}";
            string_path = $"{_wi.Name}{string_path}";
            // The walk stops at the first item without a parent, so that item's name becomes the
            // first segment of the path.
            if (!(_wi.Parent == null)) _o = _wi.Parent; else isnextitem = false;
          }
          else { isnextitem = false; }
        }
        catch
        {
          isnextitem = false;
        }
      } while (isnextitem);

      // The leading backslash is added once at the end, so a single top-level item still yields
      // "\Name".
      return $@"\{string_path}";
    }

    /// <summary>
    /// The base wrapper gets the first chance at every label; if it accepts one, nothing here runs.
    /// The method returns true for each label it consumes and false for unknown ones, and also
    /// false for search_* labels while search is off.
    /// </summary>
    public override bool SetParameter(string label, string value)
    {
      Logger.TraceVerbose($"WorkSite.Wrapper.SetParameter:: \"{label}\"");
      if (base.SetParameter(label, value)) return true;
      if (label.Equals("server",StringComparison.InvariantCultureIgnoreCase)) 
      {
        // A null value, or one that differs from the current server when case is ignored, marks
        // the session stale. Both flags are cleared because a new server needs a new session and a
        // new login. A value equal to the current one keeps the connection.
        if (value == null || !value.Equals(_server, StringComparison.InvariantCultureIgnoreCase))
        {
          Logged = Connected = false;
        }
        _server = value;
        return true;
      }
      if (label.Equals("username", StringComparison.InvariantCultureIgnoreCase)) 
      {
        if (value ==null || !value.Equals(_username, StringComparison.InvariantCultureIgnoreCase))
        {
          Logged = Connected = false;
        }
        _username = value;
        return true;
      }
      if (label.Equals("password", StringComparison.InvariantCultureIgnoreCase)) 
      {
        // The password comparison also ignores case, so a change that only alters letter case
        // leaves Connected and Logged set.
        if (value == null || !value.Equals(_password, StringComparison.InvariantCultureIgnoreCase))
        {
          Logged = Connected = false;
        }
        _password = value;
        return true;
      }
      if (label.Equals("database", StringComparison.InvariantCultureIgnoreCase)) 
      {
        // Only Connected is cleared for a new database. Connect rebuilds everything whenever
        // Connected is false, so the change still leads to a fresh session followed by Init.
        if (value == null || !value.Equals(_database, StringComparison.InvariantCultureIgnoreCase))
        {
          Connected = false;
        }
        _database = value;
        return true;
      }
      if (label.Equals("search", StringComparison.InvariantCultureIgnoreCase))
      {
        // Only "1" or "true", in any case, switch search on; anything else, including null,
        // switches it off. Switching off clears type, recursion and criteria so a later search
        // starts empty, while _searchClass keeps its value.
        _search = (value != null && (value.Equals("1",StringComparison.InvariantCultureIgnoreCase) || value.Equals("true",StringComparison.InvariantCultureIgnoreCase)));
        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.SetParameter:: search {0}", _search?"set":"reset");
        if(!_search)
        {
          _searchType = null;
          _searchRecursive = false;
          _searchCriteria = null;
        }
        return true;
      }
      // This and the following search_* branches require _search. When search is off they fall
      // through to the final return false.
      if (label.Equals("search_type", StringComparison.InvariantCultureIgnoreCase) && _search)
      {
        _searchType = value;
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.SetParameter::search type set to {_searchType}");
        return true;
      }
      if (label.Equals("search_class", StringComparison.InvariantCultureIgnoreCase) && _search)
      {
        _searchClass = value;
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.SetParameter:: search class set to {_searchClass}");
        return true;
      }
      if (label.Equals("search_recursive", StringComparison.InvariantCultureIgnoreCase) && _search)
      {
        // Uses the same truthiness rule as the search label: only "1" or "true", ignoring case,
        // enable recursion.
        _searchRecursive = (value != null && (value.Equals("1", StringComparison.InvariantCultureIgnoreCase) || value.Equals("true", StringComparison.InvariantCultureIgnoreCase)));
        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.SetParameter:: search {0} recursive", _searchRecursive ? "is" : "is not");
        return true;
      }
      if (label.Equals("search_criteria", StringComparison.InvariantCultureIgnoreCase) && _search)
      {
        // The criteria list is created lazily, so null means no criteria. Each call appends one
        // entry, and the whole list is traced after every addition.
        if (_searchCriteria == null)
        {
          _searchCriteria = new List<string>();
        }
        _searchCriteria.Add(value);
        foreach (var _sc in _searchCriteria)
        {
          Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.SetParameter:: search criteria={_sc}");
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Answers three queries. "overwrite.&lt;type&gt;" returns a semicolon list of overwrite codes
    /// for that object type. "descriptor" returns the XML list of configuration steps.
    /// "configuration" serializes the current connection and rule as XML. A null, empty or unknown
    /// label yields an empty string.
    /// </summary>
    public override string GetParameter(string label)
    {
      Logger.TraceVerbose($"WorkSite.Wrapper.GetParameter:: \"{label}\"");
      var configStr = "";
      if (string.IsNullOrEmpty(label)) return configStr;
      // The label is lowered once here, so the later equality checks behave case-insensitively.
      label = label.ToLower();
      if (label.StartsWith("overwrite."))
      {
        // Substring(10) drops the ten characters of "overwrite.", so "overwrite.folder" gives
        // "folder". An unknown type falls through to the descriptor and configuration checks;
        // neither matches, so "" is returned.
        var objectType = label.Substring(10);
        if (string.IsNullOrEmpty(objectType)) return configStr;

        if (objectType.ToLower().Equals("workspace"))
        {
          return    new StringBuilder()
                      .Append("0;")
                      .Append("1;")
                      .Append("2")
                      .ToString();
        }
        if (objectType.ToLower().Equals("folder"))
        {
          return    new StringBuilder()
                      .Append("0;")
                      .Append("1;")
                      .Append("2;")
                      .Append("3")
                      .ToString();
        }
        if (objectType.ToLower().Equals("tab"))
        {
          return new StringBuilder()
                      .Append("0;")
                      .Append("1;")
                      .Append("2;")
                      .Append("3")
                      .ToString();
        }
        // Documents get their own code list, which differs from the folder and tab lists;
        // workspaces get the shortest one.
        if (objectType.ToLower().Equals("document"))
        {
          return   new StringBuilder()
                     .Append("0;")
                     .Append("1;")
                     .Append("2;")
                     .Append("4;")
                     .Append("5;")
                     .Append("6")
                     .ToString();
        }
        
      }
      // Steps are emitted in this order: connection parameters first, then node, object type, an
      // optional object class, and index fields.
      if ("descriptor".Equals(label, StringComparison.InvariantCultureIgnoreCase))
      {
        configStr += "<descriptor>";

        configStr += "<step name=\"connection\">";
        configStr += "<parameter name=\"server\" type=\"url\"/>";
        configStr += "<parameter name=\"username\" type=\"username\"/>";
        configStr += "<parameter name=\"password\" type=\"password\"/>";
        configStr += "<parameter name=\"database\" type=\"database\"/>";
        configStr += "</step>";

        configStr += "<step name=\"node\"/>";
        configStr += "<step name=\"objectType\"/>";
        configStr += "<step name=\"objectClass\" optional=\"true\"/>";
        configStr += "<step name=\"indexFields\"/>";

        configStr += "</descriptor>";
      }

      if ("configuration".Equals(label, StringComparison.InvariantCultureIgnoreCase))
      {
        // Only the password is transformed, through Crypto.Encrypt, before it goes into the XML.
        // Server, username and database are written as stored.
        var encryptedPassword = Crypto.Encrypt(_password);

        configStr += "<config target=\"DrareNo.WorkSite.dll\">";

        configStr += "<connection name=\"(Default)\"";
        configStr += $" server=\"{_server}\"";
        configStr += $" username=\"{_username}\"";
        configStr += $" password=\"{encryptedPassword}\"";
        configStr += $" database=\"{_database}\">";
        configStr += "<ruleset name=\"(Default)\">";
        configStr += "<rule";
        // Rule attributes appear only when they carry information. The path appears when a node is
        // set, and the name only when ObjectName is not "name" in any case. Type, class and
        // overwrite appear when non-empty. The index fields come from the base WriteFields.
        if (!string.IsNullOrEmpty(Node)) configStr += $" path=\"{Node}\"";
        if (!ObjectName.Equals("name", StringComparison.InvariantCultureIgnoreCase)) configStr+=$" name=\"{ObjectName}\"";
        if (!string.IsNullOrEmpty(ObjectType)) configStr += $" type=\"{ObjectType}\"";
        if (!string.IsNullOrEmpty(ObjectClass)) configStr += $" class=\"{ObjectClass}\"";
        if (!string.IsNullOrEmpty(Overwrite)) configStr += $" overwrite=\"{Overwrite}\"";
        configStr += ">";
        configStr += WriteFields();
        configStr += "</rule>";
        configStr += "</ruleset>";
        configStr += "</connection>";

        configStr += "</config>";
      }

      return configStr;
    }

    /// <summary>
    /// Opens a session only when Connected is false, calling Disconnect first so no earlier COM
    /// objects are kept. After connecting, it selects the database when one is configured and
    /// stores that outcome in Logged. Without a database it returns Connected alone.
    /// </summary>
    public override bool Connect()
    {
      Logger.TraceVerbose("WorkSite.Wrapper.Connect::");
      if (!Connected)
      {
        Disconnect();

        // Server and username are mandatory and checked before any COM call. An empty password is
        // allowed and passed to Login unchanged.
        if (string.IsNullOrEmpty(_server))
        {
          throw new ICException(ErrorCode.InvalidConfiguration, "Invalid configuration", "Invalid server");
        }

        if (string.IsNullOrEmpty(_username))
        {
          throw new ICException(ErrorCode.InvalidCredencials, "Invalid credentials");
        }

        try
        {
          // The steps run in this order: create the DMS, add a session for the server, log in,
          // then read the work area and the database list from the logged-in session.
          _myDms = new ManDMS();
          _mySession = _myDms.Sessions.Add(_server);
          _mySession.Login(_username, _password);
          Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.Connect():: MaxRowsForSearch={_mySession.MaxRowsForSearch}");
          Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.Connect():: MaxRowsNonSearch={_mySession.MaxRowsNonSearch}");
          _myWorkArea = _mySession.WorkArea;
          // Connected becomes true only after the database list is collected. SetDatabases throws
          // when the session exposes no database collection.
          Connected = SetDatabases();
        }
        catch(Exception e)
        {
          // Errors are classified by message text. Text containing "access denied" maps to
          // AccessDenied, and text about a remote computer that cannot be located maps to
          // UnavailableServer. Everything else becomes InternalError wrapping the original,
          // including the ICException thrown by SetDatabases, because its message matches neither
          // phrase.
          if (!string.IsNullOrEmpty(e.Message) && e.Message.ToLower().Contains("access denied"))
            throw new ICException(ErrorCode.AccessDenied, "Access denied", e);
          if (!string.IsNullOrEmpty(e.Message) && e.Message.ToLower().Contains("remote computer cannot be located"))
            throw new ICException(ErrorCode.UnavailableServer, "Unavailable server", e);
          throw new ICException(ErrorCode.InternalError, "Internal error", e);
        }
      }

      // This part runs on every call, even when already connected. Init therefore reselects the
      // database each time and refreshes Logged, and an unknown database ID makes Init throw
      // InvalidDatabase.
      if (Connected && !string.IsNullOrEmpty(_database))
      {
        return Logged = Init();
      }
      return Connected;
    }

    /// <summary>
    /// Copies the ObjectID and name of each session database into _databases, creating the list on
    /// first use. A null Databases collection throws UnavailableServer, which Connect rewraps.
    /// </summary>
    private bool SetDatabases()
    {
      if(_mySession.Databases == null)
      {
        throw new ICException(ErrorCode.UnavailableServer,"Unavailable server","No available database");
      }

      if (_databases == null)
      {
        _databases = new List<Database>();
      }
      foreach (IManDatabase database in _mySession.Databases)
      {
        var _d = new Database() {Id=database.ObjectID,Name=database.Name};
        if(!_databases.Contains(_d)) _databases.Add(_d);
      }
      return true;
    }

    /// <summary>
    /// Selects the session database whose ObjectID equals the configured _database with ordinal
    /// string equality; database names are not compared. The first match is stored in _myDatabase.
    /// When nothing matches, or the session has no databases, it throws InvalidDatabase with the
    /// requested ID in the detail.
    /// </summary>
    private bool Init()
    {
      if (_mySession.Databases != null)
      {
        foreach (IManDatabase database in _mySession.Databases)
        {
          if (_database != database.ObjectID)
          {
            continue;
          }

          _myDatabase = database;
          return true;
        }
      }
      throw new ICException(ErrorCode.InvalidDatabase,"Invalid database",$"Database not found {_database}");
    }

    /// <summary>
    /// Logs out only a session that reports itself connected, then closes the DMS and drops all
    /// four references, so the next Connect starts from nothing. The null checks let it run on a
    /// wrapper that never connected.
    /// </summary>
    protected override void Reset()
    {    
      if (_mySession != null && _mySession.Connected) _mySession.Logout();
      _myDms?.Close();
      
      _myDatabase = null;
      _myWorkArea = null;
      _mySession = null;
      _myDms = null;
    }

    /// <summary>
    /// Returns the value names for a list-type index field, keyed by the numeric ID that
    /// GetIndexFieldsForType stores in IndexField.List. IDs 25–36 and 53–54 are answered from
    /// custom attribute search. ID 7 lists document types, 5 and 6 list users, 8 lists document
    /// classes, and 9 lists subclasses. A non-numeric ID, any other number or no selected database
    /// gives an empty list.
    /// </summary>
    public override List<string> GetList(string id)
    {
      Logger.TraceVerbose($"WorkSite.Wrapper.GetList:: \"{id}\"");
      var _list = new List<string>();
      if (!Prepare()) return _list;

      // int.TryParse gates every branch. For example "30" parses to 30, lands in the custom
      // attribute range and is cast directly to imProfileAttributeID for the search.
      if (_myDatabase != null && int.TryParse(id, out var _objectTypeId))
      {
        if ((_objectTypeId >= 25 && _objectTypeId <= 36) || (_objectTypeId>=53 && _objectTypeId<=54))
        {
          // An empty search string is passed and only enabled entries are requested; only each
          // attribute's Name is kept.
          var _atts = _myDatabase.SearchCustomAttributes(
            "",
            (imProfileAttributeID)_objectTypeId,
            imSearchAttributeType.imSearchBoth,
            imSearchEnabledDisabled.imSearchEnabledOnly,
            true);
          foreach (IManCustomAttribute _att in _atts)
          {
            _list.Add(_att.Name);
          }
        }
        else if (_objectTypeId == 7)
        {
          var _dts = _myDatabase.SearchDocumentTypes(
            "",
            imSearchAttributeType.imSearchBoth,
            true);
          foreach (IManDocumentType _dt in _dts)
          {
            _list.Add(_dt.Name);
          }
        }
        else if (_objectTypeId == 5 || _objectTypeId == 6)
        {
          var _users = _myDatabase.SearchUsers(
            "",
            imSearchAttributeType.imSearchBoth,
            true);
          foreach (IManUser _u in _users)
          {
            _list.Add(_u.Name);
          }
        }
        else if (_objectTypeId == 8)
        {
          var _dcs = _myDatabase.SearchDocumentClasses(
            "",
            imSearchAttributeType.imSearchBoth,
            true);
          if (_dcs != null)
          {
            foreach (IManDocumentClass _dc in _dcs)
            {
              _list.Add(_dc.Name);
            }
          }
        }
        else if (_objectTypeId == 9)
        {
          var _dcs = _myDatabase.SearchDocumentClasses(
            "",
            imSearchAttributeType.imSearchBoth,
            true);
          if (_dcs != null)
          {
            foreach (IManDocumentClass _dc in _dcs)
            {
              // Only classes with SubClassRequired set contribute. Their subclasses are listed by
              // subclass name alone, so equal names under different classes appear more than once.
              if (_dc.SubClassRequired)
              {
                var _sdcs = _dc.GetSubClasses(
                  "",
                  imSearchAttributeType.imSearchBoth,
                  true);
                foreach (IManDocumentClass _sdc in _sdcs)
                {
                  _list.Add(_sdc.Name);
                }
              }
            }          
          }
        }
      }
      return _list;
    }

    /// <summary>
    /// Returns the children of a node. Outside search mode, an empty id yields the top-level
    /// categories: favorites, subscriptions and recent workspaces, plus the database workspaces and
    /// root folder when a database is selected. A folder id yields its visible subfolders, and a
    /// workspace collection id yields its visible workspaces. In search mode SearchNodes does the
    /// work, and every result is sorted by name before returning.
    /// </summary>
    public override List<Node> GetNodes(string id)
    {
      Logger.TraceVerbose($"Work.Wrapper.GetNodes:: \"{id}\"");
      var nodes = new List<Node>();
      if (!Prepare()) return nodes;
      
      if (!_search)
      {
        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.GetNodes:: search is not set");
        if (string.IsNullOrEmpty(id))
        {
          var _favoritesFolder = _myWorkArea.FavoritesFolder;
          var _subscriptionFolder = _myWorkArea.SubscriptionFolder;
          var _worspaces = _myWorkArea.RecentWorkspaces;
          var _worklist = _myWorkArea.Worklist;

          var prefferences = _myWorkArea.UserPreferences;
          // Category captions are read from the work area's user preferences rather than from
          // fixed strings; only the database workspaces entry uses a literal name.
          var favoriteTitle = prefferences.GetCaptionByID(imPreferenceType.imPreferenceFavorites);
          var subscriptionsTitle = prefferences.GetCaptionByID(imPreferenceType.imPreferenceSubscriptions);
          var recentTitle = prefferences.GetCaptionByID(imPreferenceType.imPreferenceRecentWorkspaces);
          var worklistTitle = prefferences.GetCaptionByID(imPreferenceType.imPreferenceWorklist);
          
          var item = new Node();
          item.Id = _favoritesFolder.ObjectID;
          item.Name = favoriteTitle;
          item.Type = "Category";
          item.Path = GetPath(_favoritesFolder.ObjectID);
          // Top-level categories are marked not selectable; entries returned when browsing below
          // them carry no Selectable setting here.
          item.Selectable = false;
          nodes.Add(item);

          item = new Node();
          item.Id = _subscriptionFolder.ObjectID;
          item.Name = subscriptionsTitle;
          item.Type = "Category";
          item.Path = GetPath(_subscriptionFolder.ObjectID);
          item.Selectable = false;
          nodes.Add(item);

          item = new Node();
          item.Id = _worspaces.ObjectID;
          item.Name = recentTitle;
          item.Type = "Category";
          item.Path = GetPath(_worspaces.ObjectID); ;
          item.Selectable = false;
          nodes.Add(item);

          if (_myDatabase != null)
          {
            var _dbWorkspaces = _myDatabase.Workspaces;
            item = new Node();
            item.Id = _dbWorkspaces.ObjectID;
            item.Name = "Workspaces";
            item.Type = "Category";
            item.Path = GetPath(_dbWorkspaces.ObjectID);
            item.Selectable = false;
            nodes.Add(item);

            var _dbFolder = _myDatabase.Root;
            item = new Node();
            item.Id = _dbFolder.ObjectID;
            // A null, empty or whitespace-only root folder name is shown as "Root folder";
            // otherwise the name is kept untrimmed.
            item.Name = string.IsNullOrEmpty(_dbFolder.Name?.Trim())?"Root folder":_dbFolder.Name;
            item.Type = "Folder";
            item.Path = GetPath(_dbFolder.ObjectID);
            item.Selectable = false;
            nodes.Add(item);
          }
        }
        else
        {
          // The object is tried first as a folder and then as a workspace collection. Any other
          // object kind produces no children.
          var _o = _myDms.GetObjectByID(id) as IManObject;
          var _subFolder = _o as IManFolder;
          if (_subFolder != null)
          {
            foreach (IManFolder _fi in _subFolder.SubFolders)
            {
              IManDocumentFolder _fi2 = null;
              IManWorkspace _ws2 = null;
              IManSubscriptionFolder _sf2 = null;
              var type = "Folder";
              // The subfolder's object type decides the Node type: tabs become "Tab", subscription
              // folders "Category", and everything else "Folder". Shortcuts are resolved to their
              // target, and shortcuts to workspaces and subscription folders change the type as
              // well.
              if (_fi.ObjectType.ObjectType == imObjectType.imTypeTab)
              {
                type = "Tab";
              }
              else if (_fi.ObjectType.ObjectType == imObjectType.imTypeSubscriptionFolder)
              {
                type = "Category";
              }
              else if (_fi.ObjectType.ObjectType == imObjectType.imTypeFolderShortcut)
              {
                var _fs = _fi as IManFolderShortcut;
                if (_fs != null && _fs.TargetType.ObjectType == imObjectType.imTypeDocumentFolder)
                {
                  _fi2 = _fs.Resolve() as IManDocumentFolder;
                }
                else if (_fs != null && _fs.TargetType.ObjectType == imObjectType.imTypeWorkspace)
                {
                  _ws2 = _fs.Resolve() as IManWorkspace;
                  type = "Workspace";
                }
                else if (_fs != null && _fs.TargetType.ObjectType == imObjectType.imTypeSubscriptionFolder)
                {
                  _sf2 = _fs.Resolve() as IManSubscriptionFolder;
                  type = "Category";
                }
              }
              // The Hidden check applies to the listed entry itself, the shortcut when there is
              // one, and runs after the shortcut was resolved.
              if (_fi.Hidden) continue;
              var _itemId = _fi.ObjectID;
              var _itemId2 = _fi.ObjectID;
              var _itemName = _fi.Name;
              // For resolved shortcuts, Id is the target's ObjectID and Path is the target's path
              // text, while subscription-folder targets keep the shortcut's own name. For ordinary
              // subfolders, Id and Path both hold the subfolder's ObjectID.
              if (_fi2 != null)
              {
                _itemId = GetPath(_fi2.ObjectID);
                _itemId2 = _fi2.ObjectID;
                _itemName = _fi2.Name;
              }
              else if (_ws2 != null)
              {
                _itemId = GetPath(_ws2.ObjectID);
                _itemId2 = _ws2.ObjectID;
                _itemName = _ws2.Name;
              }
              else if (_sf2 != null)
              {
                _itemId = GetPath(_sf2.ObjectID);
                _itemId2 = _sf2.ObjectID;
              }

              var item = new Node();
              item.Id = _itemId2;
              item.Name = _itemName;
              item.Type = type;
              item.Path = _itemId;
              nodes.Add(item);
            }
          }
          else
          {
            var _workSpaces = _o as IManWorkspaces;
            if (_workSpaces != null)
            {
              foreach (IManWorkspace _ws in _workSpaces)
              {
                if (_ws.Hidden) continue;

                var item = new Node();
                item.Id = _ws.ObjectID;
                item.Name = _ws.Name;
                item.Type = "Workspace";
                item.Path = GetPath(_ws.ObjectID);
                nodes.Add(item);
              }
            }
          }
        }
      }
      else
      {
        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.GetNodes:: search is set -> launch search");
        nodes = SearchNodes(id);
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.GetNodes:: search got {nodes.Count} results");
      }

      // NodeComparer with SortBy "name" reorders both browse and search results, so the
      // FolderSorter or DocumentSorter order from search is replaced by name order.
      var _comparer = new NodeComparer()
      {
        SortBy = "name"
      };
      nodes.Sort(_comparer);
      return nodes;
    }

    /// <summary>
    /// Describes one item by ID. The switch picks either a folder-like object or a workspace,
    /// resolving shortcuts to their targets. The Node then gets that item's ID, name, path and
    /// type. Databases, documents, hidden items and unlisted kinds yield a Node with null Id, Name
    /// and Path but a Type, "Folder" by default. An empty id or an unknown object returns a blank
    /// Node.
    /// </summary>
    public override Node GetNode(string id)
    {
      Logger.TraceVerbose($"WorkSite.Wrapper.GetNode:: \"{id}\"");
      var node = new Node();
      if (!Prepare()) return node;
      
      if (!string.IsNullOrEmpty(id))
      {
        var _o = _myDms.GetObjectByID(id) as IManObject;
        if (_o != null)
        {
          var type = "Folder";
          string path = null;
          string itemId = null;
          string itemName = null;
          IManFolder _fi2 = null;
          IManWorkspace _ws2 = null;
          switch (_o.ObjectType.ObjectType)
          {
            case imObjectType.imTypeDatabase:
              break;

            case imObjectType.imTypeDocument:
              break;

            case imObjectType.imTypeDocumentFolder:
              _fi2 = _o as IManFolder;
              break;

            case imObjectType.imTypeSubscriptionFolder:
              _fi2 = _o as IManFolder;
              type = "Category";
              break;

            case imObjectType.imTypeFolderShortcut:
              var _fs = _o as IManFolderShortcut;
              // A shortcut is followed only for document-folder, workspace and subscription-folder
              // targets. Other targets leave both references null, so only the default "Folder"
              // type is filled in.
              if (_fs != null && _fs.TargetType.ObjectType == imObjectType.imTypeDocumentFolder)
              {
                _fi2 = _fs.Resolve() as IManFolder;
              }
              else if (_fs != null && _fs.TargetType.ObjectType == imObjectType.imTypeWorkspace)
              {
                _ws2 = _fs.Resolve() as IManWorkspace;
                type = "Workspace";
              }
              else if (_fs != null && _fs.TargetType.ObjectType == imObjectType.imTypeSubscriptionFolder)
              {
                _fi2 = _fs.Resolve() as IManFolder;
                type = "Category";
              }
              break;

            case imObjectType.imTypeTab:
              _fi2 = _o as IManFolder;
              type = "Tab";
              break;

            case imObjectType.imTypeWorkspace:
              _ws2 = _o as IManWorkspace;
              type = "Workspace";
              break;

            default:
              break;
          }

          if (_fi2 != null && !_fi2.Hidden)
          {
            path = GetPath(_fi2.ObjectID);
            itemId = _fi2.ObjectID;
            itemName = _fi2.Name;
          }
          else if (_ws2 != null && !_ws2.Hidden)
          {
            path = GetPath(_ws2.ObjectID);
            itemId = _ws2.ObjectID;
            itemName = _ws2.Name;
          }

          node = new Node();
          node.Id = itemId;
          node.Name = itemName;
          node.Type = type;
          node.Path = path;
        }
      }
      return node;
    }

    /// <summary>
    /// The cached list is returned only while IsConnected() is true. A disconnected wrapper gets a
    /// new empty list instead of entries from an earlier session.
    /// </summary>
    public override List<Database> GetDatabases()
    {
      Logger.TraceVerbose("WorkSite.Wrapper.GetDatabases::");
      if (IsConnected())
        return _databases ?? new List<Database>();
      return new List<Database>();
    }

    /// <summary>
    /// Lists the object types that can be created or searched beneath a node. An empty id falls
    /// back to the configured Node, and if that is empty too the database level is assumed. The
    /// literal "search" is treated like a workspace, and an ID with no object returns an empty
    /// list.
    /// </summary>
    public override List<ObjectType> GetObjectTypes(string id)
    {
      Logger.TraceVerbose($"WorkSite.Wrapper.GetObjectTypes:: \"{id}\"");
      var list = new List<ObjectType>();
      if (!Prepare()) return list;

      if (string.IsNullOrEmpty(id)) id = Node;

      imObjectType objectType;
      if (string.IsNullOrEmpty(id)) objectType = imObjectType.imTypeDatabase;
      else if (id == "search") objectType = imObjectType.imTypeWorkspace;
      else
      {
        var item = _myDms.GetObjectByID(id) as IManObject;
        if (item != null) objectType = item.ObjectType.ObjectType;
        else
        {
          return list;
        }
      }

      // For example, a workspace outside search mode yields Folder and Tab, and search mode adds
      // Document as a third entry. Kinds missing from the switch, such as documents, produce an
      // empty list.
      switch (objectType)
      {
        case imObjectType.imTypeDocumentFolder:
        case imObjectType.imTypeFolder:
          AddObjectTypeToList(imObjectType.imTypeDocumentFolder, "Folder", ref list);
          AddObjectTypeToList(imObjectType.imTypeDocument, "Document", ref list);
          break;
        case imObjectType.imTypeTab:
          AddObjectTypeToList(imObjectType.imTypeDocumentFolder, "Folder", ref list);
          if (_search) AddObjectTypeToList(imObjectType.imTypeDocument, "Document", ref list);
          break;
        case imObjectType.imTypeWorkspace:
          AddObjectTypeToList(imObjectType.imTypeDocumentFolder, "Folder", ref list);
          AddObjectTypeToList(imObjectType.imTypeTab, "Tab", ref list);
          if (_search) AddObjectTypeToList(imObjectType.imTypeDocument, "Document", ref list);
          break;
        case imObjectType.imTypeWorkspaces:
          AddObjectTypeToList(imObjectType.imTypeWorkspace, "Workspace", ref list);
          break;
        case imObjectType.imTypeDatabase:
          AddObjectTypeToList(imObjectType.imTypeWorkspace, "Workspace", ref list);
          AddObjectTypeToList(imObjectType.imTypeTab, "Tab", ref list);
          AddObjectTypeToList(imObjectType.imTypeDocumentFolder, "Folder", ref list);
          AddObjectTypeToList(imObjectType.imTypeDocument, "Document", ref list);
          break;
      }

      return list;
    }

    /// <summary>
    /// The Id is the enum's numeric value as text, so callers store numbers, not the display names.
    /// Duplicates are skipped when List.Contains finds an equal entry.
    /// </summary>
    private void AddObjectTypeToList(imObjectType objectTypeId, string objectTypeName,
      ref List<ObjectType> list)
    {
      var _ot = new ObjectType {Id = ((int) objectTypeId).ToString(), Name = objectTypeName};
      if (!list.Contains(_ot))
        list.Add(_ot);
    }

    /// <summary>
    /// Only "Document" produces classes; other non-empty types return an empty list, and an empty
    /// id throws InvalidParameter. For each class, every subclass is added as "Class.Sub" with
    /// model "subClass", and the class itself only when a subclass is not required. A "_default"
    /// entry is appended whenever the class search returns a collection.
    /// </summary>
    public override List<ObjectClass> GetObjectClasses(string id)
    {
      Logger.TraceVerbose($"WorkSite.Wrapper.GetObjectClasses:: \"{id}\"");
      var list = new List<ObjectClass>();
      if (!Prepare()) return list;
      
      if (string.IsNullOrEmpty(id))
      {
        throw new ICException(ErrorCode.InvalidParameter, "Invalid parameter", "Object type expected");
      }
      if (id == "Document")
      {
        var dcs = _myDatabase?.SearchDocumentClasses(
          "",
          imSearchAttributeType.imSearchBoth,
          true);
        if (dcs != null)
        {
          foreach (IManDocumentClass _dc in dcs)
          {
            var sdcs = _dc.GetSubClasses(
              "",
              imSearchAttributeType.imSearchBoth,
              true);
            foreach (IManDocumentClass _sdc in sdcs)
            {
              list.Add(new ObjectClass() { Id = _sdc.ID, Name = $"{_dc.Name}.{_sdc.Name}", Model = "subClass" });
            }
            if(!_dc.SubClassRequired)
            {
              list.Add(new ObjectClass() { Id = _dc.ID, Name = _dc.Name, Model = "class" });
            }
          }
          list.Add(new ObjectClass() { Id = "_default", Name = "_default", Model = "_default" });
        }
        // Sorting is ordinal on name followed by ID, so uppercase comes before lowercase. For
        // example, "Zeta" with ID 1 sorts ahead of "alpha" with ID 1 because 'Z' is 90 and 'a' is
        // 97.
        list.Sort((x, y) => String.Compare($"{x.Name}{x.Id}", $"{y.Name}{y.Id}", StringComparison.Ordinal));
      }
      return list;
    }

    /// <summary>
    /// Builds the field list for the "_default" class from a folder's stored profile. Only document
    /// folders and plain folders that expose additional properties and carry "iMan___8" produce
    /// fields. That property's value names the class whose Document fields are loaded, and other
    /// properties then fill in the values. Every other object kind returns an empty list.
    /// </summary>
    private List<IndexField> GetNodeIndexFields(string id)
    {
      var list = new List<IndexField>();
      if (id != null)
      {
        var o = _myDms.GetObjectByID(id) as IManObject;
        if (o != null)
        {
          switch (o.ObjectType.ObjectType)
          {
            case imObjectType.imTypeDocumentFolder:
            case imObjectType.imTypeFolder:
              var df = o as IManDocumentFolder;
              if (df != null)
              {
                var aps = df.AdditionalProperties;
                if (aps.ContainsByName("iMan___8"))
                {
                  var ap = aps.ItemByName("iMan___8");
                  // For example, a property value "Contract" gives
                  // GetIndexFields("Document|Contract"), which returns the Document fields with
                  // Required taken from that class.
                  list = GetIndexFields($"Document|{ap.Value}");
                  foreach (IManAdditionalProperty property in aps)
                  {
                    // Substring(7) strips the seven-character "iMan___" prefix that CreateFolder
                    // writes, so "iMan___25" becomes "25" and is matched against field Ids. A
                    // property name shorter than seven characters makes Substring throw.
                    var field = list.Find(f => f.Id == property.Name.Substring(7));
                    if (field != null)
                    {
                      field.Value = property.Value;
                    }
                  }
                }
              }
              break;
            case imObjectType.imTypeTab:
              break;
            case imObjectType.imTypeWorkspace:
              break;
            case imObjectType.imTypeWorkspaces:
              break;
            case imObjectType.imTypeDatabase:
              break;
          }
        }
      }
      return list;
    }
    
    /// <summary>
    /// An empty id falls back to the configured ObjectType. "Document|_default" with a node set
    /// reads the defaults stored on that node's folder. Every other id goes to
    /// GetIndexFieldsForType with the shared _myDatabase passed by reference.
    /// </summary>
    public override List<IndexField> GetIndexFields(string id)
    {
      Logger.TraceVerbose($"WorkSite.Wrapper.GetIndexFields:: \"{id}\"");
      var list = new List<IndexField>();
      if (!Prepare()) return list;
      
      if (string.IsNullOrEmpty(id)) id = ObjectType;
      if (id == "Document|_default" && Node != null)
        list = GetNodeIndexFields(Node);
      else 
        list = GetIndexFieldsForType(ref _myDatabase, id);
      return list;
    }
    
    /// <summary>
    /// Parses ids of the form "Type|Class.SubClass". "Document|Contract.Draft" gives type
    /// "Document", class "Contract" and subclass "Draft", while "Folder" has neither. It then walks
    /// the database's attribute definitions, keeps those IndexFieldAvailableForType allows for the
    /// type, and maps each to an IndexField.
    /// </summary>
    private List<IndexField> GetIndexFieldsForType(ref IManDatabase database, string id)
    {
      var list = new List<IndexField>();
      string documentClassName = null;
      string documentSubClassName = null;
      var pos = id.IndexOf("|", StringComparison.Ordinal);
      if(pos > -1)
      {
        documentClassName=id.Substring(pos + 1);
        id = id.Substring(0, pos);
        pos = documentClassName.IndexOf(".", StringComparison.Ordinal);
        if (pos > -1)
        {
          documentSubClassName = documentClassName.Substring(pos + 1);
          documentClassName = documentClassName.Substring(0, pos);
        }
      }

      if (IsConnected())
      {
        // A null database argument is replaced with _myDatabase, and because the parameter is by
        // ref the caller's variable changes too. Without a connection or a database the list stays
        // empty.
        if(database == null)
        {
          if (_myDatabase != null) database = _myDatabase;
        }
        if (database != null)
        {
          foreach (IManAttributeDefinition _attDef in database.AttributeDefinitions)
          {
            if (!IndexFieldAvailableForType(_attDef, id)) continue;
            var indexField = new IndexField
            {
              Id = ((int) _attDef.AttrID).ToString(),
              Name = _attDef.Caption
            };

            // List-valued fields store their numeric attribute ID in List, the key GetList expects
            // later. IDs 25–36 and 53–54 take this path, and so do profile type, author, operator,
            // class and subclass.
            if ((int) _attDef.AttrID >= 25 && (int) _attDef.AttrID <= 36)
            {
              indexField.Type = "List";
              indexField.List = ((int) _attDef.AttrID).ToString();
            }
            else if ((int)_attDef.AttrID >= 53 && (int) _attDef.AttrID <= 54)
            {
              indexField.Type = "List";
              indexField.List = ((int)_attDef.AttrID).ToString();
            }
            else if (_attDef.AttrID == imProfileAttributeID.imProfileType)
            {
              indexField.Type = "List";
              indexField.List = ((int)_attDef.AttrID).ToString();
            }
            else if (_attDef.AttrID == imProfileAttributeID.imProfileAuthor)
            {
              indexField.Type = "List";
              indexField.List = ((int)_attDef.AttrID).ToString();
            }
            else if (_attDef.AttrID == imProfileAttributeID.imProfileOperator)
            {
              indexField.Type = "List";
              indexField.List = ((int)_attDef.AttrID).ToString();
            }
            else if (_attDef.AttrID == imProfileAttributeID.imProfileClass)
            {
              indexField.Type = "List";
              indexField.List = ((int)_attDef.AttrID).ToString();
            }
            else if (_attDef.AttrID == imProfileAttributeID.imProfileSubClass)
            {
              indexField.Type = "List";
              indexField.List = ((int)_attDef.AttrID).ToString();
            }
            else
            {
              // Other fields are typed from the enum name of their attribute type, and
              // unrecognized types are treated as String.
              switch (_attDef.Type.ToString())
              {
                case "imString":
                  indexField.Type = "String";
                  break;
                case "imLong":
                  indexField.Type = "Integer";
                  break;
                case "imDate":
                  indexField.Type = "Date";
                  break;
                case "imBoolean":
                  indexField.Type = "Boolean";
                  break;
                default:
                  indexField.Type = "String";
                  break;
              }
            }
            indexField.Required = false;
            // Required is set only when a class was named. The attributes in the matching class's
            // RequiredFields are compared as text with the field ID, or the subclass's when one
            // was named. Class and subclass names match case-sensitively, and the class search is
            // repeated for every attribute definition.
            if (documentClassName != null)
            {
              var dcs = database.SearchDocumentClasses(
                "",
                imSearchAttributeType.imSearchBoth,
                true);
              foreach (IManDocumentClass _dc in dcs)
              {
                if (_dc.Name == documentClassName)
                {
                  if (documentSubClassName != null)
                  {
                    var subDcs = _dc.GetSubClasses(
                      "",
                      imSearchAttributeType.imSearchBoth,
                      true);
                    foreach (IManDocumentClass _sdc in subDcs)
                    {
                      if (_sdc.Name == documentSubClassName)
                      {
                        var requiredAttributeIds = _sdc.RequiredFields;
                        foreach (var attributeId in requiredAttributeIds)
                        {
                          if (attributeId.ToString() == indexField.Id)
                            indexField.Required = true;
                        }
                      }
                    }
                  }
                  else
                  {
                    var requiredAttributeIds = _dc.RequiredFields;
                    foreach (var attributeId in requiredAttributeIds)
                    {
                      if (attributeId.ToString() == indexField.Id)
                        indexField.Required = true;
                    }
                  }
                }
              }
            }
            // Every field produced here is single-valued.
            indexField.Multiple = false;
            list.Add(indexField);
          }
        }
      }
      return list;
    }

    /// <summary>
    /// Decides which attributes are offered as index fields for an object type, with one table for
    /// search mode and another for creation. The type may be a display name such as "Workspace" or
    /// the enum name that interpolation yields, such as "imTypeWorkspace". Any other text returns
    /// false.
    /// </summary>
    private bool IndexFieldAvailableForType(IManAttributeDefinition attrdef, string id)
    {
      if (_search)
      {
        // In search mode, workspaces accept name, description and IDs 25–54, and tabs and folders
        // accept name and description only. Documents accept name, description, IDs 5–9 and 25–54.
        if (id=="Workspace" || id == $"{imObjectType.imTypeWorkspace}")
        {
          if (attrdef.AttrID == imProfileAttributeID.imProfileDescription) return true;
          if (attrdef.AttrID == imProfileAttributeID.imProfileName) return true;
          if ((int)attrdef.AttrID >= 25 && (int)attrdef.AttrID <= 54) return true;
        }
        if (id == "Tab" || id == $"{imObjectType.imTypeTab}")
        {
          if (attrdef.AttrID == imProfileAttributeID.imProfileName) return true;
          if (attrdef.AttrID == imProfileAttributeID.imProfileDescription) return true;
        }
        if (id == "Folder" || id == $"{imObjectType.imTypeFolder}")
        {
          if (attrdef.AttrID == imProfileAttributeID.imProfileName) return true;
          if (attrdef.AttrID == imProfileAttributeID.imProfileDescription) return true;
        }
        if (id == "Document" || id == $"{imObjectType.imTypeDocument}")
        {
          if (attrdef.AttrID == imProfileAttributeID.imProfileName) return true;
          if (attrdef.AttrID == imProfileAttributeID.imProfileDescription) return true;
          if ((int)attrdef.AttrID >= 5 && (int)attrdef.AttrID <= 9) return true;
          if ((int)attrdef.AttrID >= 25 && (int)attrdef.AttrID <= 54) return true;
        }
      }
      else
      {
        // In creation mode, workspaces also accept author, operator, class and subclass, and
        // folders author, operator and IDs 25–54. Documents accept IDs 5–7 instead of 5–9.
        if (id == "Workspace" || id == $"{imObjectType.imTypeWorkspace}")
        {
          if (attrdef.AttrID == imProfileAttributeID.imProfileDescription) return true;
          if (attrdef.AttrID == imProfileAttributeID.imProfileName) return true;
          if (attrdef.AttrID == imProfileAttributeID.imProfileAuthor || attrdef.AttrID == imProfileAttributeID.imProfileOperator) return true;
          if (attrdef.AttrID == imProfileAttributeID.imProfileClass || attrdef.AttrID == imProfileAttributeID.imProfileSubClass) return true;
          if ((int)attrdef.AttrID >= 25 && (int)attrdef.AttrID <= 54) return true;
        }
        if (id == "Tab" || id == $"{imObjectType.imTypeTab}")
        {
          if (attrdef.AttrID == imProfileAttributeID.imProfileName) return true;
          if (attrdef.AttrID == imProfileAttributeID.imProfileDescription) return true;
        }
        if (id == "Folder" || id == $"{imObjectType.imTypeFolder}")
        {
          if (attrdef.AttrID == imProfileAttributeID.imProfileName) return true;
          if (attrdef.AttrID == imProfileAttributeID.imProfileDescription) return true;
          if (attrdef.AttrID == imProfileAttributeID.imProfileAuthor || attrdef.AttrID == imProfileAttributeID.imProfileOperator) return true;
          if ((int)attrdef.AttrID >= 25 && (int)attrdef.AttrID <= 54) return true;
        }
        if (id == "Document" || id == $"{imObjectType.imTypeDocument}")
        {
          if (attrdef.AttrID == imProfileAttributeID.imProfileName) return true;
          if (attrdef.AttrID == imProfileAttributeID.imProfileDescription) return true;
          if ((int)attrdef.AttrID >= 5 && (int)attrdef.AttrID <= 7) return true;
          if ((int)attrdef.AttrID >= 25 && (int)attrdef.AttrID <= 54) return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Entry point for filing. The rule set must be a Config.RuleSet, otherwise InternalError is
    /// thrown. Rules run in their listed order, "Tab" and "Folder" create containers, and every
    /// other object type is filed as a document with all files. An exception from any rule
    /// propagates and stops the remaining rules.
    /// </summary>
    public override bool AddObject<T>(T ruleSetBase, Base.Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
    {
      Logger.TraceVerbose("WorkSite.Wrapper.AddObject::");
      // The enumeration is materialized at most once, so each document rule can iterate the same
      // files again.
      var filelist = files as IList<string> ?? files.ToList();
      if (!(ruleSetBase is Config.RuleSet ruleSet))
        throw new ICException(ErrorCode.InternalError, "Internal error", "Provided ruleset is incompatible");
      foreach (var rule in ruleSet.Rules)
      {
        var _rule = (Config.Rule)rule;
        switch (_rule.ObjectType)
        {
          case "Tab":
            CreateTab(ruleSet,_rule,evaluator,fields);
            break;
          case "Folder":
            CreateFolder(ruleSet,_rule,evaluator,fields);
            break;
          default:
            CreateDocument(ruleSet,_rule, evaluator, fields, filelist);
            break;
        }
      }

      return true;
    }

    /// <summary>
    /// Sets the parent and merges the parent folder's stored profile into the rule's fields. Then,
    /// per file, it evaluates name and description and looks for an item of that name under the
    /// parent. With no match, or with Rename, it creates and checks in a new document. Otherwise
    /// the existing document is checked out and checked in again, as a new version for Version and
    /// Sync or as a replacement for Replace.
    /// </summary>
    private void CreateDocument(Config.RuleSet ruleSet,Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields, IEnumerable<string> files)
    {
      IManDocument _document = null;
      try
      {
        // Default name expression, used only when the rule has no name of its own.
        var name = "filename";
        var description = "";

        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: setting context node");
        // A null Location is handled like "path"; any other value except "search" leaves
        // CurrentNode as an earlier rule set it.
        if (rule.Location == null || rule.Location == "path")
        {
          IManObject _o = (IManObject)_myDms.GetObjectByID(rule.Path);
          ruleSet.Context.CurrentNode = new WorkSiteItem(_o);
          Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.CreateDocument:: context node set (from path) to {ruleSet.Context.CurrentNode}");
        }
        else if (rule.Location == "search")
        {
          ruleSet.Context.CurrentNode = SearchForWorkspace(rule,evaluator,fields);
          Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.CreateDocument:: context node set (from search) to {ruleSet.Context.CurrentNode}");
        }
        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: applying default profile");
        // Runs once per rule before the file loop. Parent values are added only for labels the
        // rule does not set, and because they are added to rule.Fields itself they stay on the
        // rule afterwards.
        ApplyDefaultProfile(ruleSet,rule);
        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: default profile applied");

        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: parsing input files");
        foreach (string fileName in files)
        {
          Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: evaluating fields for file {file}");
          EvaluateFields(rule, evaluator, fields, fileName, ref name, ref description);
          Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: fields for file {file} evaluated");

          Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: get referenced item");
          // The existing item is searched among the direct sub-items of CurrentNode, ignoring
          // case.
          var reference = GetReferenceItem(ruleSet,name);
          IManCheckinResult _result;
          // With Rename a new document is created even when an item of the same name already
          // exists.
          if (reference == null || rule.Overwrite == ICBase.OverWrite.Rename)
          {
            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: creating document with metadata");
            if (string.IsNullOrEmpty(name)) throw new Exception("Name for the new document is not defined.");
           
            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: get parent folder");
            // The parent is fetched again by ID and cast to IManFolder. A parent object that is
            // not a folder makes the cast throw, and a missing one gives the explicit exception
            // below.
            IManFolder _in = (IManFolder)_myDms.GetObjectByID(ruleSet.Context.CurrentNode.ObjectId);
            if (_in == null) throw new Exception($"Parent item not found for document: {name}");
            Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.CreateDocument:: got parent folder {_in}");

            if (_myDatabase == null) throw new Exception("Document creation failed - No database");
            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: creating document");
            _document = _myDatabase.CreateDocument();
            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: document created");

            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: checking required fields");
            // Required class fields are checked before any profile value is written, so a missing
            // field stops the file before the database sees a check-in.
            CheckRequiredFields(_document, rule);
            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: required fields checked");

            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: creating metadata");
            CreateIndexCard(ref _document, rule,evaluator,fields,name, description);
            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: metadata created");

            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: checking document in");
            // Check-in into a folder uses the IManDocument4 interface. A document without it fails
            // with "Document checkin failed".
            var _document4 = _document as IManDocument4;
            if (_document4 != null)
            {
              Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: checking document in");
              _result = _document4.CheckInToFolderAsNewDocumentWithResults(fileName, imCheckinOptions.imDontKeepCheckedOut, _in);
              if(_result == null) throw new Exception("Document checkin failed");
              if (!_result.Succeeded) throw new Exception(_result.ErrorMessage);
              Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument()::document checked in");
              // The counter rises after each successful new check-in. Because EvaluateFields
              // copies it into the "counter" variable before each file, three new files starting
              // at counter n see n, n+1 and n+2.
              rule.Counter++;
            }
            else throw new Exception("Document checkin failed");
          }
          else
          {
            if (rule.Overwrite == ICBase.OverWrite.Version)
            {
              Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: adding version to existing document");
              _document = reference.IManDocument;
              CheckRequiredFields(_document, rule);
              
              // The existing document is first checked out to a fixed file in the temp folder,
              // replacing any earlier copy. CreateIndexCard then runs in update mode, so only
              // name, description and rule fields change. Author, operator, class, subclass and
              // type stay as they were.
              _document.CheckOut($"{Path.GetTempPath()}\\drareno.worksite.tmp", imCheckOutOptions.imReplaceExistingFile, DateTime.Now, "");  
              CreateIndexCard(ref _document, rule, evaluator, fields, name, description, true);

              _result = _document.CheckInWithResults(fileName, imCheckinDisposition.imCheckinNewVersion, imCheckinOptions.imDontKeepCheckedOut);
            }
            else if (rule.Overwrite == ICBase.OverWrite.Sync)
            {
              Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: synchronizing document as new version");
              _document = reference.IManDocument;
              CheckRequiredFields(_document, rule);

              _document.CheckOut($"{Path.GetTempPath()}\\drareno.worksite.tmp", imCheckOutOptions.imReplaceExistingFile, DateTime.Now, "");
              CreateIndexCard(ref _document, rule, evaluator, fields, name, description, true);

              // After the profile update, Sync reads the file create and modify dates from the
              // document and sets the same values again before checking in the new version.
              var createdAt = _document.GetAttributeByID(imProfileAttributeID.imProfileFileCreateDate);
              var updatedAt = _document.GetAttributeByID(imProfileAttributeID.imProfileFileModifyDate);
              if (createdAt != null)
              {
                _document.SetAttributeByID(imProfileAttributeID.imProfileFileCreateDate, createdAt);
              }
              if (updatedAt != null)
              {
                _document.SetAttributeByID(imProfileAttributeID.imProfileFileModifyDate, updatedAt);
              }

              _result = _document.CheckInWithResults(fileName, imCheckinDisposition.imCheckinNewVersion, imCheckinOptions.imDontKeepCheckedOut);
            }
            else if (rule.Overwrite == ICBase.OverWrite.Replace)
            {
              Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.CreateDocument:: replacing document");
              _document = reference.IManDocument;
              CheckRequiredFields(_document, rule);
              _document.CheckOut($"{Path.GetTempPath()}\\drareno.worksite.tmp", imCheckOutOptions.imReplaceExistingFile, DateTime.Now, "");
              CreateIndexCard(ref _document, rule, evaluator, fields, name, description, true);

              // Replace checks the file in over the current version instead of adding a new one.
              _result = _document.CheckInWithResults(fileName, imCheckinDisposition.imCheckinReplaceOriginal, imCheckinOptions.imDontKeepCheckedOut);
            }
            else
            {
              // Any other overwrite mode for an existing name throws, which stops the loop at that
              // file.
              throw new Exception("Invalid document overwrite type in rule.");
            }
            // Version, Sync and Replace share this result check: a missing result or an
            // unsuccessful one throws with the server's error message.
            if (_result == null) throw new Exception("Document checkin failed");
            if (!_result.Succeeded) throw new Exception(_result.ErrorMessage);
          }
        }
      }
      catch
      {
        // On failure, the only cleanup is unlocking a document still locked. Documents checked in
        // by earlier files of the loop stay in place, and the exception is rethrown unchanged.
        if (_document != null && _document.Locked) _document.UnlockContent();
        throw;
      }
    }

    /// <summary>
    /// Throws when the rule has no field for an attribute that the rule's document class requires.
    /// The class is found by comparing the whole ObjectClass with class names, so "Class.Sub"
    /// matches only a class literally named that. Field labels are compared with each required
    /// attribute's ToString() text.
    /// </summary>
    private void CheckRequiredFields(IManDocument document, Config.Rule rule)
    {
      if (document != null && rule != null)
      {
        var objectClass = rule.ObjectClass;
        var database = document.Database;
        if (database != null && objectClass != null)
        {
          var dcs = database.SearchDocumentClasses(
            "",
            imSearchAttributeType.imSearchBoth,
            true);
          if (dcs != null)
          {
            foreach (IManDocumentClass dc in dcs)
            {
              if (dc.Name == objectClass)
              {
                var requiredFields = dc.RequiredFields;
                foreach (var attribute in requiredFields)
                {
                  var present = rule.Fields.Any(field => field.Label == attribute.ToString());
                  if (!present) throw new Exception("Required field is missing.");
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Copies the parent's stored additional properties into rule.Fields as quoted literal
    /// expressions, so a property "iMan___25" with value ABC becomes a field labelled "25" with
    /// value "\"ABC\"". Fields the rule already defines take precedence. A parent ID that returns
    /// no object adds nothing.
    /// </summary>
    private void ApplyDefaultProfile(Config.RuleSet ruleSet, Config.Rule rule)
    {
      Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.ApplyDefaultProfile:: get parent folder");
      IManFolder _in = (IManFolder)_myDms.GetObjectByID(ruleSet.Context.CurrentNode.ObjectId);
      if (_in != null)
      {
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.ApplyDefaultProfile:: got parent folder {_in.Name}");
        var aps = _in.AdditionalProperties;
        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.ApplyDefaultProfile:: parsing parent folder additional properties");
        foreach (IManAdditionalProperty _additionalProperty in aps)
        {
          var fieldId = _additionalProperty.Name.Substring(7);
          var present = rule.Fields.Any(field => field.Label == fieldId);
          if (!present)
            rule.Fields.Add(new Field(fieldId, $"\"{_additionalProperty.Value}\""));
        }
        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.ApplyDefaultProfile:: parent folder additional properties parsed");
      }
    }

    /// <summary>
    /// Writes a document's profile from the rule. Preconditions: the "extension" variable must map
    /// to a document type, the rule must name a class, and the name must be at most 32 characters.
    /// A new document also gets author and operator set to the login user, class, optional subclass
    /// and type. An update writes only description, name and rule fields.
    /// </summary>
    private void CreateIndexCard(ref IManDocument document, Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields, 
      string name, string description, bool update = false)
    {
      var extension = $"{evaluator.Variables["extension"]}";
      var _docType = GetDocumentTypeFromExtension(extension);
      if (_docType == null) throw new Exception($"Document type not found for new document with extension: {extension}");
      if (rule.ObjectClass == null) throw new Exception("Document class for the new document is not defined.");

      // Name length is checked on the evaluated name. A 33-character name throws FileNameTooLong,
      // while exactly 32 passes.
      if (name.Length > 32) throw new ICException(ErrorLevel.Error, ErrorCode.FileNameTooLong,"Name too long (> 32 chars).");

      var author = _username;
      var oper = _username;
      var _dc = rule.ObjectClass;
      string _sdc = null;
      // "Contract.Draft" splits at the first dot into class "Contract" and subclass "Draft".
      // Without a dot no subclass attribute is written.
      var pos = _dc.IndexOf(".", StringComparison.Ordinal);
      if(pos > -1)
      {
        _sdc = _dc.Substring(pos + 1);
        _dc = _dc.Substring(0, pos);
      }

      if (document != null)
      {
        var database = document.Database;
        if (!update)
        {
          document.SetAttributeByID(imProfileAttributeID.imProfileAuthor, author);
          document.SetAttributeByID(imProfileAttributeID.imProfileOperator, oper);
          document.SetAttributeByID(imProfileAttributeID.imProfileClass, _dc);
          if (!string.IsNullOrEmpty(_sdc))
          {
            document.SetAttributeByID(imProfileAttributeID.imProfileSubClass, _sdc);
          }

          document.SetAttributeByID(imProfileAttributeID.imProfileType, _docType.Name );
        }

        document.SetAttributeByID(imProfileAttributeID.imProfileDescription, description);
        document.SetAttributeByID(imProfileAttributeID.imProfileName, name);

        // Each rule field is evaluated once and then matched to an attribute definition by numeric
        // ID text. A label with no matching definition is evaluated but not written.
        foreach (var _f in rule.Fields)
        {
          var fieldValue = EvaluateField(_f.Value, rule, evaluator, fields);
          if (database != null)
          {
            foreach (IManAttributeDefinition _attributeDefinition in document.Database.AttributeDefinitions)
            {
              if (((int) _attributeDefinition.AttrID).ToString() != _f.Label) continue;

              switch (_attributeDefinition.Type.ToString())
              {
                case "imString":
                  document.SetAttributeByID(_attributeDefinition.AttrID, fieldValue);
                  break;
                case "imLong":
                  // The TryParse results are not checked, so text that does not parse is written
                  // as 0 for longs and false for booleans.
                  Int32.TryParse(fieldValue, out var int32Value);
                  document.SetAttributeByID(_attributeDefinition.AttrID, int32Value);
                  break;
                case "imDate":
                  // The date is parsed by Tools.CreateDateTime and routed through a DMS date
                  // range's AbsoluteStartDate to obtain the value handed to the profile.
                  var dt = Tools.CreateDateTime(fieldValue);
                  var dr = _myDms.CreateDateRange();
                  dr.AbsoluteStartDate.Value = dt;
                  document.SetAttributeByID(_attributeDefinition.AttrID, dr.AbsoluteStartDate.Value);
                  break;
                case "imBoolean":
                  bool.TryParse(fieldValue, out var boolValue);
                  document.SetAttributeByID(_attributeDefinition.AttrID, boolValue);
                  break;
              }
            }
          }            
        }
      }
    }

    /// <summary>
    /// Returns the first document type whose application extension equals the given extension,
    /// ignoring case. Only the text after the last dot counts, so "report.final.docx" and ".docx"
    /// both become "docx". Null or empty input returns null, which CreateIndexCard turns into an
    /// exception. _myDatabase must be set.
    /// </summary>
    private IManDocumentType GetDocumentTypeFromExtension(string extension)
    {
      if (extension == null | extension == "") return null;

      if (extension.Contains("."))
      {
        var _i = extension.LastIndexOf(".", StringComparison.Ordinal)+1;
        extension = extension.Substring(_i);
      }

      var dts = _myDatabase.SearchDocumentTypes(
        "",
        imSearchAttributeType.imSearchBoth,
        true);
      foreach (IManDocumentType dt in dts)
      {
        if (dt.ApplicationExtension.Equals(extension, StringComparison.InvariantCultureIgnoreCase))
          return dt;
      }
      return null;
    }

    /// <summary>
    /// Creates a document folder under CurrentNode. When one of the same name exists, Version
    /// updates it, and any other mode reuses it unchanged. Either way the folder found or made
    /// becomes CurrentNode for following rules.
    /// </summary>
    private void CreateFolder(Config.RuleSet ruleSet, Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields)
    {
      var name = "name";
      var description = "";
      if (rule.Location == "path")
      {
        IManObject _o = (IManObject)_myDms.GetObjectByID(rule.Path);
        ruleSet.Context.CurrentNode = new WorkSiteItem(_o);
      }
      else if (rule.Location == "search")
      {
        ruleSet.Context.CurrentNode = SearchForWorkspace(rule, evaluator, fields);
      }

      // No file is passed, so filename, filepath and extension are empty strings while name and
      // description are evaluated.
      EvaluateFields(rule, evaluator, fields, null, ref name, ref description);

      var reference = GetReferenceItem(ruleSet, name);
      if (reference == null)
      {
        if (string.IsNullOrEmpty(name)) throw new Exception("Name for the new document folder is not defined.");

        var _o = (IManObject)_myDms.GetObjectByID(ruleSet.Context.CurrentNode.ObjectId);
        IManDocumentFolders _dfs = null;
        var isRoot = false;
        // The parent may be a workspace, a tab or a document folder. For any other kind _dfs stays
        // null and the method throws, and a parent ID with no object fails on the switch itself.
        switch (_o.ObjectType.ObjectType)
        {
          case imObjectType.imTypeWorkspace:
            var _ws = _o as IManWorkspace;
            if(_ws != null) _dfs = _ws.DocumentFolders;
            break;
          case imObjectType.imTypeTab:
            var _t = _o as IManTab;
            if (_t != null) _dfs = _t.DocumentFolders;
            break;
          case imObjectType.imTypeDocumentFolder:
            var _df = _o as IManDocumentFolder;
            if (_df != null)
            {
              _dfs = _df.SubFolders as IManDocumentFolders;
              isRoot = _df.IsRoot;
            }
            break;
        }

        if (_dfs == null) throw new Exception($"Parent item not found for document folder: {name}");

        // Only a parent document folder with IsRoot set gets a plain AddNewDocumentFolder.
        // Workspace, tab and all other folder parents use the inheriting variant.
        var _reference = isRoot?_dfs.AddNewDocumentFolder(name, description): _dfs.AddNewDocumentFolderInheriting(name, description);

        if (_reference == null) throw new Exception($"Error creating new document folder: {name}");

        // Rule fields are stored as additional properties named "iMan___" plus the field ID, with
        // text values; dates use the invariant culture. These are the properties
        // ApplyDefaultProfile and GetNodeIndexFields read back.
        foreach(var _f in rule.Fields)
        {
          var fieldValue = EvaluateField(_f.Value, rule, evaluator, fields);
          if(_reference.Database != null)
          {
            foreach(IManAttributeDefinition _attributeDefinition in _reference.Database.AttributeDefinitions)
            {
              if(((int) _attributeDefinition.AttrID).ToString() != _f.Label) continue;

              switch (_attributeDefinition.Type.ToString())
              {
                  case "imString":
                    _reference.AdditionalProperties.Add($"iMan___{_f.Label}", fieldValue);
                    break;
                  case "imLong":
                    Int32.TryParse(fieldValue, out var int32Value);
                    _reference.AdditionalProperties.Add($"iMan___{_f.Label}", int32Value.ToString());
                    break;
                  case "imDate":
                    var dt = Tools.CreateDateTime(fieldValue);
                    _reference.AdditionalProperties.Add($"iMan___{_f.Label}", dt.ToString(CultureInfo.InvariantCulture));
                    break;
                  case "imBoolean":
                    bool.TryParse(fieldValue, out var boolValue);
                    _reference.AdditionalProperties.Add($"iMan___{_f.Label}", boolValue.ToString());
                    break;
              }
            }
          }
        }
        // A single Update call commits the new folder's properties; the WorkSiteItem wrapping it
        // then becomes the reference.
        _reference.Update();
        
        reference = new WorkSiteItem(_reference);
      }
      else
      {
        if (rule.Overwrite == ICBase.OverWrite.Version)
        {
          var _folder = (IManDocumentFolder)_myDms.GetObjectByID(reference.ObjectId);
          if (_folder != null)
          {
            // Version renames the folder and rewrites its description and properties. The
            // WorkSiteItem is changed as well, so CurrentNode carries the new name and description
            // without refetching.
            reference.Name = name;
            reference.Description = description;

            _folder.Name = name;
            _folder.Description = description;
            foreach (var _f in rule.Fields)
            {
              var fieldValue = EvaluateField(_f.Value, rule, evaluator, fields);
              if (_folder.Database != null)
              {
                foreach (IManAttributeDefinition _attributeDefinition in _folder.Database.AttributeDefinitions)
                {
                  if (((int)_attributeDefinition.AttrID).ToString() != _f.Label) continue;

                  switch (_attributeDefinition.Type.ToString())
                  {
                    case "imString":
                      _folder.AdditionalProperties.Add($"iMan___{_f.Label}", fieldValue);
                      break;
                    case "imLong":
                      int.TryParse(fieldValue, out var int32Value);
                      _folder.AdditionalProperties.Add($"iMan___{_f.Label}", int32Value.ToString());
                      break;
                    case "imDate":
                      var dt = Tools.CreateDateTime(fieldValue);
                      _folder.AdditionalProperties.Add($"iMan___{_f.Label}",
                        dt.ToString(CultureInfo.InvariantCulture));
                      break;
                    case "imBoolean":
                      bool.TryParse(fieldValue, out var boolValue);
                      _folder.AdditionalProperties.Add($"iMan___{_f.Label}", boolValue.ToString());
                      break;
                  }
                }
              }
            }

            _folder.Update();
          }
          else
          {
            throw new ICException(ErrorCode.InternalError, "Internal error", "Folder update failed");
          }
        }
      }
      // CurrentNode is set here whether the folder was created, updated or only found.
      ruleSet.Context.CurrentNode = reference;
    }

    /// <summary>
    /// Follows the same flow as CreateFolder for tabs. The parent must be a workspace, new tabs use
    /// AddNewTabInheriting, and Version renames an existing same-named tab and updates its
    /// description. Rule fields are not written to tabs.
    /// </summary>
    private void CreateTab(Config.RuleSet ruleSet, Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields)
    {
      var name = "name";
      var description = "";
      if (rule.Location == "path")
      {
        IManObject _o = (IManObject)_myDms.GetObjectByID(rule.Path);
        ruleSet.Context.CurrentNode = new WorkSiteItem(_o);
      }
      else if (rule.Location == "search")
      {
        ruleSet.Context.CurrentNode = SearchForWorkspace(rule, evaluator, fields);
      }
      EvaluateFields(rule,evaluator,fields,null, ref name, ref description);
      
      var reference = GetReferenceItem(ruleSet, name);
      if (reference == null)
      {
        if (string.IsNullOrEmpty(name)) throw new Exception("Name for the new tab is not defined.");

        // The explicit cast throws when the parent is not a workspace; the null check covers an ID
        // that returns no object.
        var _workspace = (IManWorkspace)_myDms.GetObjectByID(ruleSet.Context.CurrentNode.ObjectId);
        if (_workspace == null) throw new Exception($"Parent item not found for tab: {name}");

        var _tab = _workspace.Tabs.AddNewTabInheriting(name, description);
        if (_tab != null) reference = new WorkSiteItem(_tab);
        else throw new Exception("Error while creating new tab.");
      }
      else
      {
        if (rule.Overwrite == ICBase.OverWrite.Version)
        {
          var _tab = (IManTab)_myDms.GetObjectByID(reference.ObjectId);
          if (_tab != null)
          {
            reference.Name = name;
            reference.Description = description;
            
            _tab.Name = name;
            _tab.Description = description;
            _tab.Update();
          }
          else
          {
            throw new ICException(ErrorCode.InternalError, "Internal error", "Tab update failed");
          }
        }
      }
      ruleSet.Context.CurrentNode = reference;
    }

    /// <summary>
    /// The rule's name and description expressions replace the defaults passed in. The counter,
    /// filename, filepath and extension variables are set first so the expressions can use them.
    /// The name is evaluated on every call, the description only when non-empty. Evaluator errors
    /// are logged and rethrown as generic messages naming the field.
    /// </summary>
    private void EvaluateFields(Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields, string file,
      ref string name, ref string description)
    {
      name = !string.IsNullOrEmpty(rule.Name) ? rule.Name : name;
      Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.EvaluateFields:: name expression from rule is {name}");
      description = !string.IsNullOrEmpty(rule.Description) ? rule.Description : description;
      Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.EvaluateFields:: description expression from rule is {description}");

      evaluator.Variables["counter"] = rule.Counter.ToString();
      evaluator.Variables["filename"] = string.IsNullOrEmpty(file) ? "" : Path.GetFileName(file);
      evaluator.Variables["filepath"] = string.IsNullOrEmpty(file) ? "" : Path.GetFullPath(file);
      evaluator.Variables["extension"] = string.IsNullOrEmpty(file)?"":GetFileExtension(file);

      try
      {
        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.EvaluateFields:: evaluating name");
        name = evaluator.Evaluate(name, fields);
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.EvaluateFields:: name evaluated to {name}");
      }
      catch(Exception e)
      {
        Logger.TraceException(e);
        throw new Exception("Evaluation of name field failed.");
      }
      try
      {
        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.EvaluateFields:: evaluating description");
        if(description.Length>0)
          description = evaluator.Evaluate(description, fields);
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.EvaluateFields:: description evaluated to {description}");
      }
      catch (Exception e)
      {
        Logger.TraceException(e);
        throw new Exception("Evaluation of description field failed.");
      }
    }

    /// <summary>
    /// Refreshes only "counter" before evaluating. The file variables keep whatever the last
    /// EvaluateFields call set, so document fields see the current file's values.
    /// </summary>
    private string EvaluateField(string field, Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields)
    {
      evaluator.Variables["counter"] = rule.Counter.ToString();
      try
      {
        return evaluator.Evaluate(field, fields);
      }
      catch (Exception e)
      {
        Logger.TraceException(e);
        throw new Exception($"Evaluation of field \"{field}\" failed.");
      }
    }

    private WorkSiteItem GetReferenceItem(Config.RuleSet ruleset, string name)
    {
      Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.GetReferenceItem:: search referenced item");
      var reference = Find(ruleset.Context.CurrentNode, name);
      Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.GetReferenceItem:: referenced item {0}", reference!=null?"found":"not found");
      return reference;
    }
    
    /// <summary>
    /// Linear, case-insensitive name match over the direct sub-items of root only. The first match
    /// wins, and no sub-items or no match returns null.
    /// </summary>
    private WorkSiteItem Find(WorkSiteItem root, string name)
    {
      if (root.SubItems() != null)
      {
        foreach (WorkSiteItem item in root.SubItems())
        {
          if (string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0) return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Finds the workspace for a rule from its first two Searchfor entries. Each entry is matched
    /// by name to a Workspace index field's caption. The name field is kept for an exact ordinal
    /// match, and other fields become profile search parameters with evaluated values. The search
    /// covers only the current database and workspaces whose owner is the login user.
    /// </summary>
    private WorkSiteItem SearchForWorkspace(Config.Rule rule, Base.Evaluator evaluator, Dictionary<string, string> fields)
    {
      IManObject _result = null;
      // The available workspace fields depend on _search, because IndexFieldAvailableForType uses
      // a different table in search mode.
      var profileFields = GetIndexFields("Workspace");
      var psp = _myDms.CreateProfileSearchParameters();
      var wsp = _myDms.CreateWorkspaceSearchParameters();

      var dbs = new ManStrings();
      ((ManStrings) dbs).Add(_myDatabase.Name);

      wsp.Add(imFolderAttributeID.imFolderOwner, _username);

      string name = null;

      for (int _i=0;_i<2;_i++)
      {
        foreach (var field in profileFields)
        {
          if (string.CompareOrdinal(field.Name, rule.Searchfor[_i].Name) != 0) continue;
          if (field.Id == ((int)imProfileAttributeID.imProfileName).ToString())
          {
            name = EvaluateField(rule.Searchfor[_i].Value, rule, evaluator, fields);
          }
          else
          {
            if (int.TryParse(field.Id, out var id))
              psp.Add((imProfileAttributeID) id, EvaluateField(rule.Searchfor[_i].Value, rule, evaluator, fields));
          }
          // The break stops after the first field whose caption matches, so each Searchfor entry
          // contributes at most one parameter.
          break;
        }
      }

      IManFolders workspaces = _mySession.SearchWorkspaces((ManStrings) dbs, psp, wsp);
      if (workspaces != null && workspaces.Count > 0)
      {
        // With a name, the first result whose name equals it ordinally is taken, and no equal name
        // throws. Without a name, the item at index 1 of the result collection is taken.
        if (name != null)
        {
          foreach (IManFolder workspace in workspaces)
          {
            if (string.CompareOrdinal(workspace.Name, name) == 0)
            {
              _result = workspace;
              break;
            }
          }
          if (_result == null) throw new Exception("No workspace found matching the search criteria.");
        }
        else
        {
          _result = workspaces.ItemByIndex(1);
        }
      }
      else
      {
        throw new Exception("No workspace found matching the search criteria.");
      }
      return new WorkSiteItem(_result);
    }
    
    /// <summary>
    /// Routes a search by _searchType. With no id it searches the whole database for workspaces,
    /// tabs, folders or documents. With an id, and only when that object is a folder, it searches
    /// below it for folders, tabs or documents. Other combinations return an empty list.
    /// </summary>
    private List<Node> SearchNodes(string id)
    {
      var nodes = new List<Node>();

      if (string.IsNullOrEmpty(id))
      {
        Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.SearchNodes:: searching all nodes");
        if (_searchType == "Workspace")
        {
          Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.SearchNodes:: searching all Workspaces");
          return SearchAllWorkspaces();
        }
       
        if (_searchType == "Tab")
        {
          Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.SearchNodes:: searching all Tabs");
          return SearchAllTabs();
        }

        if (_searchType == "Folder")
        {
          Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.SearchNodes:: searching all Folders");
          return SearchAllFolders();
        }

        if (_searchType == "Document")
        {
          Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.SearchNodes:: searching all Documents");
          return SearchAllDocuments();
        }
      }
      else
      {
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.SearchNodes:: searching from node {id}");
        var o = _myDms.GetObjectByID(id) as IManObject;
        if(o is IManFolder folder)
        {
          if (_searchType == "Folder")
          {
            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.SearchNodes:: searching Sub Folders");
            SearchFolders(folder, ref nodes);
          }
          else if (_searchType == "Tab")
          {
            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.SearchNodes:: searching Tabs");
            SearchTabs(folder, ref nodes);
          }
          else if (_searchType == "Document")
          {
            Logger.TraceVerbose("DrareNo.WorkSite.Wrapper.SearchNodes:: searching documents");
            SearchDocuments(folder, ref nodes);
          }
        }
      }
      return nodes;
    }

    /// <summary>
    /// Splits "field=pattern" at '=' and rejects text with no '=' or more than one. A numeric field
    /// part is used directly, so "4=Smith*" gives field 4 and pattern "Smith*". Otherwise the first
    /// attribute whose caption matches, ignoring case, supplies the ID, as in "Author=JD".
    /// </summary>
    private bool TryParseCriteria(string criteria,out int fieldId,out string pattern)
    {
      fieldId = -1;
      pattern = null;
      if (!criteria.Contains("=")) return false;
      var rs = criteria.Split('=');
      if (rs.Length != 2) return false;
      pattern = rs[1];
      if (pattern == null) return false;
        
      if (!int.TryParse(rs[0],out fieldId))
      {
        foreach (IManAttributeDefinition definition in _myDatabase.AttributeDefinitions)
        {
          if (definition.Caption.Equals(rs[0],StringComparison.InvariantCultureIgnoreCase))
          {
            fieldId = (int)definition.AttrID;
            return true;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Criterion IDs 4 and 3 go to the workspace name and description parameters, and all other IDs
    /// to profile parameters. A criterion that the parameter object rejects is logged and skipped.
    /// Results are sorted with FolderSorter and mapped to Workspace nodes, and an Overflow result
    /// raises OverflowWarning while the nodes found are still returned.
    /// </summary>
    private List<Node> SearchAllWorkspaces()
    {
      var psp = _myDms.CreateProfileSearchParameters();
      var wsp = _myDms.CreateWorkspaceSearchParameters();
      var dbs = new ManStrings();
      ((ManStrings)dbs).Add(_myDatabase.Name);

      if (_searchCriteria!=null)
      {
        foreach (var _searchCriterion in _searchCriteria)
        {
          if (!TryParseCriteria(_searchCriterion, out var id, out var pattern)) continue;
          try
          {
            if (id == 4)
              wsp.Add(imFolderAttributeID.imFolderName, pattern);
            else if (id == 3)
              wsp.Add(imFolderAttributeID.imFolderDescription, pattern);
            else
              psp.Add((imProfileAttributeID)id, pattern);
          }
          catch (Exception e)
          {
            Logger.TraceException(e);
          }
        }
      }

      var nodes = new List<Node>();

      var workspaces = _mySession.SearchWorkspaces((ManStrings) dbs, psp, wsp);
      workspaces.Sort(new FolderSorter());
      foreach (IManFolder workspace in workspaces)
      {
        var node = new Node
        {
          Id = workspace.ObjectID,
          Name = workspace.Name, Type = "Workspace",
          Path = GetPath(workspace.ObjectID)
        };
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.SearchAllWorkspaces:: found matching workspace {workspace.Name}");
        nodes.Add(node);
      }
      if(workspaces.Overflow) Config.Warn(ErrorCode.OverflowWarning,"Overflow");
      return nodes;
    }

    /// <summary>
    /// Only criteria with IDs 4 and 3 affect tab searches; the rest are parsed and dropped. The
    /// subtype parameter "Q" is added after the criteria, and results are also filtered to objects
    /// typed imTypeTab.
    /// </summary>
    private List<Node> SearchAllTabs()
    {
      var dbs = new ManStrings();
      ((ManStrings)dbs).Add(_myDatabase.Name);

      var nodes = new List<Node>();
      var fsp = _myWorkArea.Session.DMS.CreateFolderSearchParameters();

      if (_searchCriteria!=null)
      {
        foreach (var _searchCriterion in _searchCriteria)
        {
          if (!TryParseCriteria(_searchCriterion, out var id, out var pattern)) continue;
          try
          {
            if (id == 4)
              fsp.Add(imFolderAttributeID.imFolderName, pattern);
            else if (id == 3)
              fsp.Add(imFolderAttributeID.imFolderDescription, pattern);
          }
          catch (Exception e)
          {
            Logger.TraceException(e);
          }
        }
      }

      fsp.Add(imFolderAttributeID.imFolderSubtype, "Q");
      var workspaces = _myWorkArea.SearchFolders((ManStrings) dbs, fsp);
      workspaces.Sort(new FolderSorter());
      foreach (IManFolder workspace in workspaces)
      {
        if (workspace.ObjectType.ObjectType != imObjectType.imTypeTab) continue;

        var node = new Node
        {
          Id = workspace.ObjectID,
          Name = workspace.Name, Type = "Tab",
          Path = GetPath(workspace.ObjectID)
        };
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.SearchAllTabs:: found matching tab {workspace.Name}");
        nodes.Add(node);
      }

      if (workspaces.Overflow) Config.Warn(ErrorCode.OverflowWarning, "Overflow");
      return nodes;
    }

    /// <summary>
    /// Uses the same criteria handling as the tab search, without the subtype parameter. The
    /// results are filtered to objects typed imTypeDocumentFolder.
    /// </summary>
    private List<Node> SearchAllFolders()
    {
      var dbs = new ManStrings();
      ((ManStrings)dbs).Add(_myDatabase.Name);

      var nodes = new List<Node>();
      var fsp = _myWorkArea.Session.DMS.CreateFolderSearchParameters();

      if (_searchCriteria!=null)
      {
        foreach (var _searchCriterion in _searchCriteria)
        {
          if (!TryParseCriteria(_searchCriterion, out var id, out var pattern)) continue;
          try
          {
            if (id == 4)
              fsp.Add(imFolderAttributeID.imFolderName, pattern);
            else if (id == 3)
              fsp.Add(imFolderAttributeID.imFolderDescription, pattern);
          }
          catch (Exception e)
          {
            Logger.TraceException(e);
          }
        }
      }
      
      var folders = _myWorkArea.SearchFolders((ManStrings)dbs, fsp);
      folders.Sort(new FolderSorter());
      foreach (IManFolder workspace in folders)
      {
        if (workspace.ObjectType.ObjectType != imObjectType.imTypeDocumentFolder) continue;

        var node = new Node();
        node.Id = workspace.ObjectID;
        node.Name = workspace.Name;
        node.Type = "Folder";
        node.Path = GetPath(workspace.ObjectID);

        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.SearchAllFolders:: found matching folder {workspace.Name}");
        nodes.Add(node);
      }

      if (folders.Overflow) Config.Warn(ErrorCode.OverflowWarning, "Overflow");
      return nodes;
    }

    /// <summary>
    /// Each document search carries the document number condition "&gt;0" plus one profile
    /// parameter for every parsed criterion. Non-document contents in the result are skipped.
    /// </summary>
    private List<Node> SearchAllDocuments()
    {
      var psp = _myDms.CreateProfileSearchParameters();
      psp.Add(imProfileAttributeID.imProfileDocNum, ">0");

      var nodes = new List<Node>();

      if (_searchCriteria!=null)
      {
        foreach (var _searchCriterion in _searchCriteria)
        {
          if (!TryParseCriteria(_searchCriterion, out var id, out var pattern)) continue;
          try
          {
            psp.Add((imProfileAttributeID)id, pattern);
          }
          catch (Exception e)
          {
            Logger.TraceException(e);
          }
        }
      }
      var documents = _myDatabase.SearchDocuments(psp, true);
      documents.Sort(new DocumentSorter());
      foreach (IManContent content in documents)
      {
        if (!(content is IManDocument document)) continue;
        var node = new Node();
        node.Id = document.ObjectID;
        // Documents appear under their description, not a file name, in the node list.
        node.Name = document.Description;
        node.Type = "Document";
        node.Path = GetPath(document.ObjectID);
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.SearchAllDocuments:: found matching document {document.Description}");
        nodes.Add(node);
      }

      if (documents.Overflow) Config.Warn(ErrorCode.OverflowWarning, "Overflow");
      return nodes;
    }
    
    /// <summary>
    /// Searches the direct children of the given folder by its FolderID. With _searchRecursive set,
    /// it repeats for each subfolder and appends to the same list, giving depth-first order sorted
    /// within each level only. GetNodes later re-sorts everything by name.
    /// </summary>
    private void SearchFolders(IManFolder folder, ref List<Node> items)
    {
      var dbs = new ManStrings();
      ((ManStrings)dbs).Add(_myDatabase.Name);

      var fsp = _myWorkArea.Session.DMS.CreateFolderSearchParameters();

      if (_searchCriteria != null)
      {
        foreach (var _searchCriterion in _searchCriteria)
        {
          if (!TryParseCriteria(_searchCriterion, out var id, out var pattern)) continue;
          try
          {
            if (id == 4)
              fsp.Add(imFolderAttributeID.imFolderName, pattern);
            else if (id == 3)
              fsp.Add(imFolderAttributeID.imFolderDescription, pattern);
          }
          catch (Exception e)
          {
            Logger.TraceException(e);
          }
        }
      }
      // The parent condition is added after the criteria, so name and description filters and the
      // parent restriction apply together.
      fsp.Add(imFolderAttributeID.imFolderParentID, folder.FolderID.ToString());
      var folders = _myWorkArea.SearchFolders((ManStrings) dbs, fsp);
      folders.Sort(new FolderSorter());
      foreach (IManFolder child in folders)
      {
        if (child.ObjectType.ObjectType != imObjectType.imTypeDocumentFolder) continue;
        
        var node = new Node
        {
          Id = child.ObjectID,
          Name = child.Name,
          Type = "Folder",
          Path = GetPath(child.ObjectID)
        };
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.SearchAllFolders:: found matching folder {child.Name}");
        items.Add(node);
      }

      if (_searchRecursive)
      {
        foreach (IManFolder subFolder in folder.SubFolders)
        {
          SearchFolders(subFolder, ref items);
        }
      }
    }
    
    /// <summary>
    /// Works like SearchFolders but adds subtype "Q" and keeps only tab objects. This search has no
    /// recursive step.
    /// </summary>
    private void SearchTabs(IManFolder folder, ref List<Node> items)
    {
      var dbs = new ManStrings();
      ((ManStrings)dbs).Add(_myDatabase.Name);
      
      var fsp = _myWorkArea.Session.DMS.CreateFolderSearchParameters();
      if (_searchCriteria != null)
      {
        foreach (var _searchCriterion in _searchCriteria)
        {
          if (!TryParseCriteria(_searchCriterion, out var id, out var pattern)) continue;
          try
          {
            if (id == 4)
              fsp.Add(imFolderAttributeID.imFolderName, pattern);
            else
            if(id == 3)
              fsp.Add(imFolderAttributeID.imFolderDescription, pattern);
          }
          catch (Exception e)
          {
            Logger.TraceException(e);
          }
        }
      }

      fsp.Add(imFolderAttributeID.imFolderParentID, folder.FolderID.ToString());
      fsp.Add(imFolderAttributeID.imFolderSubtype, "Q");
      var folders = _myWorkArea.SearchFolders((ManStrings) dbs, fsp);
      folders.Sort(new FolderSorter());
      foreach (IManFolder child in folders)
      {
        if (child.ObjectType.ObjectType != imObjectType.imTypeTab) continue;

        var node = new Node
        {
          Id = child.ObjectID,
          Name = child.Name,
          Type = "Tab",
          Path = GetPath(child.ObjectID)
        };
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.SearchAllFolders:: found matching tab {child.Name}");
        items.Add(node);
      }
    }

    /// <summary>
    /// Documents are limited to the folder through its container ID, and _searchRecursive is passed
    /// as the second argument of SearchDocuments. Overflow raises a warning while the found nodes
    /// stay in the list.
    /// </summary>
    private void SearchDocuments(IManFolder folder, ref List<Node> items)
    {
      var psp = _myDms.CreateProfileSearchParameters();
      psp.Add(imProfileAttributeID.imProfileContainerID, folder.FolderID.ToString());
      psp.Add(imProfileAttributeID.imProfileDocNum, ">0");
      if (_searchCriteria!=null)
      {
        foreach (var _searchCriterion in _searchCriteria)
        {
          if (!TryParseCriteria(_searchCriterion, out var id, out var pattern)) continue;
          try
          {
            psp.Add((imProfileAttributeID)id, pattern);
          }
          catch (Exception e)
          {
            Logger.TraceException(e);
          }
        }
      }
      var documents = _myDatabase.SearchDocuments(psp,_searchRecursive);
      documents.Sort(new DocumentSorter());
      foreach (IManContent content in documents)
      {
        if (!(content is IManDocument document)) continue;
        var node = new Node
        {
          Id = document.ObjectID,
          Name = document.Description,
          Type = "Document",
          Path = GetPath(document.ObjectID)
        };
        Logger.TraceVerbose($"DrareNo.WorkSite.Wrapper.SearchDocuments:: found matching document {document.Description}");
        items.Add(node);
      }
      if(documents.Overflow) Config.Warn(ErrorCode.OverflowWarning, "Overflow");
    }

    #endregion
  }
}
