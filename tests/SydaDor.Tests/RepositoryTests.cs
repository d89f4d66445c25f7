using System;
using System.IO;
using System.Linq;
using SydaDor;
using Xunit;

namespace SydaDor.Tests
{
    public class RepositoryTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "sydador-tests-" + Guid.NewGuid().ToString("N"));

        public RepositoryTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void SharedLockBlocksOthersExclusiveLockUntilReleased()
        {
            var path = Path.Combine(_dir, "project.lock");
            Guid alice = Guid.NewGuid(), bob = Guid.NewGuid();

            var lockData = new LockData();
            Assert.False(lockData.Read(path, null));
            lockData.Share(alice);
            lockData.Share(bob);
            Assert.True(lockData.Write(path, null));

            var read = new LockData();
            Assert.True(read.Read(path, null));
            Assert.False(read.IsOwned);
            Assert.False(read.IsSharedOnlyBy(alice));

            read.UnShare(bob);
            Assert.True(read.IsSharedOnlyBy(alice));
            read.SetMine(alice);
            Assert.True(read.Write(path, null));

            var owned = new LockData();
            owned.Read(path, null);
            Assert.True(owned.IsOwnedBy(alice));
            Assert.False(owned.IsOwnedBy(bob));
            Assert.Empty(owned.Shared);
        }

        [Fact]
        public void LastSharerLeavingEndsTheLock()
        {
            var lockData = new LockData();
            var user = Guid.NewGuid();
            lockData.Share(user);
            Assert.True(lockData.IsOk);
            lockData.UnShare(user);
            Assert.False(lockData.IsOk);
        }

        [Fact]
        public void SnapshotsComeFromTheBatchSignalFiles()
        {
            var batch = Guid.NewGuid();
            File.WriteAllText(Path.Combine(_dir, batch + ".ipmx"), "<Batch/>");
            File.WriteAllText(Path.Combine(_dir, batch + ".ac.Validation.Ready.12"), "");
            File.WriteAllText(Path.Combine(_dir, batch + ".cs.Absent"), "");
            File.WriteAllText(Path.Combine(_dir, batch + ".lock"), "");
            File.WriteAllText(Path.Combine(_dir, "readme.txt"), "");

            var snapshot = BatchSnapshot.Read(_dir, null).Single();

            Assert.Equal(batch, snapshot.Id);
            Assert.Equal("Validation", snapshot.ActivityName);
            Assert.Equal(IPSxCore.ActivityStatus.Ready, snapshot.Status);
            Assert.Equal(12, snapshot.Count);
            Assert.Equal(ContentState.Absent, snapshot.ContentState);
            Assert.True(snapshot.Locked);
        }

        [Fact]
        public void InterprocessCounterCountsEachHolderOnce()
        {
            var name = "sydador-test-" + Guid.NewGuid().ToString("N");
            var first = new InterprocessCounter();
            var second = new InterprocessCounter();
            first.Init(name);
            second.Init(name);

            first.SetOn();
            first.SetOn();
            second.SetOn();
            Assert.Equal(2, first.Count());

            first.SetOff();
            Assert.Equal(1, second.Count());
            second.Dispose();
            first.Dispose();
        }
    }
}
