/*
 * Sends the repository types through the DataContract serializer WCF builds for each
 * project-server operation, and runs the service's sync against a server hosted in-process.
 * RoundTrip picks the operation by name on IProjectServiceHttp, serializes the value under
 * "<operation>Result" and reads it back. Wire is a RealProxy that stands in for a WCF channel:
 * every contract call copies its arguments through the operation's serializer, invokes the
 * matching method on a ProjectManagerService, and copies the result back. Connect builds a
 * ProjectManagerRemoteService and, through reflection, swaps both of its client's inner channels
 * for Wires before logging in. The sync test then shares two projects, runs passes of
 * SynchronizeToServer and checks the local repository, the desktop's open, and the batch files on
 * the server.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.ServiceModel.Description;
using IPSxCore;
using SydaDor;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// The repository types the project server's contract carries, through the
    /// serializer WCF makes for the operation that returns them; the service's sync with a
    /// server reached through them.
    /// </summary>
    public class ContractTests
    {
        public ContractTests()
        {
            WpfStandins.Start();
        }

        // The serializer WCF gives the operation's reply.
        static T RoundTrip<T>(string operation, T value) => (T)RoundTrip(ContractDescription.GetContract(typeof(IProjectServiceHttp)).Operations.Find(operation), typeof(T), operation + "Result", value);

        /// <summary>
        /// The value is written to memory, rewound and read back, so the result is a new object
        /// graph; a type missing from the operation's known types fails here, as it would on the
        /// wire.
        /// </summary>
        static object RoundTrip(OperationDescription op, System.Type type, string name, object value)
        {
            // The root name is the parameter's name for arguments, or the operation name plus
            // "Result" for replies.
            var serializer = new DataContractSerializerOperationBehavior(op).CreateSerializer(type, name, "http://GARVAREN11Server", op.KnownTypes);
            var stream = new MemoryStream();
            serializer.WriteObject(stream, value);
            stream.Position = 0;
            return serializer.ReadObject(stream);
        }

        /// <summary>
        /// A channel of the project server's contracts reaching, in-process, the ProjectManagerService
        /// the server hosts: each value goes through its operation's serializer both ways (Mono's HTTP
        /// bindings carry no session contract); streams are copied.
        /// </summary>
        class Wire : RealProxy, IRemotingTypeInfo
        {
            /// <summary>
            /// The service every intercepted call is run against.
            /// </summary>
            readonly ProjectManagerService host;

            public Wire(System.Type contract, ProjectManagerService host) : base(contract) { this.host = host; }

            /// <summary>
            /// TypeName and CanCastTo make up IRemotingTypeInfo; CanCastTo returns true for any
            /// type, so the transparent proxy can be cast to whatever interface the channel stores
            /// it as.
            /// </summary>
            public string TypeName { get; set; }

            public bool CanCastTo(System.Type type, object o) => true;

            /// <summary>
            /// UploadData and DownloadData are rebuilt around copied streams, and DownloadData is
            /// disposed once copied. Void results and DownloadParameters pass through unchanged;
            /// every other value goes through the serializer.
            /// </summary>
            static object Copy(OperationDescription op, System.Type type, string name, object value)
            {
                if (value is UploadData upload)
                    return new UploadData(upload.token, upload.path, Copy(upload.stream));
                if (value is DownloadData download)
                    using (download)
                        return new DownloadData { size = download.size, stream = Copy(download.stream) };
                return type == typeof(void) || value is DownloadParameters ? value : RoundTrip(op, type, name, value);
            }

            /// <summary>
            /// The stream is read from its current position to the end, and the copy is rewound so
            /// the receiver reads from the start.
            /// </summary>
            static Stream Copy(Stream stream)
            {
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                copy.Position = 0;
                return copy;
            }

            /// <summary>
            /// Calls are turned into ReturnMessages, so the proxy returns values, or throws the
            /// host's exception, as a real channel would.
            /// </summary>
            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                // Only methods declared on a ServiceContract interface get an operation, matched
                // by SyncMethod; First throws when such a method has no operation.
                var op = method.DeclaringType.IsDefined(typeof(ServiceContractAttribute)) ? ContractDescription.GetContract(method.DeclaringType).Operations.First(o => o.SyncMethod == method) : null;
                if (op == null)
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                var parameters = method.GetParameters();
                // Each argument is copied with its own parameter's type and name.
                var args = call.Args.Select((a, i) => Copy(op, parameters[i].ParameterType, parameters[i].Name, a)).ToArray();
                try
                {
                    // The host's return value is copied under the operation name plus "Result",
                    // matching what RoundTrip uses for replies.
                    return new ReturnMessage(Copy(op, method.ReturnType, op.Name + "Result", method.Invoke(host, args)), null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    // The reflection wrapper is removed, so the caller gets the host's own
                    // exception.
                    return new ReturnMessage(e.InnerException, call);
                }
            }
        }

        /// <summary>
        /// Instance members of every visibility, used to reach the private fields swapped in
        /// Connect.
        /// </summary>
        static readonly BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// The remote repository as SetRemoteService makes it (Open aside): its ProjectClient's two
        /// channels are Wires to host, the server's availability checked on a listening port.
        /// </summary>
        static ProjectManagerRemoteService Connect(ProjectManagerService host)
        {
            // Port 0 makes the OS pick a free port; the listener only has to be open while
            // CheckAvailability probes it, and it is stopped right after, since the Wires never
            // use it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var server = new ManagedProjectServer("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "Central");
            server.CheckAvailability();
            listener.Stop();
            var remote = new ProjectManagerRemoteService(server);
            // The remote service's private client field, reached through reflection.
            var client = typeof(ManagedProjectRemoteService).GetField("client", Members).GetValue(remote);
            foreach (var (field, contract) in new[] { ("_http", typeof(IProjectServiceHttp)), ("_mtom", typeof(IProjectServiceMtom)) })
            {
                var proxy = typeof(ProjectClient).GetField(field, Members);
                // Each channel is built with a basic HTTP binding and a placeholder endpoint, and
                // its inner_channel field, on the base type, is replaced by a Wire's transparent
                // proxy.
                var channel = Activator.CreateInstance(proxy.FieldType, Members, null, new object[] { new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1/") }, null);
                proxy.FieldType.BaseType.GetField("inner_channel", Members).SetValue(channel, new Wire(contract, host).GetTransparentProxy());
                proxy.SetValue(client, channel);
            }
            // Guest with an empty password; if Init fails, the ConnectionError text becomes the
            // assertion message.
            Assert.True(remote.Login("guest", ""));
            Assert.True(remote.Init(), remote.ConnectionError);
            return remote;
        }

        /// <summary>
        /// The service's sync pass (SynchronizeToServer as BatchService's update thread
        /// runs it) against a server holding two shared projects, the desktop opening one, and a
        /// batch the service's worker captures in it.
        /// </summary>
        [Fact]
        public void SyncBringsTheSharedProjectsUnderTheirIdsAndSendsABatchCapturedHere()
        {
            // The server folder gets the local repository's users, groups and permissions files,
            // so the server knows the guest user.
            var dir = Path.Combine(Path.GetTempPath(), "ipsx-sync-" + Guid.NewGuid().ToString("N"));
            var serverDir = Directory.CreateDirectory(Path.Combine(dir, "Server")).FullName;
            foreach (var file in new[] { "users.ipmx", "groups.ipmx", "permissions.ipmx" })
                File.Copy(Path.Combine(ProjectManager.LocalRepositoryPath, file), Path.Combine(serverDir, file));
            // In the service's process (where a sign-in leaves the desktop's user as it is).
            Action<Action> inService = run =>
            {
                // The flag is reset in finally, even when the action throws.
                GlobalContext.BackgroundProcessing = true;
                try { run(); }
                finally { GlobalContext.BackgroundProcessing = false; }
            };
            ProjectManagerRemoteService remote = null;
            object sync = null;
            // The type is found by name in the service's assembly, and CreateInstance with true
            // accepts a non-public constructor.
            var syncType = typeof(IPSxService.BatchService).Assembly.GetType("IPSxService.SynchronizeToServer");
            inService(() => (remote, sync) = (Connect(new ProjectManagerService(serverDir)), Activator.CreateInstance(syncType, true)));
            // The guest user from the local configuration, handed to Init on every pass.
            var client = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration.FindUser("guest", "");
            Action pass = () => inService(() =>
            {
                // Each pass calls Init again with the same remote and client before the
                // parameterless Run.
                syncType.GetMethod("Init").Invoke(sync, new object[] { remote, client });
                syncType.GetMethod("Run", System.Type.EmptyTypes).Invoke(sync, null);
            });

            // Shared from a desktop connected to the server, then gone from its data folder.
            var shared = new[] { "Invoices", "Letters" }.Select(name => WorkerTests.Publish(Path.Combine(dir, name), name, null, project =>
            {
                // Each project is created on the server and uploaded, then its local folder is
                // deleted, so only a sync pass can bring it back.
                var managed = new ManagedProject(project) { ShareProject = true };
                remote.CreateManagedProject(managed).RunSynchronously();
                remote.PutProject(managed, project, true).RunSynchronously();
                Directory.Delete(Path.GetDirectoryName(project.FilePath), true);
                return managed;
            })).ToArray();

            // After the first pass, each shared project is back in the local repository, under
            // Projects/<id>, with its name unchanged.
            pass();
            foreach (var managed in shared)
            {
                Assert.Equal(managed.Name, ManagedProjectServiceFacade.LocalService.GetManagedProject(managed.Id, true).Name);
                Assert.True(File.Exists(Path.Combine(ProjectManager.LocalRepositoryPath, "Projects", managed.Id.ToString(), "project.ipsx")));
            }
            // OpenProject, LoadProject and EndLoadProject in that order open the first shared
            // project, which loads with its shared name before it is closed.
            Assert.True(ManagedProjectServiceFacade.OpenProject(shared[0].Id, shared[0].Name));
            var load = ManagedProjectServiceFacade.LoadProject();
            load.RunSynchronously();
            ManagedProjectServiceFacade.EndLoadProject();
            Assert.Equal(shared[0].Name, load.Result.DisplayName);
            ManagedProjectServiceFacade.CloseProject();

            // The next passes give the server a record of the batch, then its content.
            WorkerTests.CapturePass(shared[0]);
            // Two passes are needed: the first sends the batch's record, the second its content;
            // the server's batch folder for that project must then hold three PNG files.
            pass();
            pass();
            Assert.Equal(3, Directory.GetFiles(Path.Combine(serverDir, "Batches", shared[0].Id.ToString()), "*.png", SearchOption.AllDirectories).Length);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RepositoryTypesMakeARoundTripWithTheirValues()
        {
            var config = ManagedProjectServiceFacade.ProjectManagerService.CurrentConfiguration;
            // Permissions, users and groups each go through the reply serializer of their own Get
            // operation.
            Assert.Contains("Administrate", RoundTrip("GetPermissionCollection", config.Permissions).Select(p => p.Name));
            var guest = RoundTrip("GetUserCollection", config.Users).Single(u => u.Name == "guest");
            // Guest's group memberships, including Supervisors, survive serialization.
            Assert.Contains(Group.SupervisorsId, guest.Memberships);
            var supervisors = RoundTrip("GetGroupCollection", config.Groups).Single(g => g.Id == Group.SupervisorsId);
            Assert.Equal(config.Groups.Single(g => g.Id == Group.SupervisorsId).Permissions, supervisors.Permissions);

            // A shared project with its workflow, a version, a batch and its counters.
            var project = new ManagedProject { Name = "Shared" };
            // Activities are initialized with the current user; the assertion below expects the
            // workflow Capture, Validation, Exportation.
            project.Activities.Init(ProjectManager.CurrentUser);
            var version = new SydaDor.Version(project, true);
            // The batch is built against the project, and after the round trip the project's
            // Batches holds it.
            var batch = new ManagedBatch("B1", "", Guid.NewGuid(), version.Id, project, config);
            // One Increment of OnHold sets both Counter and TodayCounter to 1, and both survive
            // the round trip.
            project.Increment(BatchStatus.OnHold);

            var read = RoundTrip("GetManagedProject", project);
            Assert.Equal(project.Id, read.Id);
            Assert.Equal("Shared", read.Name);
            Assert.Equal(1, read.Counter[BatchStatus.OnHold]);
            Assert.Equal(1, read.TodayCounter[BatchStatus.OnHold]);
            Assert.Equal(new[] { "Capture", "Validation", "Exportation" }, read.Activities.Select(a => a.Name));
            Assert.Equal(version.Id, read.Versions.Cast<SydaDor.Version>().Single().Id);
            Assert.Equal("B1", read.Batches.Single().Name);
            // Assert.Same checks that the batch's ProjectRef is the deserialized project object
            // itself, not a second copy.
            Assert.Same(read, read.Batches.Single().ProjectRef);
            var readBatch = RoundTrip("GetManagedBatch", batch);
            Assert.Equal(batch.Id, readBatch.Id);
            // The batch read back alone reports its current activity as Ready.
            Assert.Equal(IPSxCore.ActivityStatus.Ready, readBatch.CurrentActivityStatus);
        }
    }
}
