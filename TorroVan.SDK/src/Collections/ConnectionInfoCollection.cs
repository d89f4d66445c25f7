using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

using TorroVan.SDK.EventHandling;
using TorroVan.SDK.ExceptionHandling;
using TorroVan.SDK.Tools;
using TorroVan.SDK.Extensions;

namespace TorroVan.SDK.Collections
{
	/// <summary>
	/// Provides a collection of connection informations.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
	public class ConnectionInfoCollection : IContextCollection<ConnectionInfo, ConnectionInfo>
	{
		/// <summary>
		/// The mutex is named machine-wide, so every process of this client on the machine shares
		/// it and serialises its reads and writes of the settings file.
		/// </summary>
		private const string CONFIG_FILE_MUTEX_NAME = "E388B14E-FC5D-4DC0-BBDF-D1BA30CCBFB7";
		/// <summary>
		/// Created unowned; Save and Load take it through MutexExtension and release it only when
		/// alreadyMut came back false, so a nested Save inside Load does not release the lock Load
		/// still holds.
		/// </summary>
		static readonly Mutex configFileMutex = new Mutex(false, CONFIG_FILE_MUTEX_NAME);
		
		// =============================================================
		#region Members and Accessors
		private string _key;
		/// <summary>
		/// Null until Load assigns it, and null again after Flush; most members read it without a
		/// check and throw NullReferenceException in that state.
		/// </summary>
		private IList<ConnectionInfo> _Values;

		private string FileName
		{
			get
			{
				return ConnectionInfoCollection.LocalConfigurationFileName;
			}
		}

		private static string LocalConfigurationFileName
		{
			get
			{
				// Per-user roaming settings file, for example under ApplicationData as
				// TorroVan\configuration.xml; Save creates the folder when it is missing.
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TorroVan\\configuration.xml");
			}
		}

		private string Old74FileName
		{
			get
			{
				// Relative name inside the isolated storage returned by IsolateStorageHelper,
				// built from the key passed to Load, for example key "abc" gives
				// "abc.Connections.xml".
				return this._key + ".Connections.xml";
			}
		}

