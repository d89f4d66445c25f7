using System;
using System.IO;
using System.Linq;
using System.ServiceModel.Description;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// The repository types the project server's contract carries (issue 41), through the
    /// serializer WCF makes for the operation that returns them.
    /// </summary>
    public class ContractTests
    {
        public ContractTests()
        {
            WpfStandins.Start();
        }

        // The serializer WCF gives the operation's reply.
        static T RoundTrip<T>(string operation, T value)
        {
            var op = ContractDescription.GetContract(typeof(IProjectServiceHttp)).Operations.Find(operation);
            var serializer = new DataContractSerializerOperationBehavior(op).CreateSerializer(typeof(T), operation + "Result", "http://GARVAREN11Server", op.KnownTypes);
            var stream = new MemoryStream();
            serializer.WriteObject(stream, value);
            stream.Position = 0;
            return (T)serializer.ReadObject(stream);
        }

        [Fact]
        public void RepositoryTypesMakeARoundTripWithTheirValues()
        {
            var config = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;
            Assert.Contains("Administrate", RoundTrip("GetPermissionCollection", config.Permissions).Select(p => p.Name));
            var guest = RoundTrip("GetUserCollection", config.Users).Single(u => u.Name == "guest");
            Assert.Contains(Group.SupervisorsId, guest.Memberships);
            var supervisors = RoundTrip("GetGroupCollection", config.Groups).Single(g => g.Id == Group.SupervisorsId);
            Assert.Equal(config.Groups.Single(g => g.Id == Group.SupervisorsId).Permissions, supervisors.Permissions);

            // A shared project with its workflow, a version, a batch and its counters.
            var project = new ManagedProject { Name = "Shared" };
            project.Activities.Init(ProjectManager.CurrentUser);
            var version = new SydaDor.Version(project, true);
            var batch = new ManagedBatch("B1", "", Guid.NewGuid(), version.Id, project, config);
            project.Increment(BatchStatus.OnHold);

            var read = RoundTrip("GetManagedProject", project);
            Assert.Equal("Shared", read.Name);
            Assert.Equal(1, read.Counter[BatchStatus.OnHold]);
            Assert.Equal(1, read.TodayCounter[BatchStatus.OnHold]);
            Assert.Equal(new[] { "Capture", "Validation", "Exportation" }, read.Activities.Select(a => a.Name));
            Assert.Equal(version.Id, read.Versions.Cast<SydaDor.Version>().Single().Id);
            Assert.Equal("B1", read.Batches.Single().Name);
            Assert.Same(read, read.Batches.Single().ProjectRef);
            var readBatch = RoundTrip("GetManagedBatch", batch);
            Assert.Equal(batch.Id, readBatch.Id);
            Assert.Equal(IPSxCore.ActivityStatus.Ready, readBatch.CurrentActivityStatus);
        }
    }
}
