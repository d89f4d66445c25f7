using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.SDK;
using TorroVan.SDK.Collections;
using TorroVan.SDK.Extensions;
using TorroVan.SDK.SearchEngine;
using TorroVan.SDK.Tools;
using TorroVan.Services;
using TorroVan.Services.Cache;
using Xunit;

namespace TorroVan.Tests
{
    /// <summary>
    /// A TorroVan stand-in server with one database, two users and an invoice object type.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public readonly TorroVanServer.TorroVanServer Server = new TorroVanServer.TorroVanServer();
        /// <summary>
        /// The Guid keeps each fixture's files, and the saved-connections file that the SDK writes,
        /// apart from other runs.
        /// </summary>
        public readonly string WorkDir = Path.Combine(Path.GetTempPath(), "torrovan-tests-" + Guid.NewGuid().ToString("N"));

        public ServerFixture()
        {
            Directory.CreateDirectory(WorkDir);
            // The SDK keeps its saved connections in the user's application data folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", WorkDir);
            // The database offers "en" and "fr"; logins here use "en".
            Server.AddDatabase("DOCS", "en", "fr");
            Server.AddUser("DOCS", "alice", "secret", "FULL");
            // The second user gets the read-only licence, which
            // Login_of_a_read_only_user_gives_a_read_only_context checks.
            Server.AddUser("DOCS", "reader", "secret", MUserCreateData.LICENSETYPE_READONLY);
            // Group MAIN holds the fields NUMBER and CUSTOMER, which AddInvoice fills and the
            // searches query.
            Server.AddIndexModel("DOCS", "INVOICE_MODEL", "MAIN", "NUMBER", "CUSTOMER");
            Server.AddObjectType("DOCS", "INVOICE", "INVOICE_MODEL");
            // Started only after every database, user, model and type is registered.
            Server.Start();
        }

