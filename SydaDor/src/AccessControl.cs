/*
 * Holds a repository's permissions, groups and users, and moves them between XML files in a
 * repository folder, a remote service and a ProjectManager. Every file read or write runs inside
 * MutexedExecute, which takes a machine-wide named mutex so that processes do not work on the same
 * file at the same time. Load and Download fill permissions, then groups, then users. The
 * group-removal handler is hooked after groups are filled, so that removing a group strips it from
 * users' memberships. Update merges another instance into this one with that handler unhooked.
 * TakeFootPrint records the baseline that HasChanges compares against.
 */
using IPSxCore;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Xml;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    public class AccessControl
    {
        public void MutexedExecute(Action method, String path)
        {
            string filenameWOExt = Path.GetFileNameWithoutExtension(path).ToLower();
            string mutexId = "Global\\" + filenameWOExt;
            // Grants the world SID full control, so processes running under other accounts or
            // sessions can open the same named mutex.
            MutexAccessRule allowEveryoneRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            MutexSecurity mSec = new MutexSecurity();
            mSec.AddAccessRule(allowEveryoneRule);
            bool createdNew;
            using (Mutex mutex = new Mutex(false, mutexId, out createdNew, mSec))
            {
                bool hasHandle = false;
                try
                {
                    try
                    {
                        // Waits up to 30 seconds. On timeout a localized TimeoutException is
                        // thrown and the action is never run.
                        hasHandle = mutex.WaitOne(30000, false);
                        if (hasHandle == false)
                            throw new TimeoutException(LocalizeDictionary.GetString("TimeoutMutexError"));
                    }
                    catch (AbandonedMutexException)
                    {
                        // An abandoned mutex means the previous owner ended without releasing it.
                        // The wait still hands ownership to this thread, so it is treated as held
                        // and the action runs.
                        hasHandle = true;
                    }

                    method();
                }
                finally
                {
                    // Releases only when owned, because releasing an unowned mutex throws. The
                    // release also happens when the action throws, and that exception then
                    // propagates.
                    if (hasHandle)
                        mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Deletion callback passed to the collections' Update. It detaches the item from its
        /// parent's Children and does nothing for null items or items without a parent.
        /// </summary>
        public static void DeleteData(IHierarchicalData data)
        {
            if (data == null)
                return;

            var parent = data.Parent;
            if (parent == null)
                return;

            parent.Children.Remove(data);
        }

        /// <summary>
        /// Private, so instances come only from Load, Download or Copy.
        /// </summary>
        private AccessControl()
        {
            this.Users = new UserCollection();
            this.Groups = new GroupCollection();
            this.Permissions = new PermissionCollection();
        }

        public UserCollection Users { get; internal set; }

        public GroupCollection Groups { get; internal set; }

        public PermissionCollection Permissions { get; internal set; }

        /// <summary>
        /// Builds empty collections and merges the original into them without taking a footprint.
        /// Because Update rehooks the handler, the copy ends with group removal wired to its own
        /// users.
        /// </summary>
        public static AccessControl Copy(AccessControl original)
        {
            AccessControl result = new AccessControl();
            result.Groups = new GroupCollection(null);
            result.Users = new UserCollection(null);
            result.Permissions = new PermissionCollection(null);

            result.Update(original, false);

            return result;
        }

        /// <summary>
        /// The handler is attached after groups are read, so filling them raises no cascade, and
        /// before users are read. Any exception, such as a mutex timeout or bad XML, makes Load
        /// return null instead of a partial instance.
        /// </summary>
        public static AccessControl Load(string repositoryPath)
        {
            try
            {
                AccessControl useCase = new AccessControl();
                useCase.LoadPermissions(repositoryPath);
                useCase.LoadGroups(repositoryPath);
                useCase.Groups.CollectionChanged += useCase.OnCollectionChanged;
                useCase.LoadUsers(repositoryPath);
                return useCase;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike Load, exceptions from the service propagate to the caller.
        /// </summary>
        public static AccessControl Download(IProjectManagerRemoteService service)
        {
            AccessControl useCase = new AccessControl();
            useCase.DownloadPermissions(service);
            useCase.DownloadGroups(service);
            useCase.DownloadUsers(service);
            return useCase;
        }

        public void LoadPermissions(string repositoryPath)
        {
            string path = System.IO.Path.Combine(repositoryPath, "permissions.ipmx");
            // Clearing happens before the lock is taken. If the file does not exist, the property
            // is replaced with a fresh collection instead of keeping the cleared one.
            Permissions.Clear();

            Action loadFunc = () =>
            {
                if (File.Exists(path))
                {
                    using (XmlReader reader = XmlReader.Create(path))
                    {
                        // Positions the reader on the root element before the collection reads its
                        // own content.
                        reader.MoveToContent();
                        Permissions.Read(reader);
                        reader.Close();
                    }
                }
                else
                {
                    Permissions = new PermissionCollection();
                }
            };

            MutexedExecute(loadFunc, path);
        }

        public void SavePermissions(string repositoryPath)
        {
            string path = System.IO.Path.Combine(repositoryPath, "permissions.ipmx");
            Action saveFunc = () =>
            {
                XmlWriter writer = null;
                try
                {
                    // The writer is created only after PrepareWrite. It is disposed in the finally
                    // block, so the file handle is released even if Write throws.
                    FileIO.PrepareWrite(path);
                    writer = XmlWriter.Create(path, IPSxCore.Extensions.Xml.Settings);
                    Permissions.Write(writer);
                }
                finally
                {
                    if (writer != null)
                        writer.Dispose();
                }
            };

            MutexedExecute(saveFunc, path);
        }

        public void LoadGroups(string repositoryPath)
        {
            string path = System.IO.Path.Combine(repositoryPath, "groups.ipmx");

            Groups.Clear();

            Action loadFunc = () =>
            {
                if (File.Exists(path))
                {
                    // Groups are read into the existing collection, so handlers already attached
                    // to it stay in place.
                    using (XmlReader reader = XmlReader.Create(path))
                    {
                        reader.MoveToContent();
                        Groups.Read(reader);
                        reader.Close();
                    }
                }
                else
                {
                    Groups = new GroupCollection();
                }
            };

            MutexedExecute(loadFunc, path);
        }

        public void SaveGroups(string repositoryPath)
        {
            string path = System.IO.Path.Combine(repositoryPath, "groups.ipmx");
            Action saveFunc = () =>
            {
                XmlWriter writer = null;
                try
                {
                    FileIO.PrepareWrite(path);
                    writer = XmlWriter.Create(path, IPSxCore.Extensions.Xml.Settings);
                    Groups.Write(writer);
                }
                finally
                {
                    if (writer != null)
                        writer.Dispose();
                }
            };

            MutexedExecute(saveFunc, path);
        }

        public void LoadUsers(string repositoryPath)
        {
            string path = System.IO.Path.Combine(repositoryPath, "users.ipmx");

            Users.Clear();

            Action loadFunc = () =>
            {
                if (File.Exists(path))
                {
                    using (XmlReader reader = XmlReader.Create(path))
                    {
                        reader.MoveToContent();
                        Users.Read(reader);
                        reader.Close();
                    }
                }
                else
                {
                    Users = new UserCollection();
                }
            };

            MutexedExecute(loadFunc, path);

            // If the freshly read users report changes, the file is written back at once under its
            // own lock, and NeedMigration is cleared afterwards.
            if (Users.HasChanges())
            {
                SaveUsers(repositoryPath);
                Users.NeedMigration = false;
            }
        }

        public void SaveUsers(string repositoryPath)
        {
            string path = System.IO.Path.Combine(repositoryPath, "users.ipmx");
            Action saveFunc = () =>
            {
                XmlWriter writer = null;
                try
                {
                    FileIO.PrepareWrite(path);
                    writer = XmlWriter.Create(path, IPSxCore.Extensions.Xml.Settings);
                    Users.Write(writer);
                }
                finally
                {
                    if (writer != null)
                        writer.Dispose();
                }
            };

            MutexedExecute(saveFunc, path);
        }

        private void DownloadPermissions(IProjectManagerRemoteService service)
        {
            Permissions = service.GetPermissionCollection();
        }

        private void DownloadGroups(IProjectManagerRemoteService service)
        {
            // The service returns a new collection, so the removal handler must be attached to it
            // here.
            Groups = service.GetGroupCollection();
            Groups.CollectionChanged += this.OnCollectionChanged;
        }

        private void DownloadUsers(IProjectManagerRemoteService service)
        {
            Users = service.GetUserCollection();
        }

        /// <summary>
        /// Reacts only to removals; additions, replacements and resets are ignored. For example,
        /// removing the group with Id 7 drops 7 from every user whose Memberships contain it.
        /// </summary>
        private void OnCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!e.Action.Equals(NotifyCollectionChangedAction.Remove))
                return;

            foreach (var user in Users)
            {
                foreach (Group group in e.OldItems)
                {
                    if (user.Memberships.Contains(group.Id))
                        user.Memberships.Remove(group.Id);
                }
            }
        }

        /// <summary>
        /// Refuses when the project manager already has access control or when any collection
        /// already has a parent. Only Groups and Users get the project manager as parent. The
        /// footprint makes the attached state the baseline for change checks.
        /// </summary>
        public void Attach(ProjectManager projectManager)
        {
            if (projectManager.AccessControl != null)
                throw new Exception(LocalizeDictionary.GetString("PMDataError"));

            if (this.Permissions.Parent != null ||
                this.Groups.Parent != null ||
                this.Users.Parent != null)
                throw new Exception(LocalizeDictionary.GetString("DataParentError"));

            Groups.Parent = projectManager;
            Users.Parent = projectManager;
            projectManager.AccessControl = this;
            TakeFootPrint();
        }

        public void Update(AccessControl other, bool takeFootPrint = true)
        {
            if (other == null)
                return;

            // The handlers of both instances are unhooked while groups and users merge. This keeps
            // groups deleted by the merge from rewriting memberships, so users take the other
            // instance's memberships as they are; both handlers are hooked again afterwards.
            this.Permissions.Update(other.Permissions, DeleteData);

            other.Groups.CollectionChanged -= other.OnCollectionChanged;
            this.Groups.CollectionChanged -= this.OnCollectionChanged;
            this.Groups.Update(other.Groups, DeleteData);
            this.Users.Update(other.Users, DeleteData);
            other.Groups.CollectionChanged += other.OnCollectionChanged;
            this.Groups.CollectionChanged += this.OnCollectionChanged;

            if (takeFootPrint)
                TakeFootPrint();
        }

        /// <summary>
        /// Records the current state of all three collections, deeply, as the baseline for
        /// HasChanges.
        /// </summary>
        internal void TakeFootPrint()
        {
            this.Users.TakeFootPrintDeep();
            this.Groups.TakeFootPrintDeep();
            this.Permissions.TakeFootPrintDeep();
        }

        /// <summary>
        /// Merges other into this instance, so this instance is modified by the call. It then
        /// checks groups, users and permissions, stopping at the first one with changes. The new
        /// footprint makes the merged state the next baseline. A null argument returns false and
        /// leaves everything untouched.
        /// </summary>
        public bool HasChanges(AccessControl other)
        {
            if (other == null)
                return false;

            this.Update(other, false);
            bool result = this.Groups.HasChangesDeep();

            if (result == false)
                result = this.Users.HasChangesDeep();

            if (result == false)
                result = this.Permissions.HasChangesDeep();

            this.TakeFootPrint();
            return result;
        }
    }
}
