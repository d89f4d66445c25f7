using System.Collections.Generic;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API {
    /// <summary>
    /// Static wrapper over two file systems: "lfs" routes browse the server's own files, "vfs"
    /// routes a virtual tree. Paths go into the route as MPath values.
    /// </summary>
    public class FileSystem {
        private FileSystem() {
        }
        /// <summary>
        /// Gets the roots of the server file system.
        /// </summary>
        /// <returns>Information about roots of the server file system.</returns>
        public static System.Collections.Generic.IList<MFileSystemEntry> GetRootsOfServerFileSystem(Connection connection_) {
            // Roots need no path, so both the route and the query parameter arrays are empty.
            return connection_.SendGet<System.Collections.Generic.IList<MFileSystemEntry>>(@"/filesystem/lfs/root", new string[]{}, new IMessage[]{}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Gets the parent of a folder or file.
        /// </summary>
        /// <param name="path">Full path to the folder or file (encoded in Base64).</param>
        /// <returns>Information about the parent of the given folder or file.</returns>
        public static System.Collections.Generic.IList<MFileSystemEntry> GetParentInServerFileSystem(MPath path_, Connection connection_) {
            // Returns a list, not a single entry, although named for one parent.
            return connection_.SendGet<System.Collections.Generic.IList<MFileSystemEntry>>(@"/filesystem/lfs/path({path})/parent", new string[]{"path"}, new IMessage[]{path_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Gets the children of a folder or file.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>Information about the children of the given folder or file.</returns>
        public static System.Collections.Generic.IList<MFileSystemEntry> GetChildrenInServerFileSystem(MPath path_, Connection connection_) {
            return connection_.SendGet<System.Collections.Generic.IList<MFileSystemEntry>>(@"/filesystem/lfs/path({path})/child", new string[]{"path"}, new IMessage[]{path_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Creates a folder.
        /// </summary>
        /// <param name="path">Path to parent folder (encoded in Base64).</param>
        /// <param name="folder">Description (encoded in Base64) of the folder (name, user and group).</param>
        /// <returns>Information abou the new folder.</returns>
        public static MFileSystemEntry CreateFolderInServerFileSystem(MPath path_, MString folder_, Connection connection_) {
            // The folder description is posted as the body; the path names the parent folder, not
            // the new one.
            return connection_.SendPost<MFileSystemEntry>(@"/filesystem/lfs/path({path})", new string[]{"path"}, new IMessage[]{path_}, folder_);
        }
        /// <summary>
        /// Gets information about a folder or file.
        /// </summary>
        /// <param name="path">Path to folder or file (encoded in Base64).</param>
        /// <returns>Information about the given folder or file.</returns>
        public static MFileSystemEntry GetEntryInServerFileSystem(MPath path_, Connection connection_) {
            return connection_.SendGet<MFileSystemEntry>(@"/filesystem/lfs/path({path})", new string[]{"path"}, new IMessage[]{path_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Deletes a folder or file (recursively).
        /// </summary>
        /// <param name="path">Path to folder or file (encoded in Base64).</param>
        public static void DeleteFromServerFileSystem(MPath path_, Connection connection_) {
            // Deletion is recursive on the server, so deleting a folder removes everything under
            // it.
            connection_.SendDelete<object>(@"/filesystem/lfs/path({path})", new string[]{"path"}, new IMessage[]{path_});
        }
        /// <summary>
        /// Gets the roots of the virtual file system.
        /// </summary>
        /// <returns>Information about roots of the virtual file system.</returns>
        public static System.Collections.Generic.IList<MFileSystemEntry> GetRootsOfVirtualFileSystem(Connection connection_) {
            return connection_.SendGet<System.Collections.Generic.IList<MFileSystemEntry>>(@"/filesystem/vfs/root", new string[]{}, new IMessage[]{}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Gets entries going from begining to the specified one.
        /// </summary>
        /// <param name="path">Path to folder or file (encoded in Base64).</param>
        /// <returns>Parent path from the first root to the specified one.</returns>
        public static System.Collections.Generic.IList<MFileSystemEntry> GetParentInVirtualFileSystem(MPath path_, Connection connection_) {
            // The virtual tree uses "ancestor" for the chain of entries from the first root down
            // to the given one; its "parent" route differs.
            return connection_.SendGet<System.Collections.Generic.IList<MFileSystemEntry>>(@"/filesystem/vfs/path({path})/ancestor", new string[]{"path"}, new IMessage[]{path_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Gets the children of a folder or file.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>Information about the children of the given folder or file.</returns>
        public static System.Collections.Generic.IList<MFileSystemEntry> GetChildrenInVirtualFileSystem(MPath path_, Connection connection_) {
            return connection_.SendGet<System.Collections.Generic.IList<MFileSystemEntry>>(@"/filesystem/vfs/path({path})/child", new string[]{"path"}, new IMessage[]{path_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Converts specified path to safe one.
        /// </summary>
        /// <param name="path">Path to convert (encoded in Base64).</param>
        /// <returns>Safe path going from first element to the specified entry.</returns>
        public static MPath GetSafePathInVirtualFileSystem(MPath path_, Connection connection_) {
            // Returns a path, not entries: the safe form of the given path.
            return connection_.SendGet<MPath>(@"/filesystem/vfs/path({path})/safe", new string[]{"path"}, new IMessage[]{path_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Converts specified path to safe one.
        /// </summary>
        /// <param name="path">Path to convert (encoded in Base64).</param>
        /// <returns>Safe path going from first element to the parent of specified entry.</returns>
        public static MPath GetParentVFSPath(MPath path_, Connection connection_) {
            // The virtual "parent" route returns a safe path to the parent, not entries, unlike
            // the server "parent" route.
            return connection_.SendGet<MPath>(@"/filesystem/vfs/path({path})/parent", new string[]{"path"}, new IMessage[]{path_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Creates a folder.
        /// </summary>
        /// <param name="path">Path to parent folder (encoded in Base64).</param>
        /// <param name="folder">Description (encoded in Base64) of the folder (name, user and group).</param>
        /// <returns>Information abou the new folder.</returns>
        public static MFileSystemEntry CreateFolderInVirtualFileSystem(MPath path_, MString folder_, Connection connection_) {
            // As with the server tree, the path names the parent folder and the body describes the
            // new folder.
            return connection_.SendPost<MFileSystemEntry>(@"/filesystem/vfs/path({path})", new string[]{"path"}, new IMessage[]{path_}, folder_);
        }
        /// <summary>
        /// Gets information about a folder or file.
        /// </summary>
        /// <param name="path">Path to folder or file (encoded in Base64).</param>
        /// <returns>Information about the given folder or file.</returns>
        public static MFileSystemEntry GetEntryInVirtualFileSystem(MPath path_, Connection connection_) {
            return connection_.SendGet<MFileSystemEntry>(@"/filesystem/vfs/path({path})", new string[]{"path"}, new IMessage[]{path_}, new string[]{}, new IMessage[]{});
        }
        /// <summary>
        /// Deletes a folder or file (recursively).
        /// </summary>
        /// <param name="path">Path to folder or file (encoded in Base64).</param>
        public static void DeleteFromVirtualFileSystem(MPath path_, Connection connection_) {
            // Recursive delete of the virtual entry and everything below it.
            connection_.SendDelete<object>(@"/filesystem/vfs/path({path})", new string[]{"path"}, new IMessage[]{path_});
        }
    }
}
