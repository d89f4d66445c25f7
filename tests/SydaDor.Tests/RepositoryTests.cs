/*
 * Checks how LockData moves from being shared to being owned and how its lock ends. Also checks
 * how two InterprocessCounter objects opened on one name count their holders.
 */
using System;
using SydaDor;
using Xunit;

namespace SydaDor.Tests
{
    // What of SydaDor loads under Mono: the lock rules and the interprocess counter. The repository
    // classes (ProjectManager, ManagedProject, ManagedBatch...) derive from the core's
    // HierarchicalData, whose Icon is a PresentationCore ImageSource, so Mono cannot load them.
    public class RepositoryTests
    {
        [Fact]
        public void ExclusiveLockOnlyWhenNobodyElseSharesTheItem()
        {
            Guid alice = Guid.NewGuid(), bob = Guid.NewGuid();
            var lockData = new LockData();
            lockData.Share(alice);
            lockData.Share(bob);
            // With two sharers, nobody owns the item and neither is the only sharer.
            Assert.False(lockData.IsOwned);
            Assert.False(lockData.IsSharedOnlyBy(alice));

            lockData.UnShare(bob);
            Assert.True(lockData.IsSharedOnlyBy(alice));
            // SetMine comes only after IsSharedOnlyBy(alice) holds. Afterwards Shared is empty, so
            // the share has turned into ownership.
            lockData.SetMine(alice);
            Assert.True(lockData.IsOwnedBy(alice));
            Assert.False(lockData.IsOwnedBy(bob));
            Assert.Empty(lockData.Shared);
        }

        [Fact]
        public void LastSharerLeavingEndsTheLock()
        {
            var lockData = new LockData();
            var user = Guid.NewGuid();
            lockData.Share(user);
            // Sharing the same user twice and then calling UnShare once ends the lock, so shares
            // are held once per user, not counted.
            lockData.Share(user);
            Assert.True(lockData.IsOk);
            lockData.UnShare(user);
            Assert.False(lockData.IsOk);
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
            // Turning first on twice still counts it once, so the two holders first and second
            // give a Count of 2.
            first.SetOn();
            second.SetOn();
            Assert.Equal(2, first.Count());

            // After first turns off, second reads a Count of 1, so both instances see the same
            // named counter.
            first.SetOff();
            Assert.Equal(1, second.Count());
            // The random name per run keeps counters from different runs apart.
            second.Dispose();
            first.Dispose();
        }
    }
}
