/*
 * Wraps one isolated-storage store of the current user and calling assembly, and passes existence
 * checks, read-only opening and renames of its files straight through to that store.
 */
using System.IO;
using System.IO.IsolatedStorage;

namespace TorroVan.SDK.Tools
{
    /// <summary>
    /// Files of the isolated storage of the user on this machine.
    /// </summary>
    public class IsolateStorageHelper
    {
        private readonly IsolatedStorageFile storage;

        private IsolateStorageHelper(IsolatedStorageFile storage)
        {
            this.storage = storage;
        }

        public static IsolateStorageHelper GetByUserAndMachine()
        {
            // Without the Roaming flag, the User scope gives the store kept on this machine only.
            return new IsolateStorageHelper(IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null));
        }

        public bool FileExists(string fileName)
        {
            return storage.FileExists(fileName);
        }

        public Stream OpenFile(string fileName)
        {
            // The caller disposes the returned stream; a missing file fails because of
            // FileMode.Open.
            return storage.OpenFile(fileName, FileMode.Open, FileAccess.Read);
        }

        public void RenameFile(string fileName, string newFileName)
        {
            storage.MoveFile(fileName, newFileName);
        }
    }
}
