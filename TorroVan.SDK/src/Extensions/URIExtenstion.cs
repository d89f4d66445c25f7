/*
 * Extracts parts of TorroVan URIs by searching the URI text for the markers "/idx/", "/dcobject/"
 * and "?id=". IsTorroVanURIProtocol instead parses the query-string form with its database, lang,
 * oid and vid keys. Most getters catch any exception caused by a missing marker and return an
 * empty string. GetObjectID returns null instead of an empty string.
 */
using System;
using TorroVan.Messages;

namespace TorroVan.SDK.Extensions
{
	/// <summary>
	/// URI info (Doesn't work for the DCFile, only for the DCObject and the DCDatabase)
	/// </summary>
	public static class URIExtenstion
	{
		//torrovan://203.0.113.10:8080/server/idx/database/dcobject/fr/
		public static string GetServerName(this Uri uri)
		{
			try
			{
				string truncUri = uri.ToString().Substring(uri.Scheme.Length + 3);
				string serverTrunc = truncUri.Substring(0, truncUri.LastIndexOf("/idx/"));

				return serverTrunc;
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		public static string GetServerAddress(this Uri uri)
		{
			try
			{
				// The scheme is kept and the text before "/idx/" is parsed again as a Uri, so the
				// result comes back in Uri's normalized string form.
				Uri fullServer = new Uri(uri.ToString().Substring(0, uri.ToString().LastIndexOf("/idx/")));
				return fullServer.ToString();

			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		//torrovan://203.0.113.10:8080/server/idx/database/dcobject/fr/
		public static string GetDatabaseName(this Uri uri)
		{
			try
			{
				// Adding 5 skips "/idx/" itself. The database is the segment up to the next '/',
				// "database" in the sample. With no following '/', IndexOf gives -1, Substring
				// throws, and the catch returns an empty string.
				string idxTrunc = uri.ToString().Substring(uri.ToString().LastIndexOf("/idx/") + 5);
				string databaseName = idxTrunc.Substring(0, idxTrunc.IndexOf('/'));

				return databaseName;
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		//torrovan://203.0.113.10:8080/server/idx/database/dcobject/fr/?id=ORDER1000000
		public static MCode GetObjectID(this Uri uri)
		{
			if (uri.ToString().LastIndexOf("?id=") != -1)
			{
				// Adding 4 skips "?id=". Everything after it, including any later query text,
				// becomes the code, which is "ORDER1000000" in the sample.
				string objectId = uri.ToString().Substring(uri.ToString().LastIndexOf("?id=") + 4);
				if (!objectId.Equals(string.Empty))
				{
					return new MCode(objectId);
				}
			}

			return null;
		}

		public static string DatabaseLanguage(this Uri uri)
		{
			try
			{
				// Takes the segment just after "/dcobject/". The sample returns "fr". The string
				// needs a '/' after the language.
				string dcObjectTrunc = uri.ToString().Substring(uri.ToString().LastIndexOf("/dcobject/")).Substring(10);
				string language = dcObjectTrunc.Substring(0, dcObjectTrunc.IndexOf('/'));

				return language;
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Check if the uri is a TorroVan URI Protocol
		/// </summary>
		/// <param name="uri">Uri to test</param>
		/// <param name="server">Server</param>
		/// <param name="database">Database</param>
		/// <param name="language">Language</param>
		/// <param name="objectID">Object ID</param>
		/// <param name="versionID">Version ID</param>
		/// <returns>True if the Uri is a TorroVan URI Protocol</returns>
		public static bool IsTorroVanURIProtocol(this Uri uri, out string server, out string database, out string language, out string objectID, out string versionID)
		{
			server = string.Empty;
			database = string.Empty;
			language = string.Empty;
			objectID = string.Empty;
			versionID = string.Empty;
			
			if (uri.Scheme.ToLower().Equals("torrovan"))
			{
				// The server is the authority plus the path, with a single trailing slash removed.
				server = uri.Authority + uri.AbsolutePath;
				if (server.EndsWith("/"))
				{
					server = server.Remove(server.Length - 1, 1);
				}
				
				// The leading '?' is dropped before the query is split on '&'.
				string query = uri.Query.Length > 0 ? uri.Query.Remove(0, 1) : string.Empty;
				if (!string.IsNullOrEmpty(query))
				{
					string[] keys = query.Split(new string[] { "&" }, StringSplitOptions.None);
					// Only a query with exactly four pairs is read. Unknown names are ignored, and
					// each pair needs an '=' for keyValue[1] to exist.
					if (keys != null && keys.Length == 4)
					{
						foreach (string key in keys)
						{
							string[] keyValue = key.Split(new string[] { "=" }, StringSplitOptions.None);
							switch (keyValue[0])
							{
								case "database":
									database = keyValue[1];
									break;
								case "lang":
									language = keyValue[1];
									break;
								case "oid":
									objectID = keyValue[1];
									break;
								case "vid":
									versionID = keyValue[1];
									break;
							}
						}

						// All four values must be non-empty, and a repeated key keeps its last
						// value.
						if(!string.IsNullOrEmpty(database) && !string.IsNullOrEmpty(language) && !string.IsNullOrEmpty(objectID) && !string.IsNullOrEmpty(versionID) )
						{
							return true;
						}
					}
				}
			}
			return false;
		}

	}
}
