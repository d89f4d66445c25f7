using System.IO;
using System.Runtime.InteropServices;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace DraneTia
{
    partial class ConnectorCopyFile
    {
        partial class Context
        {
            /// <summary>
            /// A PDF that holds bookmarks opens with its bookmark panel shown.
            /// </summary>
            private static void OpenBookmarkPanelIfAny(Stream pdf)
            {
                pdf.Position = 0;
                using (var document = PdfReader.Open(pdf, PdfDocumentOpenMode.Modify))
                {
                    if (document.Outlines.Count == 0)
                        return;
                    document.PageMode = PdfPageMode.UseOutlines;
                    pdf.SetLength(0);
                    document.Save(pdf, false);
                }
            }
        }
    }

    /// <summary>
    /// Connections to network shares opened with the credentials of a destination (mpr.dll).
    /// </summary>
    public static class NetworkConnections
    {
        [StructLayout(LayoutKind.Sequential)]
        private class NetResource
        {
            public int Scope;
            public int Type = 1; // RESOURCETYPE_DISK
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource resource, string password, string username, int flags);

        /// <summary>
        /// Opens the share of a UNC path (\\server\share) as login; a local path needs none. An
        /// already open connection (error 1219) is kept.
        /// </summary>
        public static void Create(string path, string login, string password)
        {
            var root = Path.GetPathRoot(path);
            if (string.IsNullOrEmpty(root) || !root.StartsWith(@"\\"))
                return;
            var result = WNetAddConnection2(new NetResource { RemoteName = root.TrimEnd('\\') }, password, login, 0);
            if (result != 0 && result != 1219)
                throw new System.ComponentModel.Win32Exception(result);
        }
    }
}
