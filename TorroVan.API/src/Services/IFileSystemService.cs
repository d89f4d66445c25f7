/*
 * Two parallel sets of browsing calls, one for the server file system and one for the virtual file
 * system. Each set lists roots, parents and children, creates folders, reads an entry and deletes,
 * all addressed by MPath.
 */
#region Using directives
using System.Collections.Generic;
using TorroVan.Messages;

#endregion

namespace TorroVan.Services
{
	public interface IFileSystemService : IService
	{
		IList<MFileSystemEntry> GetRootsOfServerFileSystem();
		IList<MFileSystemEntry> GetParentInServerFileSystem(MPath path_);
		IList<MFileSystemEntry> GetChildrenInServerFileSystem(MPath path_);
		MFileSystemEntry CreateFolderInServerFileSystem(MPath path_, MString folder_);
		MFileSystemEntry GetEntryInServerFileSystem(MPath path_);
		void DeleteFromServerFileSystem(MPath path_);

		IList<MFileSystemEntry> GetRootsOfVirtualFileSystem();
		IList<MFileSystemEntry> GetParentInVirtualFileSystem(MPath path_);
		IList<MFileSystemEntry> GetChildrenInVirtualFileSystem(MPath path_);
		/// <summary>
		/// Only the virtual side has these two calls, and each maps one MPath to another MPath.
		/// </summary>
		MPath GetSafePathInVirtualFileSystem(MPath path_);
		MPath GetParentVFSPath(MPath path_);
		MFileSystemEntry CreateFolderInVirtualFileSystem(MPath path_, MString folder_);
		MFileSystemEntry GetEntryInVirtualFileSystem(MPath path_);
		void DeleteFromVirtualFileSystem(MPath path_);
	}
}