		private string Old73FileName
		{
			get
			{
				// Older settings file in the same folder as the current one; after a successful
				// import it is renamed with an ".old" suffix so the import runs once.
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TorroVan\\config.xml");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether connector saves the collection after each added item.
		/// </summary>
		/// <remarks>
		/// By default is <see langword="true"/>.
		/// </remarks>
		public bool SaveAfterAdding { get; set; }

		/// <summary>
		/// Gets the connection whose key is equal to key.
		/// </summary>
		/// <value>The connection whose key is equal to key.</value>
		/// <param name="key">The connection key of the connection to get.</param>
		public ConnectionInfo this[string key]
		{
			get 
			{
				if ( key == null )
					throw new ArgumentNullException("key");
				
				if ( this.TryGetValue(key, out ConnectionInfo item) )
					return item;

				throw new ConnectionInfoNotFoundException();
			}
		}

		/// <summary>
		/// Gets an enumerable collection that contains the connections in the collection.
		/// </summary>
		/// <value>An enumerable collection that contains the connections in the collection</value>
		public IList<ConnectionInfo> Values
		{
			get
			{
				return this._Values;
			}
		}

		/// <summary>
		/// Gets the number of connections actually contained in the collection.
		/// </summary>
		/// <value>The number of connections actually contained in the collection.</value>
		public int Count
		{
			get { return this._Values.Count; }
		}

		/// <summary>
		/// Private so that instances come only from Load, which fills _Values; a null or empty key
		/// is rejected because it names the isolated-storage file.
		/// </summary>
		private ConnectionInfoCollection(string key)
		{
			if ( string.IsNullOrEmpty(key) )
				throw new ArgumentNullException("key");
			
			this._key = key;
			// Add, Update and Remove write the file after each change while this stays true; set
			// it to false to batch changes and call Save once.
			this.SaveAfterAdding = true;
		}
		#endregion
		// =============================================================
		#region Events
		/// <summary>Fires when an item is added to the collection.</summary>
		public event EventHandler<EventArgs<ConnectionInfo>> ItemAdded;

		/// <summary>Raises the <see cref="ItemAdded"/> event.</summary>
		/// <param name="e">The event data.</param>
		private void OnItemAdded(EventArgs<ConnectionInfo> e)
		{
			ItemAdded?.Invoke(this, e);
		}
		
		/// <summary>Fires when an item is updated in the collection.</summary>
		public event EventHandler<EventArgs<ConnectionInfo>> ItemUpdated;

		/// <summary>Raises the <see cref="ItemUpdated"/> event.</summary>
		/// <param name="e">The event data.</param>
		private void OnItemUpdated(EventArgs<ConnectionInfo> e)
		{
			ItemUpdated?.Invoke(this, e);
		}
		
		/// <summary>Fires when an item is removed the collection.</summary>
		public event EventHandler<EventArgs<string>> ItemRemoved;

		/// <summary>Raises the <see cref="ItemRemoved"/> event.</summary>
		/// <param name="e">The event data.</param>
		private void OnItemRemoved(EventArgs<string> e)
		{
			ItemRemoved?.Invoke(this, e);
		}
		#endregion
		// =============================================================
		#region Connection settings
		/// <summary>
		/// Sets the specified connection as last connection
		/// </summary>
		/// <param name="key">The key of connection to set as last connection</param>
		public void SetLastConnection(string key)
		{
			// Exactly one entry ends up flagged, or none when no ID matches; the whole list is
			// then written so the flag survives restarts.
			foreach(ConnectionInfo conn in this._Values)
			{
				// Compares against _id, the backing field, while the lookup methods compare ID.
				if ( conn._id.Equals(key) )
					conn.LastConnection = true;
				else
					conn.LastConnection = false;
			}
			this.Save();
		}

		/// <summary>
		/// Gets the connection identified by this key and that has been identified as
		/// last connection.
		/// </summary>
		/// <returns>The last connection</returns>
		public ConnectionInfo GetLastConnection()
		{
			ConnectionInfo conn = null;
			
			try
			{
				// First throws when nothing is flagged or the list is null; the catch turns both
				// cases into a null result.
				conn = this._Values.First(s => s.LastConnection);
			}
			catch(Exception)
			{

			}
			
			return conn;
		}

		/// <summary>
		/// Sets the specified connection as startup connection
		/// </summary>
		/// <param name="key">The key of connection to set as startup connection</param>
		public void SetStartupConnection(string key)
		{
			// Same single-flag rule as SetLastConnection, applied to ConnectOnStartup.
			foreach( ConnectionInfo conn in this._Values )
			{
				if ( conn._id.Equals(key) )
					conn.ConnectOnStartup = true;
				else
					conn.ConnectOnStartup = false;
			}
			this.Save();
		}

		/// <summary>
		/// Gets the connection identified by this key and that has been identified as
		/// connect on startup connection.
		/// </summary>
		/// <returns>The startup connection</returns>
		public ConnectionInfo GetStartupConnection()
		{
			ConnectionInfo conn = null; 
			if ( this._Values != null )
			{
				conn = this._Values.FirstOrDefault(s => s.ConnectOnStartup);
			}
			return conn;
		}
		#endregion
		// =============================================================
		#region Manager
		/// <summary>
		/// Save the collection as XML into a configuration file
		/// </summary>
		public void Save()
		{
			bool alreadyMut = false;
			// alreadyMut reports whether this thread already held the mutex, for example when Save
			// runs inside Load; in that case the outer caller keeps ownership and releases it.
			MutexExtension.CustomAllocateMutex(ConnectionInfoCollection.configFileMutex, out alreadyMut);
			try
			{
			if ( !Directory.Exists(Path.GetDirectoryName(this.FileName)) )
			{
				Directory.CreateDirectory(Path.GetDirectoryName(this.FileName));
			}

			// The serializer is built from the runtime type of _Values, so the file's root element
			// follows whatever list type was last assigned.
			XmlSerializer xs = new XmlSerializer(this._Values.GetType());
			// File.CreateText truncates an existing file, so the whole list is always rewritten
			// rather than merged.
			TextWriter writer = File.CreateText(this.FileName);
			xs.Serialize(writer, this._Values);
			writer.Flush();
			writer.Close();
			}
			finally
			{
				if ( !alreadyMut )
					MutexExtension.CustomReleaseMutex(ConnectionInfoCollection.configFileMutex);
			}
		}

		/// <summary>
		/// Load the collection into a XML configuration file and returns it.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public static ConnectionInfoCollection Load(string key)
		{
			var resultstring = string.Empty;
			IsolateStorageHelper iso;
			Stream stream;
			var result = new ConnectionInfoCollection(key);

			iso = IsolateStorageHelper.GetByUserAndMachine();
			bool alreadyMut = false;
			// Held across migration, cleanup and the final read so that no other process can write
			// the file in between.
			MutexExtension.CustomAllocateMutex(ConnectionInfoCollection.configFileMutex, out alreadyMut);
			try
			{
			// 
			// Define a standard location to store the XML configuration file
			// Copy data from old configurations file
			// 
			if ( !File.Exists(result.FileName) )
			{
				// 
				// data from file X.Connections.xml
				if ( iso.FileExists(result.Old74FileName) )
				{
					if ( !File.Exists(result.FileName) )
					{
						Stream oldFileStream = iso.OpenFile(result.Old74FileName);
						StreamReader reader = new StreamReader(oldFileStream);
						string oldContent = reader.ReadToEnd();
						// The old content is copied verbatim and is converted by the cleanup pass
						// below.
						Directory.CreateDirectory(Path.GetDirectoryName(result.FileName));
						File.WriteAllText(result.FileName, oldContent);
						reader.Close();
						oldFileStream.Close();
						reader.Dispose();
						oldFileStream.Dispose();
					}
					// 
					// Rename old file
					iso.RenameFile(result.Old74FileName, result.Old74FileName + ".old");
				}
				// 
				// data from file config.xml (this file is in ApplicationData)
				else if ( File.Exists(result.Old73FileName) )
				{
					// The older file needs conversion field by field, so the list is built in
					// memory and then written with Save.
					result._Values = new List<ConnectionInfo>();
					try
					{
						List<Server> server = Configuration73.GetServer();
						if ( server != null && server.Count > 0 )
						{
							foreach ( Server config in server )
							{
								ConnectionInfo info = new ConnectionInfo();
								info.ServerUrl = new Uri(config.Name).ToString();
								info.Mode = config.SSO ? ConnectionMode.Spnego : ConnectionMode.Normal;
								info.DatabaseName = config.Database;
								info.LocalConfig = config.LocalConfig;
								info.Version = ConvertFrom73(config.Office.DefaultActions.Version.Value);
								info.Reserve = ConvertFrom73(config.Office.DefaultActions.Reserve.Value);
								info.MailFormat = ConvertFrom73(config.Office.DefaultActions.Format.Value);
								info.Unreserve = ConvertFrom73(config.Office.DefaultActions.Unreserve.Value);
								info.Attachment = ConvertFrom73(config.Office.DefaultActions.Attach.Value);
								info.AttachmentIndex = ConvertFrom73(config.Office.DefaultActions.AttachIndex.Value);
								result._Values.Add(info);
							}
							// Renamed only when at least one server was read, so an empty or
							// unreadable old file is retried on the next Load.
							File.Move(result.Old73FileName, result.Old73FileName + ".old");
						}
						result.Save();
					}
					catch ( Exception )
					{
					}
				}
			}
			// at this step, clean up the entries of the configuration file
			if ( File.Exists(result.FileName) )
			{
				IList<ConnectionInfo> listOfConnectionInfo = new List<ConnectionInfo>();

				var configFileStream = File.Open(result.FileName, FileMode.Open);
				var reader = new StreamReader(configFileStream);
				resultstring = reader.ReadToEnd();
				//
				// replace <SSO>true</SSO> with <Mode>Spnego</Mode> and
				//         <SSO>false</SSO> with <Mode>Normal</Mode>
				resultstring = resultstring.Replace("<SSO>true</SSO>", "<Mode>Spnego</Mode>").Replace("<SSO>false</SSO>", "<Mode>Normal</Mode>");
				reader.Close();
				configFileStream.Close();
				reader.Dispose();
				configFileStream.Dispose();

				// deserialization
				listOfConnectionInfo = SerializationHelper.DeserializeStringToObject<List<ConnectionInfo>>(resultstring);
				// A null result means the text could not be deserialised, and the file is then
				// left untouched.
				if ( listOfConnectionInfo == null )
				{
					result._Values = new List<ConnectionInfo>();
				}
				else if ( listOfConnectionInfo.Count > 0 )
				{
					IList<ConnectionInfo> cleanedConnections = new List<ConnectionInfo>();

					foreach ( ConnectionInfo connex in listOfConnectionInfo )
					{
						if ( connex.ServerUrl.EndsWith("/") )
						{
							string server = connex.ServerUrl.Remove(connex.ServerUrl.Length - 1, 1);
							// Server comparison ignores case but database comparison does not,
							// matching FindConnectionInfoInLocalConfiguration.
							if ( !listOfConnectionInfo.Any(c => string.Compare(c.ServerUrl, server, true, System.Globalization.CultureInfo.InvariantCulture) == 0 && string.Compare(c.DatabaseName, connex.DatabaseName, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
								&& Uri.IsWellFormedUriString(server, UriKind.Absolute) && !string.IsNullOrEmpty(connex.DatabaseName) )
							{
								connex.ServerUrl = new Uri(server).ToString();
								cleanedConnections.Add(connex);
							}
						}
						else if ( Uri.IsWellFormedUriString(connex.ServerUrl, UriKind.Absolute) && !string.IsNullOrEmpty(connex.DatabaseName) )
						{
							connex.ServerUrl = new Uri(connex.ServerUrl).ToString();
							cleanedConnections.Add(connex);
						}
					}
					result._Values = cleanedConnections;
					// The cleaned list is written back before it is read again below, so the file
					// on disk always matches what is returned.
					result.Save();
				}
			}
			// at this step, fullfil result with configuration file
			if ( File.Exists(result.FileName) )
			{
				stream = File.Open(result.FileName, FileMode.Open);
				StreamReader reader = new StreamReader(stream);
				resultstring = reader.ReadToEnd();
				reader.Close();
				stream.Close();
				reader.Dispose();
				stream.Dispose();

				// The final list is reread from the file; if deserialising fails an empty list is
				// used instead.
				result._Values = SerializationHelper.DeserializeStringToObject<List<ConnectionInfo>>(resultstring) ?? new List<ConnectionInfo>();
			}
			else
			{
				result._Values = new List<ConnectionInfo>();
			}
			}
			finally
			{
				if ( !alreadyMut )
					MutexExtension.CustomReleaseMutex(ConnectionInfoCollection.configFileMutex);
			}
			return result;
		}

		/// <summary>
		/// Find all connection information among the local configuration file for a given
		/// server and database.
		/// </summary>
		public static ConnectionInfo FindConnectionInfoInLocalConfiguration(string url, string database)
		{
			if ( url == null )
				throw new ArgumentNullException("url");
			if ( database == null )
				throw new ArgumentNullException("database");
			// Empty rather than null yields null instead of an exception, unlike the database
			// argument.
			if ( string.IsNullOrEmpty(url) )
				return null;

			if ( url.EndsWith("/") )
				url = url.Substring(0, url.Length - 1);

			ConnectionInfo result = null;
			// Reads the file directly without the mutex and without any instance.
			if ( File.Exists(ConnectionInfoCollection.LocalConfigurationFileName) )
			{
				string resultstring = string.Empty;
				using ( Stream stream = File.Open(ConnectionInfoCollection.LocalConfigurationFileName, FileMode.Open) )
				{
					using ( StreamReader reader = new StreamReader(stream) )
					{
						resultstring = reader.ReadToEnd();
					}
				}
				if ( !string.IsNullOrEmpty(resultstring) )
				{
					result = SerializationHelper.DeserializeStringToObject<List<ConnectionInfo>>(resultstring)
						.FirstOrDefault(c => string.Compare(c.ServerUrl.EndsWith("/") ? c.ServerUrl.Substring(0, c.ServerUrl.Length - 1) : c.ServerUrl, url, true, System.Globalization.CultureInfo.InvariantCulture) == 0
							&& string.Compare(c.DatabaseName, database, false, System.Globalization.CultureInfo.InvariantCulture) == 0);
				}
			}
			return result;
		}

		#endregion
		// =============================================================
		#region IContextCollection<ConnectionInfo> Members
		/// <summary>
		/// Gets the connection associated with the specified key.
		/// </summary>
		/// <param name="key">The key of the connection to get.</param>
		/// <param name="value">When this method returns, contains the connection associated with the specified key, if the key is found; otherwise, <see langword="null"/>.</param>
		/// <returns><see langword="true"/> if the connection containing the specified key is found; otherwise, <see langword="false"/>.</returns>
		public bool TryGetValue(string key, out ConnectionInfo value)
		{
			if ( string.IsNullOrEmpty(key) )
				throw new ArgumentNullException("key");

			value = null;
			
			foreach( ConnectionInfo f in this._Values )
			{
				// Ordinal, case-sensitive ID match; the first hit wins.
				if ( f.ID == key )
				{
					value = f;
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Gets the session information associated with the specified server address and database name.
		/// </summary>
		/// <param name="serverAddress">The server address of the connection to get.</param>
		/// <param name="databaseName">The database name of the connection to get.</param>
		/// <param name="value">When this method returns, contains the connection information associated with the specified server address and database name, if the key and value are found; otherwise, <see langword="null"/>.</param>
		/// <returns><see langword="true"/> if the connection information containing the specified server address and database name is found; otherwise, <see langword="false"/>.</returns>
		public bool TryGetValue(string serverAddress, string databaseName, out ConnectionInfo value)
		{
			if ( string.IsNullOrEmpty(serverAddress) )
				throw new ArgumentNullException("serverAddress");
			if ( string.IsNullOrEmpty(databaseName) )
				throw new ArgumentNullException("databaseName");

			value = null;
			var res = from conn in this._Values
					  where (conn.ServerUrl.ToLower().Equals(serverAddress.ToLower())
							|| conn.ServerUrl.ToLower().Equals(serverAddress.ToLower().Insert(serverAddress.Length, "/"))
							|| conn.ServerUrl.Insert(conn.ServerUrl.Length, "/").ToLower().Equals(serverAddress.ToLower()))
							&& conn.DatabaseName.ToLower().Equals(databaseName.ToLower())
					  select conn;

			if ( res.Count() > 0 )
			{
				value = res.First();
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the session information associated with the specified Session reference.
		/// </summary>
		/// <param name="SessionRef">The Session reference of the connection to get.</param>
		/// <param name="value">When this method returns, contains the connection information associated with the specified Session reference, if the key and value are found; otherwise, <see langword="null"/>.</param>
		/// <returns><see langword="true"/> if the connection information containing the specified Session reference is found; otherwise, <see langword="false"/>.</returns>
		public bool TryGetValue(Session SessionRef, out ConnectionInfo value)
		{
			if ( SessionRef == null || SessionRef.Database == null || SessionRef.Database.Server == null )
			{
				value = null;
				return false;
			}

			// Looks up by the session's server URL and database name rather than by ID.
			return TryGetValue(SessionRef.Database.Server.Url.ToString(), SessionRef.Database.Name, out value);
		}

		/// <summary>
		/// Determines whether the collection contains an element with the specified key.
		/// </summary>
		/// <param name="key">The key to locate in the collection.</param>
		/// <returns><see langword="true"/> if the collection contains an element with the key; otherwise, <see langword="false"/>.</returns>
		public bool ContainsKey(string key)
		{
			if ( string.IsNullOrEmpty(key) )
				throw new ArgumentNullException("key");

			if ( this._Values.Where(conn => conn.ID == key).Count() > 0 )
				return true;
			else
				return false;
		}

		/// <summary>
		/// Determines whether the collection contains an element with the specified server url and database name.
		/// </summary>
		/// <param name="serverUrl">The server url to locate in the collection.</param>
		/// <param name="databaseName">The database name to locate in the collection.</param>
		/// <returns><see langword="true"/> if the collection contains an element with the server url and database name; otherwise, <see langword="false"/>.</returns>
		public bool ContainsConnection(string serverUrl, string databaseName)
		{
			if ( string.IsNullOrEmpty(serverUrl) )
				throw new ArgumentNullException("serverUrl");
			if ( string.IsNullOrEmpty(databaseName) )
				throw new ArgumentNullException("databaseName");

			if ( this._Values.Where(conn => (conn.ServerUrl.ToLower().Equals(serverUrl.ToLower())
							|| conn.ServerUrl.ToLower().Equals(serverUrl.ToLower().Insert(serverUrl.Length, "/"))
							|| conn.ServerUrl.Insert(conn.ServerUrl.Length, "/").ToLower().Equals(serverUrl.ToLower()))
							&& conn.DatabaseName.ToLower().Equals(databaseName.ToLower())).Count() > 0 )
				return true;
			else
				return false;
		}

		/// <summary>
		/// Searches for the specified key and returns the index of the first occurrence within the entire collection.
		/// </summary>
		/// <param name="key">The key to locate in the collection.</param>
		/// <returns>The zero-based index of the first occurrence of <paramref name="key"/> within the entire collection.</returns>
		/// <exception cref="ItemNotFoundException">No element has the specified key.</exception>
		public int IndexOf(string key)
		{
			if ( string.IsNullOrEmpty(key) )
				throw new ArgumentNullException("key");

			for ( int i = 0; i < this._Values.Count; i++ )
			{
				if ( this.Values[i].ID == key )
				{
					return i;
				}
			}
			throw new ItemNotFoundException();
		}
		
		/// <summary>
		/// Searches for the specified ConnectionInfo and returns the index of the first occurrence within the entire collection.
		/// </summary>
		/// <param name="value">The value to locate in the collection.</param>
		/// <returns>The zero-based index of the first occurrence of <paramref name="value"/> within the entire collection.</returns>
		/// <exception cref="ItemNotFoundException">No element has the ID of <paramref name="value"/>.</exception>
		public int IndexOf(ConnectionInfo value)
		{
			if ( value == null )
				throw new ArgumentNullException("value");

			for ( int i = 0; i < this._Values.Count; i++ )
			{
				if ( this.Values[i].ID == value.ID )
				{
					return i;
				}
			}
			throw new ItemNotFoundException();
		}

		/// <summary>
		/// Adds a connection to the collection.
		/// </summary>
		/// <param name="newServerUrl">The server url to add.</param>
		/// <param name="newDatabaseName">The database name to add.</param>
		/// <param name="mode">The mode of connection.</param>
		/// <param name="connectOnStartup">True if connector shoud connect on startup automatically, otherwise False.</param>
		/// <returns><see langword="true"/> if the connection is added to the collection, otherwise <see langword="false"/>.</returns>
		public bool Add(string newServerUrl, string newDatabaseName, ConnectionMode mode, bool connectOnStartup)
		{
			return this.Add(new ConnectionInfo
							 {
								 ServerUrl = new Uri(newServerUrl).ToString(),
								 DatabaseName = newDatabaseName,
								 Mode = mode,
								 ConnectOnStartup = connectOnStartup
							 });
		}
		
		/// <summary>
		/// Adds a connection info to the collection.
		/// </summary>
		/// <param name="value">The connection info to add.</param>
		/// <returns><see langword="true"/> if the connection info is added to the collection, otherwise <see langword="false"/>.</returns>
		public bool Add(ConnectionInfo value)
		{
			if ( value == null )
				throw new ArgumentNullException("value");

			// Duplicate checks throw instead of returning false; only failures after insertion map
			// to false.
			if ( this.ContainsKey(value.ID) )
				throw new ItemAlreadyExistsInCollectionException("ConnectionInfo ID already in the collection");
			if ( this.ContainsConnection(value.ServerUrl, value.DatabaseName) )
				throw new ItemAlreadyExistsInCollectionException("ConnectionInfo pair server url/database name already in the collection");

			try
			{
				// If Save fails the item stays in memory while the method returns false, and no
				// event is raised.
				this._Values.Add(value);
				if ( this.SaveAfterAdding )
					this.Save();
				
				// firing item added event.
				this.OnItemAdded(new EventArgs<ConnectionInfo>(value));

				return true;
			}
			catch ( Exception )
			{
				return false;
			}
		}
		
		/// <summary>
		/// Update an existing connection info.
		/// </summary>
		/// <param name="value">The connection info updated to add to the collection in replacement of the existing.</param>
		/// <returns><see langword="true"/> if the connection info is updated, otherwise <see langword="false"/>.</returns>
		public bool Update(ConnectionInfo value)
		{
			try
			{
				// Matches by ID, so value replaces the stored instance entirely; an unknown ID
				// makes IndexOf throw, and this method then returns false.
				int i = this.IndexOf(value);
				this._Values[i] = value;
				if ( this.SaveAfterAdding )
					this.Save();
				
				// firing item updated event.
				this.OnItemUpdated(new EventArgs<ConnectionInfo>(value));

				return true;
			}
			catch ( Exception )
			{
				return false;
			}
		}

		/// <summary>
		/// Removes the element with the specified key from the collection.
		/// </summary>
		/// <param name="key">The key of the element to remove.</param>
		/// <returns><see langword="true"/> if the element is successfully removed; otherwise, <see langword="false"/>.</returns>
		public bool Remove(string key)
		{
			// Outside the try, so an unknown key propagates ItemNotFoundException rather than
			// returning false.
			int idx = this.IndexOf(key);
			try
			{
				this._Values.RemoveAt(idx);
				if ( this.SaveAfterAdding )
					this.Save();
				
				// firing item removed event.
				this.OnItemRemoved(new EventArgs<string>(key));

				return true;
			}
			catch ( Exception )
			{
				return false;
			}
		}

		/// <summary>
		/// Clear all values contained in <see cref="ConnectionInfoCollection"/>.
		/// </summary>
		public void Flush()
		{
			if ( this._Values != null )
			{
				this._Values.Clear();
				// After this the instance cannot be used until a new Load; the file on disk is not
				// touched.
				this._Values = null;
			}
		}
		#endregion
		// =============================================================
		#region Convert indicator from version 7.3
		private static VersionOptions ConvertFrom73(Enum73Versions version)
		{
			switch ( version )
			{
				case Enum73Versions.a: return VersionOptions.Ask;
				case Enum73Versions.i: return VersionOptions.Minor;
				case Enum73Versions.j: return VersionOptions.Major;
				case Enum73Versions.b: return VersionOptions.Branch;
				case Enum73Versions.r: return VersionOptions.Root;
				case Enum73Versions.t: return VersionOptions.Translation;
			}
			// Values not listed fall back to Ask, the interactive default.
			return VersionOptions.Ask;
		}
		private static StandardOptions ConvertFrom73(Enum73Standard standard)
		{
			switch ( standard )
			{
				case Enum73Standard.a: return StandardOptions.Ask;
				case Enum73Standard.y: return StandardOptions.Yes;
				case Enum73Standard.n: return StandardOptions.No;
			}
			return StandardOptions.Ask;
		}
		private static MailFormatOptions ConvertFrom73(Enum73MailFormatMessage message)
		{
			switch ( message )
			{
				case Enum73MailFormatMessage.a: return MailFormatOptions.Ask;
				case Enum73MailFormatMessage.m: return MailFormatOptions.Msg;
				case Enum73MailFormatMessage.e: return MailFormatOptions.Eml;
				case Enum73MailFormatMessage.b: return MailFormatOptions.Body;
				case Enum73MailFormatMessage.s: return MailFormatOptions.Split;
			}
			return MailFormatOptions.Ask;
		}
		#endregion
	}
}
