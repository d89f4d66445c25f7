/*
 * Connects a remote share on Windows for the lifetime of the object. The constructor fills a
 * native resource record with the remote name and calls WNetAddConnection2. A nonzero result
 * throws a Win32Exception carrying that code, and success sets _connected. Dispose cancels the
 * connection only when that flag is set, so it does nothing off Windows or after a failed
 * constructor. The ICredentials overload takes the user name and password from GetCredential.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;

namespace DrareNo.Base
{
    /// <summary>
    /// Opens a network share with the given credentials for as long as the object lives. Only
    /// Windows connects shares this way; elsewhere shares are mounted by the system and nothing
    /// is done.
    /// </summary>
    public class NetworkConnection : IDisposable
    {
        private readonly string _networkName;
        private readonly bool _connected;

        public NetworkConnection(string networkName, string username, string password)
        {
            _networkName = networkName;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            var resource = new NetResource
            {
                Scope = 2,
                ResourceType = 1,
                DisplayType = 3,
                RemoteName = networkName
            };
            // The native signature takes the password before the user name.
            var result = WNetAddConnection2(resource, password, username, 0);
            if (result != 0)
                throw new Win32Exception(result, $"Error connecting to remote share {networkName}");
            _connected = true;
        }

        /// <summary>
        /// Null credentials pass a null user name and a null password.
        /// </summary>
        public NetworkConnection(string networkName, ICredentials credentials)
            : this(networkName, credentials?.GetCredential(new Uri("file://localhost"), "")?.UserName,
                credentials?.GetCredential(new Uri("file://localhost"), "")?.Password)
        {
        }

        public void Dispose()
        {
            // Forcing closes the connection even while files on it are still open.
            if (_connected)
                WNetCancelConnection2(_networkName, 0, true);
        }

        /// <summary>
        /// Sequential layout makes the fields map in order onto the native record, so their order
        /// must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class NetResource
        {
            public int Scope;
            public int ResourceType;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);
    }
}
