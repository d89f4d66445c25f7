using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.SDK;
using TorroVan.SDK.Collections;
using TorroVan.SDK.SearchEngine;
using TorroVan.SDK.Tools;
using Xunit;

namespace TorroVan.Tests
{
    /// <summary>
    /// A TorroVan stand-in server with one database, two users and an invoice object type.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public readonly TorroVanServer.TorroVanServer Server = new TorroVanServer.TorroVanServer();
        public readonly string WorkDir = Path.Combine(Path.GetTempPath(), "torrovan-tests-" + Guid.NewGuid().ToString("N"));

        public ServerFixture()
        {
            Directory.CreateDirectory(WorkDir);
            // The SDK keeps its saved connections in the user's application data folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", WorkDir);
            Server.AddDatabase("DOCS", "en", "fr");
            Server.AddUser("DOCS", "alice", "secret", "FULL");
            Server.AddUser("DOCS", "reader", "secret", MUserCreateData.LICENSETYPE_READONLY);
            Server.AddIndexModel("DOCS", "INVOICE_MODEL", "MAIN", "NUMBER", "CUSTOMER");
            Server.AddObjectType("DOCS", "INVOICE", "INVOICE_MODEL");
            Server.Start();
        }

        public void Dispose()
        {
            Context.DisconnectCurrent();
            Server.Dispose();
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
            Context.Login(fixture.Server.BaseUrl, "DOCS", "en", user, "secret", false, false, true, 10000, ConnectionMode.Normal);
            return Context.Current;
        }

        /// <summary>
        /// Uploads a text file as an invoice with its number and customer.
        /// </summary>
        private bool AddInvoice(Context context, string number, string customer, string fileText)
        {
            string file = Path.Combine(fixture.WorkDir, "invoice-" + number + ".txt");
            File.WriteAllText(file, fileText);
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

        private static IList<MDCObjectInfo> SearchByField(Context context, string field, string value, out int total)
        {
            var criteria = new CustomSearchCriteriaCollection("INVOICE");
            criteria.Add(field, "text", new List<object> { value });
            return context.GetQueryableSource().GetCustomSearch(new List<CustomSearchCriteriaCollection> { criteria }, new CustomSearchOptions { PageSize = 10, OffsetElement = 0 }, out total);
        }

        private static string IndexValue(MDCObjectInfo info, string field)
        {
            return info.IndexCard.Groups.SelectMany(g => g.Fields).First(f => f.Code.Code == field).Value;
        }

        [Fact]
        public void Login_opens_the_current_context_on_the_database()
        {
            Context context = Login("alice");

            Assert.True(context.ServiceFactory.IsConnected);
            Assert.Equal("alice", context.Session.User.Login);
            Assert.Equal("DOCS", context.Session.Database.Name);
            Assert.Equal("en", context.Session.Database.Language.Code);
            Assert.False(context.IsConnectedAsReadonlyUser);
        }

        [Fact]
        public void Login_of_a_read_only_user_gives_a_read_only_context()
        {
            Assert.True(Login("reader").IsConnectedAsReadonlyUser);
        }

        [Fact]
        public void Login_with_a_wrong_password_is_refused()
        {
            var e = Assert.Throws<TorroVanRestApiException>(() =>
                Context.Login(fixture.Server.BaseUrl, "DOCS", "en", "alice", "wrong", false, false, true, 10000, ConnectionMode.Normal));

            Assert.Equal(401, e.ResponseCode);
            Assert.Equal("Invalid login or password", e.Message);
        }

        [Fact]
        public void Uploaded_document_is_found_by_its_index_values()
        {
            Context context = Login("alice");

            Assert.True(AddInvoice(context, "1001", "Acme Tools", "Three hammers."));

            int total;
            IList<MDCObjectInfo> found = SearchByField(context, "CUSTOMER", "Acme Tools", out total);
            MDCObjectInfo invoice = Assert.Single(found);
            Assert.Equal(1, total);
            Assert.Equal("1001", IndexValue(invoice, "NUMBER"));
            Assert.Equal("INVOICE", invoice.Properties.ObjectType.Code);
            Assert.Empty(SearchByField(context, "CUSTOMER", "Nobody", out total));
        }

        [Fact]
        public void Full_text_search_finds_a_document_by_the_words_of_its_file()
        {
            Context context = Login("alice");
            // This upload goes as a multipart request instead of the large file protocol.
            context.UseLargeFileProtocolToUpload = false;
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
            MDCObjectInfo invoice = Assert.Single(SearchByField(context, "NUMBER", "3003", out total));

            string target = Path.Combine(fixture.WorkDir, "download");
            string file = context.Objects.DownloadLastFileVersion(invoice.Code, target, ObjectsInfoCollection.VersionDirectory.None);

            Assert.Equal("invoice-3003.txt", Path.GetFileName(file));
            Assert.Equal("Stapler, red.", File.ReadAllText(file));
        }
    }
}
