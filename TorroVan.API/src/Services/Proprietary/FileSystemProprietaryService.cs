/*
 * Implements IFileSystemService through two parallel sets of calls to API.FileSystem, one for the
 * server file system and one for the virtual file system. Each call forwards its arguments plus
 * the stored connection. Both sets cover roots, parent, children, entry lookup, folder creation
 * and deletion. The virtual side adds two calls that return an MPath instead of entries.
 */
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// [12.20] File system
	/// </summary>
	internal class FileSystemProprietaryService : IFileSystemService
	{
		/// <summary>
		/// Connection appended to every call; the two root queries pass only this.
		/// </summary>
		private Connection dcc;




		public FileSystemProprietaryService(Connection dcc) {
			this.dcc = dcc;
		}




		#region Interface implementation

		public IList<MFileSystemEntry> GetRootsOfServerFileSystem() {
			return API.FileSystem.GetRootsOfServerFileSystem(dcc);
		}

		/// <summary>
		/// Parent lookup returns a list of entries rather than a single entry, as the children
		/// lookup does.
		/// </summary>
		public IList<MFileSystemEntry> GetParentInServerFileSystem(MPath path_) {
			return API.FileSystem.GetParentInServerFileSystem(path_,dcc);
		}

		public IList<MFileSystemEntry> GetChildrenInServerFileSystem(MPath path_) {
			return API.FileSystem.GetChildrenInServerFileSystem(path_,dcc);
		}

		/// <summary>
		/// The folder name travels apart from path_, and the MFileSystemEntry returned by the API
		/// call is passed back as is.
		/// </summary>
		public MFileSystemEntry CreateFolderInServerFileSystem(MPath path_,MString folder_) {
			return API.FileSystem.CreateFolderInServerFileSystem(path_,folder_,dcc);
		}

		public MFileSystemEntry GetEntryInServerFileSystem(MPath path_) {
			return API.FileSystem.GetEntryInServerFileSystem(path_,dcc);
		}

		public void DeleteFromServerFileSystem(MPath path_) {
			API.FileSystem.DeleteFromServerFileSystem(path_,dcc);
		}

		public IList<MFileSystemEntry> GetRootsOfVirtualFileSystem() {
			return API.FileSystem.GetRootsOfVirtualFileSystem(dcc);
		}

		public IList<MFileSystemEntry> GetParentInVirtualFileSystem(MPath path_) {
			return API.FileSystem.GetParentInVirtualFileSystem(path_,dcc);
		}

		public IList<MFileSystemEntry> GetChildrenInVirtualFileSystem(MPath path_) {
			return API.FileSystem.GetChildrenInVirtualFileSystem(path_,dcc);
		}

		public MPath GetSafePathInVirtualFileSystem(MPath path_) {
			return API.FileSystem.GetSafePathInVirtualFileSystem(path_,dcc);
		}

		public MPath GetParentVFSPath(MPath path_) {
			return API.FileSystem.GetParentVFSPath(path_,dcc);
		}

		public MFileSystemEntry CreateFolderInVirtualFileSystem(MPath path_,MString folder_) {
			return API.FileSystem.CreateFolderInVirtualFileSystem(path_,folder_,dcc);
		}

		public MFileSystemEntry GetEntryInVirtualFileSystem(MPath path_) {
			return API.FileSystem.GetEntryInVirtualFileSystem(path_,dcc);
		}

		public void DeleteFromVirtualFileSystem(MPath path_) {
			API.FileSystem.DeleteFromVirtualFileSystem(path_,dcc);
		}

		#endregion
	}
}