        public void Dispose()
        {
            // Context.Current is static, so it is disconnected before the server it points at
            // stops.
            Context.DisconnectCurrent();
            Server.Dispose();
            // Deleting WorkDir also removes anything the SDK saved under XDG_CONFIG_HOME.
            Directory.Delete(WorkDir, true);
        }
    }

    public class SdkTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture fixture;

        public SdkTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        private Context Login(string user)
        {
            // The static Login leaves its session in Context.Current, which is returned so that
            // each test works on the context it just opened.
            Context.Login(fixture.Server.BaseUrl, "DOCS", "en", user, "secret", false, false, true, 10000, ConnectionMode.Normal);
            return Context.Current;
        }

        /// <summary>
        /// Uploads a text file as an invoice with its number and customer.
        /// </summary>
        private bool AddInvoice(Context context, string number, string customer, string fileText)
        {
            // The file name travels with the upload as its binary info, so
            // Download_gives_back_the_file_of_the_document expects "invoice-3003.txt" back.
            string file = Path.Combine(fixture.WorkDir, "invoice-" + number + ".txt");
            File.WriteAllText(file, fileText);
            // Both index values go into occurrence 0 of group MAIN, matching the model that
            // ServerFixture registers.
            MDCObjectCreateData data = DCObjectBuilder.getNewInstance()
                .addObjectType("INVOICE")
                .addLabel("Invoice " + number)
                .addIndexValue("MAIN", 0, "NUMBER", number)
                .addIndexValue("MAIN", 0, "CUSTOMER", customer)
                .addBinaryData(new FileInfo(file))
                .addBinaryInfo(Path.GetFileName(file))
                .buildCreateData();
            return context.Objects.Add(data);
        }

        /// <summary>
        /// Matches documents of type INVOICE whose field equals the value, taking the first page of
        /// 10 from offset 0; total carries the match count separately from the returned list.
        /// </summary>
        private static IList<MDCObjectInfo> SearchByField(Context context, string field, string value, out int total)
        {
            var criteria = new CustomSearchCriteriaCollection("INVOICE");
            criteria.Add(field, "text", new List<object> { value });
            return context.GetQueryableSource().GetCustomSearch(new List<CustomSearchCriteriaCollection> { criteria }, new CustomSearchOptions { PageSize = 10, OffsetElement = 0 }, out total);
        }

        private static string IndexValue(MDCObjectInfo info, string field)
        {
            // Looks through every group for the field code; First throws InvalidOperationException
            // if the object has no such field.
            return info.IndexCard.Groups.SelectMany(g => g.Fields).First(f => f.Code.Code == field).Value;
        }

        [Fact]
        public void Login_opens_the_current_context_on_the_database()
        {
            Context context = Login("alice");

            // A fresh login as the full-licence user gives a connected, writable context on DOCS
            // in English.
            Assert.True(context.ServiceFactory.IsConnected);
            Assert.Equal("alice", context.Session.User.Login);
            Assert.Equal("DOCS", context.Session.Database.Name);
            Assert.Equal("en", context.Session.Database.Language.Code);
            Assert.False(context.IsConnectedAsReadonlyUser);
        }

        [Fact]
        public void Login_without_storing_the_context_still_counts_as_logically_connected()
        {
            Login("alice");

            // The static flag reflects the last login, without going through a stored context.
            Assert.True(Context.IsLogicallyConnected);
        }

        [Fact]
        public void Copied_context_shares_the_connection_of_its_origin()
        {
            Context origin = Login("alice");
            var copy = new Context();

            // The copy takes over the origin's ServiceFactory itself, not a new one, so both
            // contexts use one connection.
            copy.CopyFrom(origin);

            Assert.Same(origin.ServiceFactory, copy.ServiceFactory);
            Assert.True(origin.ServiceFactory.IsConnected);
        }

        [Fact]
        public void A_saved_connections_file_that_cannot_be_read_loads_as_an_empty_list()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TorroVan\\configuration.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Text that is not a saved-connections list.
            File.WriteAllText(file, "not a list of connections");
            try
            {
                // Loading with the SDK's key gives an empty collection instead of throwing.
                Assert.Equal(0, ConnectionInfoCollection.Load(KeyGen.GetKeyValue()).Count);
            }
            finally
            {
                // Removed even when the assertion fails, so later loads in the run do not read it.
                File.Delete(file);
            }
        }

        [Fact]
        public void Login_of_a_read_only_user_gives_a_read_only_context()
        {
            Assert.True(Login("reader").IsConnectedAsReadonlyUser);
        }

        [Fact]
        public void Login_with_a_wrong_password_is_refused()
        {
            // A refused login throws instead of returning, and the exception carries the HTTP
            // status and the server's message.
            var e = Assert.Throws<TorroVanRestApiException>(() =>
                Context.Login(fixture.Server.BaseUrl, "DOCS", "en", "alice", "wrong", false, false, true, 10000, ConnectionMode.Normal));

            Assert.Equal(401, e.ResponseCode);
            Assert.Equal("Invalid login or password", e.Message);
        }

        [Fact]
        public void Uploaded_document_is_found_by_its_index_values()
        {
            Context context = Login("alice");

            // Invoice 1001 is the only upload in this class with customer "Acme Tools", so the
            // search below finds one document.
            Assert.True(AddInvoice(context, "1001", "Acme Tools", "Three hammers."));

            int total;
            IList<MDCObjectInfo> found = SearchByField(context, "CUSTOMER", "Acme Tools", out total);
            MDCObjectInfo invoice = Assert.Single(found);
            Assert.Equal(1, total);
            Assert.Equal("1001", IndexValue(invoice, "NUMBER"));
            Assert.Equal("INVOICE", invoice.Properties.ObjectType.Code);
            // A value that matches nothing gives an empty list.
            Assert.Empty(SearchByField(context, "CUSTOMER", "Nobody", out total));
        }

        [Fact]
        public void Full_text_search_finds_a_document_by_the_words_of_its_file()
        {
            Context context = Login("alice");
            // This upload goes as a multipart request instead of the large file protocol.
            context.UseLargeFileProtocolToUpload = false;
            // Both documents belong to Globex and both texts contain "delivered"; only 2002 holds
            // "zeppelins", so a single result shows that the search read the files' words.
            Assert.True(AddInvoice(context, "2002", "Globex", "Forty zeppelins delivered."));
            Assert.True(AddInvoice(context, "2003", "Globex", "Two bicycles delivered."));

            IList<MDCObjectFullInfo> found = context.GetQueryableSource().FullTextSearch("zeppelins");

            Assert.Equal("2002", IndexValue(Assert.Single(found), "NUMBER"));
        }

        [Fact]
        public void Download_gives_back_the_file_of_the_document()
        {
            Context context = Login("alice");
            Assert.True(AddInvoice(context, "3003", "Initech", "Stapler, red."));
            int total;
            // Number 3003 is used only here, so the search finds exactly this upload even with the
            // other tests' invoices on the shared server.
            MDCObjectInfo invoice = Assert.Single(SearchByField(context, "NUMBER", "3003", out total));

            string target = Path.Combine(fixture.WorkDir, "download");
            // Returns the path of the file it wrote under target, named after the binary info
            // given at upload.
            string file = context.Objects.DownloadLastFileVersion(invoice.Code, target, ObjectsInfoCollection.VersionDirectory.None);

            Assert.Equal("invoice-3003.txt", Path.GetFileName(file));
            Assert.Equal("Stapler, red.", File.ReadAllText(file));
        }

        [Fact]
        public void Subtask_calls_send_the_lock_flags_to_the_server()
        {
            // The raw connection of a logged-in context, for calling the service API directly.
            TorroVan.LowLevel.Connection connection = Login("alice").ServiceFactory.Connection;

            // Creates TASK1 with its lock flag set to true.
            Services.API.ActiveTask.CreateSubtask(new MCode("TASK1"), new MTaskCreateData(), new MBool { Value = true }, connection);
            // Sets the lock flag of subtask SUB1 of TASK1 to false.
            Services.API.ActiveTask.UpdateSubtaskLockState(new MCode("TASK1"), new MCode("SUB1"), new MBool { Value = false }, connection);

            Assert.Equal("true", fixture.Server.TaskLock("DOCS", "TASK1"));
            Assert.Equal("false", fixture.Server.TaskLock("DOCS", "SUB1"));
        }
    }

    /// <summary>
    /// These tests run without the server fixture.
    /// </summary>
    public class SdkToolTests
    {
        /// <summary>
        /// Gives a new comment object on every load, so a cached one can be told from a fresh one.
        /// </summary>
        private class CommentBackEnd : ITaskCommentService
        {
            public MCode Create(MTaskCommentData comment_) { return null; }
            public MInteger Count(MTaskCommentSearchCriteria criteria_) { return null; }
            public IList<MTaskCommentInfo> Search(MTaskCommentSearchCriteria criteria_) { return null; }
            /// <summary>
            /// Load is the only member that returns an object, a new one on each call, so Same and
            /// NotSame tell a cached result from a fresh load.
            /// </summary>
            public MTaskCommentInfo Load(MCode taskcomment_) { return new MTaskCommentInfo(); }
            public void Update(MCode tmpthisinstance, MTaskCommentData data_) { }
            public void Delete(MCode tmpthisinstance) { }
        }

        [Fact]
        public void A_cached_comment_is_loaded_again_after_an_update_or_a_delete()
        {
            // The back end is wrapped in the caching service under test.
            ITaskCommentService comments = new PresentationTaskCommentService(new CommentBackEnd());
            MTaskCommentInfo first = comments.Load(new MCode("C1"));
            // The second load of C1 gives back the very same object, so it came from the cache.
            Assert.Same(first, comments.Load(new MCode("C1")));

            // An update to C1 drops its cached entry, so the next load reaches the back end again.
            comments.Update(new MCode("C1"), new MTaskCommentData());
            MTaskCommentInfo updated = comments.Load(new MCode("C1"));
            comments.Delete(new MCode("C1"));

            Assert.NotSame(first, updated);
            // A delete drops the entry as well.
            Assert.NotSame(updated, comments.Load(new MCode("C1")));
        }

        [Fact]
        public void A_mutex_left_by_an_ended_thread_can_be_taken_and_released_again()
        {
            var mutex = new Mutex();
            // The thread takes the mutex and ends without releasing it, so the mutex is left
            // abandoned.
            var owner = new Thread(() => mutex.CustomAllocateMutex());
            owner.Start();
            owner.Join();

            // A plain WaitOne on an abandoned mutex throws AbandonedMutexException;
            // CustomAllocateMutex is expected to return true and take ownership instead.
            Assert.True(mutex.CustomAllocateMutex());
            Assert.True(mutex.CustomReleaseMutex());
        }

        [Fact]
        public void The_language_of_an_object_uri_is_the_segment_after_dcobject()
        {
            // The segment right after "dcobject", "fr" here, is taken as the language; the
            // trailing slash adds no segment.
            Assert.Equal("fr", new Uri("torrovan://127.0.0.1:8080/server/idx/database/dcobject/fr/").DatabaseLanguage());
        }
    }
}
