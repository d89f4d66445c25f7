/*
 * Keeps per-user client settings in one XML file under the user's ApplicationData folder. It holds
 * the known servers with their default actions, each user's last connection, the last path and
 * object per user, server and database, and a last-access date per database. Apart from
 * GenerateAppConfig, each public method first has Read deserialize the whole file into a fresh
 * Configuration73 and edits that graph; the methods that change data then have Write overwrite the
 * file. No state is kept between calls except the file. When the file is missing or unreadable,
 * Read returns null and the methods return a default or do nothing, so GenerateAppConfig has to
 * create the file first. The classes after Configuration73 are the XmlSerializer shapes of the
 * file's elements and attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TorroVan.SDK
{
    /// <summary>
    /// The root element is named Configuration rather than after the class, so the tag in the file
    /// does not depend on the type name.
    /// </summary>
    [XmlRoot(ElementName = "Configuration", IsNullable = false)]
    public class Configuration73
    {
        /// <summary>
        /// These four public fields are the file's top-level elements. The constructor leaves them
        /// null, so a missing element reads back as null. Note that the third element is spelled
        /// Lastsave with a lowercase s, and XML names must match case exactly.
        /// </summary>
        [XmlElement("Connection")]
        public Connection connection;
        [XmlElement("Servers")]
        public Servers servers;
        [XmlElement("Lastsave")]
        public LastSave lastSave;
        [XmlElement("LastAccess")]
        public LastAccess lastAccess;

        /// <summary>
        /// These give readable aliases for the one-letter members stored in the file: ASK is a, YES
        /// is y and NO is n, as the UpdateDefaultActionAttach documentation describes.
        /// </summary>
        [XmlIgnore]
        public const Enum73Standard ASK = Enum73Standard.a;
        [XmlIgnore]
        public const Enum73Standard YES = Enum73Standard.y;
        [XmlIgnore]
        public const Enum73Standard NO = Enum73Standard.n;
        /// <summary>
        /// These are aliases for the mail format letters, which are the same letters GetMessage
        /// accepts (e, m, b, s).
        /// </summary>
        [XmlIgnore]
        public const Enum73MailFormatMessage EML = Enum73MailFormatMessage.e;
        [XmlIgnore]
        public const Enum73MailFormatMessage MSG = Enum73MailFormatMessage.m;
        [XmlIgnore]
        public const Enum73MailFormatMessage BODY = Enum73MailFormatMessage.b;
        [XmlIgnore]
        public const Enum73MailFormatMessage SPLIT = Enum73MailFormatMessage.s;
        /// <summary>
        /// These are the version-action aliases: i is minor, j is major, r is root, t is
        /// translation and b is branch, as documented on UpdateDefaultActionVersion.
        /// </summary>
        [XmlIgnore]
        public const Enum73Versions MINOR_VERSION = Enum73Versions.i;
        [XmlIgnore]
        public const Enum73Versions MAJOR_VERSION = Enum73Versions.j;
        [XmlIgnore]
        public const Enum73Versions ROOT_VERSION = Enum73Versions.r;
        [XmlIgnore]
        public const Enum73Versions TRANSLATION_VERSION = Enum73Versions.t;
        [XmlIgnore]
        public const Enum73Versions BRANCH_VERSION = Enum73Versions.b;
        /// <summary>
        /// These strings match the XML element names used by DefaultActions (reserve, unreserve,
        /// attach, attachindex, format, version).
        /// </summary>
        [XmlIgnore]
        public const string RESERVE = "reserve";
        [XmlIgnore]
        public const string UNRESERVE = "unreserve";
        [XmlIgnore]
        public const string ATTACHMENT = "attach";
        [XmlIgnore]
        public const string ATTACHMENTINDEX = "attachindex";
        [XmlIgnore]
        public const string FORMAT = "format";
        [XmlIgnore]
        public const string VERSION = "version";
        [XmlIgnore]
		public const string HTML_ATTACHEMENTS = "ha";

        /// <summary>
        /// The folder is resolved once when the type initializes, so the location stays fixed for
        /// the life of the process even if the environment changes later.
        /// </summary>
        static string pathConfigDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TorroVan");

        static string oldPathConfigDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DocCenter");

        /// <summary>
        /// configFile is the only path Read and Write use. Static initializers run in text order,
        /// so pathConfigDirectory is already set when this line combines it.
        /// </summary>
        static string configFile = Path.Combine(pathConfigDirectory, "config.xml");

        static string oldConfigFile = Path.Combine(oldPathConfigDirectory, "config.xml");

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. It leaves all four sections null, so
        /// code that builds a configuration from scratch must create them itself, as
        /// GenerateAppConfig does.
        /// </summary>
        public Configuration73()
        {
        }

        /// <summary>
        /// Used to (re)generate file
        /// </summary>
        public static void GenerateAppConfig()
        {
            // This builds an empty graph in which every section and list exists, so later reads
            // find the sections instead of nulls.
            Configuration73 config = new Configuration73();
            config.connection = new Connection();
            // Users has no constructor, so its User list has to be assigned here explicitly. An
            // empty list serializes as no User elements.
            config.connection.Users = new Users();
            config.connection.Users.User = new List<User>();
            config.lastAccess = new LastAccess();
            config.lastAccess.Database = new List<Database>();
            config.lastSave = new LastSave();
            config.lastSave.Userpath = new List<UserPath>();
            config.servers = new Servers();
            config.servers.Server = new List<Server>();
            // Write replaces the whole file, so calling this on an existing configuration discards
            // every saved server, user, path and date.
            Write(config);
        }

        /// <summary>
        /// The list comes from a freshly deserialized graph and this method never writes. Changes a
        /// caller makes to the returned list therefore never reach the file.
        /// </summary>
        public static List<Server> GetServer()
        {
            Configuration73 config = Read();
            if (config != null)
                return config.servers.Server;
            else
                return null;
        }

        /// <summary>
        /// A server matches only when both Name and Database are equal under ordinal,
        /// case-sensitive string comparison. A null database matches only a server whose database
        /// attribute was absent. The first match is returned.
        /// </summary>
        public static Server GetServer(string server, string database)
        {
            Configuration73 config = Read();
            if (config == null)
                return null;
            int i = config.servers.Server.FindIndex(delegate (Server s)
                    {
                        return s.Name == server && s.Database == database;
                    });
            if (i >= 0)
                return config.servers.Server[i];
            else
                return null;
        }

        /// <summary>
        /// This returns the stored path for the exact user, server and database triple. It returns
        /// an empty string when the file is missing or no entry matches.
        /// </summary>
        public static string getLastPath(string username, string srvname, string dbname)
        {
            Configuration73 config = Read();
            if (config == null)
                return string.Empty;
            if (config.lastSave != null)
            {
                UserPath user = config.lastSave.Userpath.Find(delegate(UserPath u)
                {
                    return u.UsrName == username && u.DBName == dbname && u.SrvName == srvname;
                });
                if (user != null)
                    return user.Path.Value;
                else
                    return string.Empty;
            }
            else
            {
                // Even though this is a getter, when the Lastsave element is absent it adds an
                // empty section and rewrites the file, so calling it can change the file.
                config.lastSave = new LastSave();
                config.lastSave.Userpath = new List<UserPath>();
                Configuration73.Write(config);
                return string.Empty;
            }
        }

        /// <summary>
        /// This is an upsert keyed by the same triple as getLastPath. For example, calling it twice
        /// with user u, server s and database d adds one Userpath entry the first time and updates
        /// that entry's Path the second time. Both branches write the file.
        /// </summary>
        public static void setLastPath(string username, string srvname, string dbname, string path)
        {
            Configuration73 config = Read();
            if (config == null)
                return;
            // users refers to the same list object as config.lastSave.Userpath, so users[i] is the
            // element FindIndex located.
            List<UserPath> users = config.lastSave.Userpath;
            int i = config.lastSave.Userpath.FindIndex(delegate (UserPath u) 
                                               {
                                                   return u.UsrName == username && u.DBName == dbname && u.SrvName == srvname; 
                                                });
            if (i<0)    // Si le pourquet / srv / username n'existe pas --> on l'ajoute
            {
                // The UserPath constructor creates Path and Object, so Path.Value can be set right
                // away. Object keeps its empty-string value until setLastObject sets it.
                UserPath user = new UserPath();
                user.UsrName = username;
                user.SrvName = srvname;
                user.DBName = dbname;
                user.Path.Value = path;
                config.lastSave.Userpath.Add(user);
                Write(config);
            }
            else
            {
                users[i].Path.Value = path;
                Write(config);
            }
        }

        /// <summary>
        /// This mirrors getLastPath but reads Object.Value from the same Userpath entry. It also
        /// rewrites the file when Lastsave is absent.
        /// </summary>
        public static string getLastObject(string username, string srvname, string dbname)
        {
            Configuration73 config = Read();
            if (config == null)
                return "";
            if (config.lastSave != null)
            {
                UserPath user = config.lastSave.Userpath.Find(delegate(UserPath u)
                {
                    return u.UsrName == username && u.DBName == dbname && u.SrvName == srvname;
                });
                if (user != null)
                    return user.Object.Value;
                else
                    return "";
            }
            else
            {
                config.lastSave = new LastSave();
                config.lastSave.Userpath = new List<UserPath>();
                Configuration73.Write(config);
                return "";
            }
        }

        /// <summary>
        /// Path and object live in one UserPath entry, so setting the object for an existing triple
        /// leaves its stored path untouched, and the reverse holds too.
        /// </summary>
        public static void setLastObject(string username, string srvname, string dbname, string obj)
        {
            Configuration73 config = Read();
            if (config == null)
                return;
            List<UserPath> users = config.lastSave.Userpath;

            int i = config.lastSave.Userpath.FindIndex(delegate(UserPath u)
                                               {
                                                   return u.UsrName == username && u.DBName == dbname && u.SrvName == srvname;
                                               });
            if (i < 0)    // Si le pourquet / srv / username n'existe pas --> on l'ajoute
            {
                UserPath user = new UserPath();
                user.UsrName = username;
                user.SrvName = srvname;
                user.DBName = dbname;
                user.Object.Value = obj;
                config.lastSave.Userpath.Add(user);
                Write(config);
            }
            else
            {
                users[i].Object.Value = obj;
                Write(config);
            }
        }

        /// <summary>
        /// Only the first server matching both name and database is removed. The file is rewritten
        /// even when nothing matched.
        /// </summary>
        public static void DeleteServer(string name, string db)
        {
            Configuration73 config = Read();
            if (config == null)
                return;

            // An absent database attribute deserializes as null, so an empty argument is turned
            // into null to match such entries. For example, DeleteServer("srv", "") targets Name
            // srv with Database null.
            if (db.Equals(string.Empty))
                db = null;

            int i = config.servers.Server.FindIndex(delegate(Server s) { return s.Name == name && s.Database == db; });
            if (i >= 0)
                config.servers.Server.RemoveAt(i);
            Write(config);
        }

        /// <summary>
        /// The entry is looked up by the old name and database, where an empty old database again
        /// means null. If found, it is edited in place, which keeps its Office and LocalConfig.
        /// Otherwise a new Server with a default Office is appended. The new database value is
        /// stored exactly as given.
        /// </summary>
        public static void UpdateServer(string oldname, string olddb, bool oldsso, string name, string database, bool sso)
        {
            Configuration73 config = Read();
            if (config == null)
                return;
            List<Server> servers = config.servers.Server;

            if (olddb.Equals(string.Empty))
                olddb = null;

            int i = config.servers.Server.FindIndex(delegate(Server s) { return s.Name == oldname && s.Database == olddb; });
            if (i >= 0)
            {
                config.servers.Server[i].Database = database;
                config.servers.Server[i].Name = name;
                config.servers.Server[i].SSO = sso;
            }
            else
            {
                // servers is the same list as config.servers.Server, so the Add already changes
                // the graph before the assignment.
                servers.Add(new Server(name, database, sso));
                config.servers.Server = servers;
            }
            Write(config);
        }

        /// <summary>
        /// An entry with the same name and database is never duplicated, and the file is written
        /// only when something is added. The database is compared as given, so an empty string does
        /// not match a null Database here.
        /// </summary>
        public static void AddServer(string name, string database, bool sso)
        {
            Configuration73 config = Read();
            if (config == null)
                return;
            List<Server> servers = config.servers.Server;

            int i = config.servers.Server.FindIndex(delegate(Server s) { return s.Name == name && s.Database == database; });
            if (i < 0)
            {
                Server s = new Server(name, database, sso);
                servers.Add(s);
                config.servers.Server = servers;
                Write(config);
            }
        }

        /// <summary>
        /// This empties only the server list. Users, saved paths and database dates remain, and the
        /// file is rewritten.
        /// </summary>
        public static void DeleteAllServer()
        {
            Configuration73 config = Read();
            if (config == null)
                return;
            List<Server> servers = config.servers.Server;
            servers.Clear();
            config.servers.Server = servers;
            Write(config);
        }

        /// <summary>
        /// This returns the User whose Name equals the LastLogin attribute. It returns a fresh User
        /// with all-empty strings when the file is missing or no name matches.
        /// </summary>
        public static User GetLastUserInfo()
        {
            Configuration73 config = Read();
            if (config == null)
                return new User();
            // If the lastLogin attribute is absent this is null. User.Name defaults to an empty
            // string rather than null, so no user matches and the default user is returned.
            string lastLogin = config.connection.Users.LastLogin;

            List<User> users = config.connection.Users.User;
            User defaultUser = new User();

            // The returned User belongs to a freshly read graph, so changes to it persist only
            // when passed back through SaveLastConnection(User).
            foreach (User u in users)
            {
                if (u.Name == lastLogin)
                {
                    return u;
                }
            }
            return defaultUser;
        }

        /// <summary>
        /// This returns the first user's LastServ with a case-sensitive name match, or an empty
        /// string when nothing matches or the file is missing.
        /// </summary>
        public static string GetLastServer(string user)
        {
            Configuration73 config = Read();
            if (config == null)
                return string.Empty;

            foreach (User u in config.connection.Users.User)
            {
                if (u.Name == user)
                {
                    return u.LastServ;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// This works like GetLastServer but returns the matched user's DbName.
        /// </summary>
        public static string GetLastDB(string user)
        {
            Configuration73 config = Read();
            if (config == null)
                return string.Empty;

            foreach (User u in config.connection.Users.User)
            {
                if (u.Name == user)
                {
                    return u.DbName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// LastLogin is set before the search, so it is saved on both paths. An existing user is
        /// updated in place and written once. An unknown name is appended as a new User. For
        /// example, the first call for bob adds his entry, and the next call only rewrites its
        /// language, database and server.
        /// </summary>
        public static void SaveLastConnection(string user, string server, string DB, string langue)
        {
            Configuration73 config = Read();
            if (config == null)
                return;
            config.connection.Users.LastLogin = user;

            foreach (User u in config.connection.Users.User)
            {
                if (u.Name == user)
                {
                    u.Langue = langue;
                    u.DbName = DB;
                    u.LastServ = server;
                    Write(config);
                    return;
                }
            }

            User usr = new User();
            usr.Langue = langue;
            usr.DbName = DB;
            usr.LastServ = server;
            usr.Name = user;

            config.connection.Users.User.Add(usr);

            Write(config);
        }

        /// <summary>
        /// This forwards the four fields, so a User obtained from GetLastUserInfo can be edited and
        /// saved back. Matching is by Name alone.
        /// </summary>
        public static void SaveLastConnection(User lastUser)
        {
            SaveLastConnection(lastUser.Name, lastUser.LastServ, lastUser.DbName, lastUser.Langue);
        }

        /// <summary>
        /// Method who update default version's action in config.xml
        /// </summary>
        /// <param name="Enum73Versions">enum 'j' for major version, 'i' for minor version,
        /// 'b' for branch version, 't' for translation version and 'r' for root version</param>
        /// <param name="server">current server (Server object)</param>
        public static void UpdateDefaultActionVersion(Enum73Versions Enum73Versions, Server server)
        {
            // The caller's Server is matched by Name and Database, not by object identity, so any
            // Server with those two values selects the stored entry.
            Configuration73 config = Read();
            if (config == null)
                return;
            int i = config.servers.Server.FindIndex(delegate(Server s) 
            {
                return s.Name == server.Name && s.Database == server.Database; 
            });
            if (i >= 0)
            {
                // A stored server may have no Office element. A new Office starts with all six
                // actions set to a, so setting only Version here leaves the other five at a.
                if (config.servers.Server[i].Office == null) config.servers.Server[i].Office = new Office();
                config.servers.Server[i].Office.DefaultActions.Version.Value = Enum73Versions;
            }
            // The file is rewritten even when no server matched, in which case the stored content
            // does not change.
            Write(config);
        }

        /// <summary>
        /// Method who update default attachment's action in config.xml
        /// </summary>
        /// <param name="standard">enum 'a' for ask, 'y' for always and 'n' for never</param>
        /// <param name="server">Current server (Server object)</param>
        public static void UpdateDefaultActionAttach(Enum73Standard standard, Server server)
        {
            // This follows the same pattern as UpdateDefaultActionVersion but changes only Attach.
            // The other stored actions keep their values.
            Configuration73 config = Read();
            if (config == null)
                return;
            int i = config.servers.Server.FindIndex(delegate(Server s) 
            {
                return s.Name == server.Name && s.Database == server.Database; 
            });
            if (i >= 0)
            {
                if (config.servers.Server[i].Office == null) config.servers.Server[i].Office = new Office();
                config.servers.Server[i].Office.DefaultActions.Attach.Value = standard;
            }
            Write(config);
        }

        public static void UpdateDefaultActionAttachIndex(Enum73Standard standard, Server server)
        {
            // This changes only the AttachIndex action, using the same lookup, default-Office
            // creation and unconditional write as the other update methods.
            Configuration73 config = Read();
            if (config == null)
                return;
            int i = config.servers.Server.FindIndex(delegate(Server s) 
            {
                return s.Name == server.Name && s.Database == server.Database; 
            });
            if (i >= 0)
            {
                if (config.servers.Server[i].Office == null) config.servers.Server[i].Office = new Office();
                config.servers.Server[i].Office.DefaultActions.AttachIndex.Value = standard;
            }
            Write(config);
        }

        public static void UpdateDefaultActionFormat(Enum73MailFormatMessage message, Server server)
        {
            // This sets the mail format action. Its value set is Enum73MailFormatMessage, so it
            // accepts a, b, e, m or s rather than the three-way standard values.
            Configuration73 config = Read();
            if (config == null)
                return;
            int i = config.servers.Server.FindIndex(delegate(Server s) 
            {
                return s.Name == server.Name && s.Database == server.Database; 
            });
            if (i >= 0)
            {
                if (config.servers.Server[i].Office == null) config.servers.Server[i].Office = new Office();
                config.servers.Server[i].Office.DefaultActions.Format.Value = message;
            }
            Write(config);
        }

        public static void UpdateDefaultActionReserve(Enum73Standard standard, Server server)
        {
            // This changes only the Reserve action of the matched server.
            Configuration73 config = Read();
            if (config == null)
                return;
            int i = config.servers.Server.FindIndex(delegate(Server s) 
            {
                return s.Name == server.Name && s.Database == server.Database; 
            });
            if (i >= 0)
            {
                if (config.servers.Server[i].Office == null) config.servers.Server[i].Office = new Office();
                config.servers.Server[i].Office.DefaultActions.Reserve.Value = standard;
            }
            Write(config);
        }

        public static void UpdateDefaultActionUnreserve(Enum73Standard standard, Server server)
        {
            // This changes only the Unreserve action of the matched server. Reserve and Unreserve
            // are stored as separate elements and do not affect each other.
            Configuration73 config = Read();
            if (config == null)
                return;
            int i = config.servers.Server.FindIndex(delegate(Server s) 
            {
                return s.Name == server.Name && s.Database == server.Database; 
            });
            if (i >= 0)
            {
                if (config.servers.Server[i].Office == null) config.servers.Server[i].Office = new Office();
                config.servers.Server[i].Office.DefaultActions.Unreserve.Value = standard;
            }
            Write(config);
        }

        public static DefaultActions GetConfiguration(Server server)
        {
            // This returns the matched server's DefaultActions, or null when the file is missing
            // or no server matches.
            Configuration73 config = Read();
            if (config == null)
                return null;
            int i = config.servers.Server.FindIndex(delegate(Server s) 
                        {
                            return s.Name == server.Name && s.Database == server.Database; 
                        });
            if (i >= 0)
            {
                // If the Office is missing, the default one created here, with every action a,
                // exists only in memory. This method never writes, so the file is unchanged until
                // an update method runs.
                if (config.servers.Server[i].Office == null) config.servers.Server[i].Office = new Office();
                return config.servers.Server[i].Office.DefaultActions;
            }
            return null;
        }

        /// <summary>
        /// The whole DefaultActions object is replaced, so every action is taken from the argument.
        /// The expected round trip is GetConfiguration, then editing, then this method.
        /// </summary>
        public static void UpdateDefaultAction(DefaultActions action, Server server)
        {
            Configuration73 config = Read();
            if (config == null)
                return;
            int i = config.servers.Server.FindIndex(delegate(Server s) 
                        {
                            return s.Name == server.Name && s.Database == server.Database; 
                        });
            if (i >= 0)
            {
                // The new Office only provides a container. Its default actions are immediately
                // replaced by the argument.
                if (config.servers.Server[i].Office == null) config.servers.Server[i].Office = new Office();
                config.servers.Server[i].Office.DefaultActions = action;
            }
            Write(config);
        }

        /// <summary>
        /// This returns false when the file is missing, when no server matches, and when the
        /// localConfig element is absent, since a bool defaults to false.
        /// </summary>
        public static bool isLocalConfig(Server server)
        {
            Configuration73 config = Read();
            if (config == null)
                return false;
            int i = config.servers.Server.FindIndex(delegate(Server s) 
            {
                return s.Name == server.Name && s.Database == server.Database; 
            });
            if (i >= 0) return config.servers.Server[i].LocalConfig;
            else return false;
        }

        /// <summary>
        /// This writes the flag onto the matched server only. The file is rewritten whether or not
        /// a server matched.
        /// </summary>
        public static void setLocalConfig(bool localConfig, Server server)
        {
            Configuration73 config = Read();
            if (config == null)
                return;
            int i = config.servers.Server.FindIndex(delegate(Server s) 
            {
                return s.Name == server.Name && s.Database == server.Database;
            });
            if (i >= 0) config.servers.Server[i].LocalConfig = localConfig;
            Write(config);
        }

        /// <summary>
        /// This returns the stored date for the first database whose name matches exactly. It
        /// returns 1 January 2000 both when the file is missing and when there is no entry, so a
        /// caller cannot tell those two cases apart.
        /// </summary>
        public static DateTime GetImagesDate(string db)
        {
            Configuration73 config = Read();
            if (config == null)
                return new DateTime(2000, 1, 1);
            foreach (Database database in config.lastAccess.Database)
            {
                if (database.Name == db)
                {
                    return database.Date;
                }
            }
            return new DateTime(2000, 1, 1);
        }

        /// <summary>
        /// An existing entry gets the current local time. An unknown name is appended through the
        /// Database(string) constructor, which also stamps DateTime.Now, so the two paths store the
        /// same kind of value.
        /// </summary>
        public static void TouchImagesDate(string db)
        {
            Configuration73 config = Read();
            if (config == null)
                return;
            foreach (Database database in config.lastAccess.Database)
            {
                if (database.Name == db)
                {
                    database.Date = DateTime.Now;
                    Write(config);
                    return;
                }
            }
            config.lastAccess.Database.Add(new Database(db));
            Write(config);
        }

        /// <summary>
        /// Unlike the other lookups, this compares names case-insensitively with ToLower. For
        /// example, entries SRV/db1 and srv/db2 both match Srv and yield db1 and db2. The
        /// null-conditional operator turns a missing file into an empty list.
        /// </summary>
        public static List<string> getDB(string serverName)
        {
            List<Server> servers = Read()?.servers.Server;
            List<string> db = new List<string>();
            if (servers != null)
            {
                foreach (Server s in servers)
                {
                    if (s.Name.ToLower() == serverName.ToLower())
                    {
                        db.Add(s.Database);
                    }
                }
            }
            return db;
        }

        /// <summary>
        /// Method to write object Configuration73 into config.xml
        /// </summary>
        /// <param name="config">object to write</param>
        private static void Write(Configuration73 config)
        {
            // File.CreateText creates or truncates the file, so the previous contents are fully
            // replaced. It does not create the TorroVan folder, so that folder must already exist.
            // Unlike Read, any exception here reaches the caller.
            XmlSerializer xmls = new XmlSerializer(config.GetType());
            StreamWriter swriter = File.CreateText(configFile);
            xmls.Serialize(swriter, config);
            swriter.Flush();
            swriter.Close();
        }

        /// <summary>
        /// Method to read config.xml file
        /// </summary>
        /// <returns>object to read</returns>
        private static Configuration73 Read()
        {
            // A fresh deserialization on every call means there is no caching. Each method works
            // on its own copy of the file's contents.
            XmlSerializer xmls = new XmlSerializer(typeof(Configuration73));
            StreamReader sreader = null;

            try
            {
                // A missing file gives null, which every public caller treats as "no
                // configuration".
                if (!File.Exists(configFile))
                    return null;
                {
                    sreader = File.OpenText(configFile);
                    Configuration73 config = (Configuration73)xmls.Deserialize(sreader);
                    sreader.Close();
                    return config;
                }
            }
            catch (Exception)
            {
                    if (sreader != null)
                        sreader.Close();
                    return null;
            }

        }

        /// <summary>
        /// This maps a one-letter string to the enum member of the same name. Null or any other
        /// input falls to a, so "j" gives j and "x" gives a.
        /// </summary>
        private static Enum73Versions GetEnum73Versions(string version)
        {
            switch (version)
            {
                case "a":
                    return Enum73Versions.a;
                case "i":
                    return Enum73Versions.i;
                case "j":
                    return Enum73Versions.j;
                case "t":
                    return Enum73Versions.t;
                case "r":
                    return Enum73Versions.r;
                case "b":
                    return Enum73Versions.b;
                default:
                    return Enum73Versions.a;
            }
        }

        /// <summary>
        /// This works the same way for the three standard letters. Anything other than n or y,
        /// including null, yields a.
        /// </summary>
        private static Enum73Standard GetStandard(string standard)
        {
            switch (standard)
            {
                case "a":
                    return Enum73Standard.a;
                case "n":
                    return Enum73Standard.n;
                case "y":
                    return Enum73Standard.y;
                default:
                    return Enum73Standard.a;
            }
        }

        /// <summary>
        /// Five letters are recognized. Any other value yields a.
        /// </summary>
        private static Enum73MailFormatMessage GetMessage(string message)
        {
            switch (message)
            {
                case "a":
                    return Enum73MailFormatMessage.a;
                case "b":
                    return Enum73MailFormatMessage.b;
                case "e":
                    return Enum73MailFormatMessage.e;
                case "m":
                    return Enum73MailFormatMessage.m;
                case "s":
                    return Enum73MailFormatMessage.s;
                default:
                    return Enum73MailFormatMessage.a;
            }
        }
    }

    /// <summary>
    /// The constructor creates a Users object so a new Connection always has one. Users itself does
    /// not create its User list.
    /// </summary>
    public class Connection
    {
        Users users;

        public Connection()
        {
            users = new Users();
        }

        [XmlElement("Users")]
        public Users Users { get { return users; } set { users = value; } }
    }

    /// <summary>
    /// The constructor starts with an empty list, so adding to a freshly constructed Servers needs
    /// no null check.
    /// </summary>
    public class Servers
    {
        List<Server> server;

        public Servers()
        {
            server = new List<Server>();
        }

        [XmlElement("Server")]
        public List<Server> Server { get { return server; } set { server = value; } }
    }

    /// <summary>
    /// The constructor gives a new LastSave an empty Userpath list.
    /// </summary>
    public class LastSave
    {
        List<UserPath> userPath;
        public LastSave()
        {
            userPath = new List<UserPath>();
        }

        [XmlElement("Userpath")]
        public List<UserPath> Userpath { get { return userPath; } set { userPath = value; } }
    }

    /// <summary>
    /// A new Office carries a complete DefaultActions with all six actions set to a. The update
    /// methods rely on this when a stored server has no Office.
    /// </summary>
    public class Office
    {
        private DefaultActions defaultActions;
        public Office()
        {
            defaultActions = new DefaultActions();
            defaultActions = new DefaultActions();
            // Each holder object must exist before its Value can be set, because DefaultActions
            // creates none of them.
            defaultActions.Attach = new Attach();
            defaultActions.Attach.Value = Enum73Standard.a;
            defaultActions.AttachIndex = new AttachIndex();
            defaultActions.AttachIndex.Value = Enum73Standard.a;
            defaultActions.Format = new Format();
            defaultActions.Format.Value = Enum73MailFormatMessage.a;
            defaultActions.Reserve = new Reserve();
            defaultActions.Reserve.Value = Enum73Standard.a;
            defaultActions.Unreserve = new Unreserve();
            defaultActions.Unreserve.Value = Enum73Standard.a;
            defaultActions.Version = new Version73();
            defaultActions.Version.Value = Enum73Versions.a;
        }

        [XmlElement("Defaultactions")]
        public DefaultActions DefaultActions { get { return defaultActions; } set { defaultActions = value; } }
    }

    /// <summary>
    /// The constructor starts with an empty Database list for the per-database access dates.
    /// </summary>
    public class LastAccess
    {
        List<Database> database;

        public LastAccess()
        {
            database = new List<Database>();
        }

        [XmlElement("Database")]
        public List<Database> Database { get { return database; } set { database = value; } }
    }

    /// <summary>
    /// There is no constructor, so all six actions stay null unless Office or deserialization fills
    /// them. The lowercase element names match the string constants on Configuration73.
    /// </summary>
    public class DefaultActions
    {
        private Version73 version;
        private Attach attach;
        private Format format;
        private Reserve reserve;
        private Unreserve unreserve;
        private AttachIndex attachIndex;

        [XmlElement("version")]
        public Version73 Version
        {
            get { return version; }
            set { version = value; }
        }

        [XmlElement("attach")]
        public Attach Attach
        {
            get { return attach; }
            set { attach = value; }
        }

        [XmlElement("format")]
        public Format Format
        {
            get { return format; }
            set { format = value; }
        }

        [XmlElement("reserve")]
        public Reserve Reserve
        {
            get { return reserve; }
            set { reserve = value; }
        }

        [XmlElement("unreserve")]
        public Unreserve Unreserve
        {
            get { return unreserve; }
            set { unreserve = value; }
        }

        [XmlElement("attachindex")]
        public AttachIndex AttachIndex
        {
            get { return attachIndex; }
            set { attachIndex = value; }
        }
    }

    /// <summary>
    /// The enum is written as the XML attribute value using the member's name, so the file holds a
    /// single letter such as j.
    /// </summary>
    public class Version73
    {
        private Enum73Versions value;

        [XmlAttribute(AttributeName = "value")]
        public Enum73Versions Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    /// <summary>
    /// This stores the attach choice as a one-letter value attribute: a, y or n.
    /// </summary>
    public class Attach
    {
        private Enum73Standard value;

        [XmlAttribute(AttributeName = "value")]
        public Enum73Standard Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    /// <summary>
    /// This stores the mail format as a one-letter value attribute drawn from
    /// Enum73MailFormatMessage.
    /// </summary>
    public class Format
    {
        private Enum73MailFormatMessage value;

        [XmlAttribute(AttributeName = "value")]
        public Enum73MailFormatMessage Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    /// <summary>
    /// This stores the reserve choice as a one-letter value attribute, just like Attach.
    /// </summary>
    public class Reserve
    {
        private Enum73Standard value;

        [XmlAttribute(AttributeName = "value")]
        public Enum73Standard Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    /// <summary>
    /// This stores the unreserve choice as a one-letter value attribute, separate from Reserve.
    /// </summary>
    public class Unreserve
    {
        private Enum73Standard value;

        [XmlAttribute(AttributeName = "value")]
        public Enum73Standard Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    /// <summary>
    /// This stores the attach-index choice as a one-letter value attribute, separate from Attach.
    /// </summary>
    public class AttachIndex
    {
        private Enum73Standard value;

        [XmlAttribute(AttributeName = "value")]
        public Enum73Standard Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    /// <summary>
    /// LastLogin is an attribute on the Users element, and each user is a repeated User child
    /// element. There is no constructor, so both start as null.
    /// </summary>
    public class Users
    {
        private string lastLogin;
        private List<User> user;

        [XmlAttribute(AttributeName = "lastLogin", DataType = "string")]
        public string LastLogin { get { return lastLogin; } set { lastLogin = value; } }

        [XmlElement("User")]
        public List<User> User { get { return user; } set { user = value; } }
    }

    /// <summary>
    /// The three name attributes together form the lookup key used by the path and object methods.
    /// They default to empty strings, so an entry missing an attribute still compares without a
    /// null.
    /// </summary>
    public class UserPath
    {
        private string usrName = "";
        private string srvName = "";
        private string dbName = "";
        private Paths path;
        private Objects obj;

        /// <summary>
        /// Creating both children means Path.Value and Object.Value can be assigned without a null
        /// check.
        /// </summary>
        public UserPath()
        {
            path = new Paths();
            obj = new Objects();
        }

        [XmlAttribute(AttributeName = "usrname", DataType = "string")]
        public string UsrName { get { return usrName; } set { usrName = value; } }

        [XmlAttribute(AttributeName = "srvname", DataType = "string")]
        public string SrvName { get { return srvName; } set { srvName = value; } }

        [XmlAttribute(AttributeName = "dbname", DataType = "string")]
        public string DBName { get { return dbName; } set { dbName = value; } }

        [XmlElement("Path")]
        public Paths Path { get { return path; } set { path = value; } }

        [XmlElement("Object")]
        public Objects Object { get { return obj; } set { obj = value; } }
    }

    /// <summary>
    /// The value defaults to an empty string, so an entry created only for an object returns an
    /// empty path rather than null.
    /// </summary>
    public class Paths
    {
        [XmlAttribute(AttributeName = "value", DataType = "string")]
        public string Value { get { return value; } set { this.value = value; } }

        string value = "";
    }

    /// <summary>
    /// The value defaults to an empty string, so an entry created only for a path returns an empty
    /// object rather than null.
    /// </summary>
    public class Objects
    {
        [XmlAttribute(AttributeName = "value", DataType = "string")]
        public string Value { get { return value; } set { this.value = value; } }

        string value = "";
    }

    public class Database
    {
        private string name;
        private DateTime date;

        /// <summary>
        /// XmlSerializer uses this constructor, and the date attribute then fills Date. The other
        /// constructor stamps the current time.
        /// </summary>
        public Database() { }

        public Database(string name)
        {
            this.name = name;
            this.date = DateTime.Now;
        }

        [XmlAttribute(AttributeName = "name", DataType = "string")]
        public string Name { get { return name; } set { name = value; } }

        /// <summary>
        /// The date is written as an XML dateTime attribute.
        /// </summary>
        [XmlAttribute(AttributeName = "date")]
        public DateTime Date { get { return date; } set { date = value; } }
    }

    public class Server
    {
        private string name;
        private string database;
        private bool sso;
        private Office office;
        private bool localConfig;

        /// <summary>
        /// The parameterless constructor used by XmlSerializer leaves office null. That is why the
        /// Configuration73 update methods create an Office when one is missing. The other two
        /// constructors always create one.
        /// </summary>
        public Server() { }

        /// <summary>
        /// This two-argument form is the same as passing sso false to the constructor below.
        /// </summary>
        public Server(string name, string database)
        {
            this.name = name;
            this.database = database;
            this.sso = false;
            office = new Office();
        }
        public Server(string name, string database, bool sso)
        {
            this.name = name;
            this.database = database;
            this.sso = sso;
            office = new Office();
        }

        [XmlAttribute(AttributeName = "name", DataType = "string")]
        public string Name { get { return name; } set { name = value; } }

        [XmlAttribute(AttributeName = "database", DataType = "string")]
        public string Database { get { return database; } set { database = value; } }

        [XmlAttribute(AttributeName = "sso", DataType = "boolean")]
        public bool SSO { get { return sso; } set { sso = value; } }

        /// <summary>
        /// Only the name is returned, so list displays show two databases on the same server
        /// identically.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// LocalConfig is written as a child element, not an attribute, and reads back as false
        /// when it is absent.
        /// </summary>
        [XmlElement("localConfig")]
        public bool LocalConfig
        {
            get { return localConfig; }
            set { localConfig = value; }
        }

        /// <summary>
        /// The Office element holds the per-server default actions. It may be absent for servers
        /// added through the parameterless constructor.
        /// </summary>
        [XmlElement("Office")]
        public Office Office { get { return office; } set { office = value; } }
    }

    /// <summary>
    /// Every field defaults to an empty string, so a new User and missing attributes read back as
    /// empty rather than null. GetLastUserInfo returns such a User when it finds no match.
    /// </summary>
    public class User
    {
        string langue = "";
        string name = "";
        string lastServ = "";
        string dbName = "";

        [XmlAttribute(AttributeName = "langue", DataType = "string")]
        public string Langue { get { return langue; } set { langue = value; } }

        [XmlAttribute(AttributeName = "name", DataType = "string")]
        public string Name { get { return name; } set { name = value; } }

        [XmlAttribute(AttributeName = "lastsrv", DataType = "string")]
        public string LastServ { get { return lastServ; } set { lastServ = value; } }

        [XmlAttribute(AttributeName = "dbname", DataType = "string")]
        public string DbName { get { return dbName; } set { dbName = value; } }
    }
}
