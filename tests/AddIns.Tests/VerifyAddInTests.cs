/*
 * Loads the Verify add-in through AddInHost for a fresh Controller and calls its handlers
 * directly. Each test first sets the component's LanguageID or current region on the Controller,
 * because the handlers read them from there. Job-list column labels follow the language, and a
 * mouse click or image-rect selection reformats the current field according to its region name and
 * type. The shared Context_AccPay records whatever is forwarded to it.
 */
using System.Linq;
using IRIS.X4D.SPAP;
using Zendelor.AddIn;
using Zendelor.AddIn.DCore;
using Zendelor.AddIn.DRID;
using Zendelor.AddIn.LibDGraph2;
using Zendelor.AddIn.Verify;
using Xunit;

namespace AddIns.Tests
{
    /// <summary>X4DVerifyAddIn: the Verify add-in, loaded by the engine stand-in and driven through VerifyApp.</summary>
    public class VerifyAddInTests
    {
        private static VerifyApplication Load(Controller app)
        {
            return new AddInHost(app).Load<VerifyApplication>(typeof(VerifyApp).Assembly);
        }

        [Theory]
        [InlineData(0x407, "Stapel", "Scandatum", "Letzt Überprüfung")]
        [InlineData(0x40A, "Lote", "Fecha de exploración", "Última comprobación")]
        [InlineData(0x7F, "Batch", "Scan date", "Last check")]
        public void JobListColumnsFollowTheUserLanguage(int languageId, string batch, string scanDate, string lastCheck)
        {
            Controller app = new Controller();
            app.Component.LanguageID = languageId;
            DGraph graph = new DGraph();

            // The handler adds a COLUMNS node under the graph's root with one child per column,
            // each carrying Name, Display_Name and a value of "140", with a Sort attribute only on
            // the first.
            Load(app).OnJobListPrepare(graph);

            DNode[] columns = graph.Root.Children.Single(n => n.Type == "COLUMNS").Children.ToArray();
            Assert.Equal(new[] { "BatchId", "BirthDate", "LastCheck" }, columns.Select(c => c.Attribute["Name"]));
            Assert.Equal(new[] { batch, scanDate, lastCheck }, columns.Select(c => c.Attribute["Display_Name"]));
            Assert.All(columns, c => Assert.Equal("140", c.GetValueString()));
            Assert.Equal(new[] { "1", null, null }, columns.Select(c => c.Attribute["Sort"]));
        }

        [Theory]
        [InlineData("PosQuantity", ERegionType.ERT_Number, "1.000,0000", "1000")]
        [InlineData("PosQuantity", ERegionType.ERT_Number, "2.500", "2500")]
        [InlineData("PosQuantity", ERegionType.ERT_Number, "2.5", "2,5")]
        [InlineData("PosQuantity", ERegionType.ERT_Number, "3,000", "3")]
        [InlineData("InvoiceNumber", ERegionType.ERT_Text, "RE 2024 001", "RE2024001")]
        [InlineData("CreditorTaxId", ERegionType.ERT_Text, "DE 123/456-78.", "DE123/456-78")]
        [InlineData("OwnSalesTaxId", ERegionType.ERT_Text, "DE 123/456-78.", "DE12345678")]
        [InlineData("GrossAmount", ERegionType.ERT_EndValue, "12.", "12.00")]
        [InlineData("NetAmount1", ERegionType.ERT_Text, "l45,10-", "45,10")]
        [InlineData("PaymentTarget1Days", ERegionType.ERT_Number, "30.5", "30")]
        public void ClickedFieldIsReformattedByItsRegion(string region, ERegionType type, string text, string expected)
        {
            Controller app = new Controller();
            VerifyApplication addIn = Load(app);
            // Each row pairs a region name and type with raw text and the expected result. For
            // example, the number "1.000,0000" becomes "1000" while "2.5" becomes "2,5".
            // OwnSalesTaxId drops every separator, while CreditorTaxId strips only the spaces and
            // the trailing dot.
            Field field = new Field(region, type, text);
            app.Component.ToVerify().CurrentRegion = field;

            // The field is changed in place, so its Value.Text is read back afterwards.
            addIn.OnMouseClickEx(10, 20, EKeyShift.None);

            Assert.Equal(expected, field.Value.Text);
        }

        [Fact]
        public void DocumentTypeIsCheckedByTheContextAndTheReformatHandlerIsDetachedAfterTheClick()
        {
            Controller app = new Controller();
            VerifyApplication addIn = Load(app);
            Context_AccPay context = Context_AccPay.GetInstance(app, null);
            Field field = new Field("DocumentType", ERegionType.ERT_Text, "Invoice");
            app.Component.ToVerify().CurrentRegion = field;

            // For DocumentType the selection forwards Verify_Reformat_CheckDocType to the context
            // with the field as its first argument, and the handler returns true.
            Assert.True(addIn.OnSelectImageRectEx(new Rect { x1 = 1, x2 = 50, y1 = 1, y2 = 9 }, EKeyShift.None));

            Assert.Same(field, context.Forwards.Single(f => f.Name == "Verify_Reformat_CheckDocType").Args[0]);
            // Outside a click or selection the context's reformat event reaches nobody.
            Assert.False(context.Verify_OnSelectImageRectEx(1, 50, 1, 9, EKeyShift.None));
        }

        [Fact]
        public void WithClientDatabaseAndClientZeroNothingIsForwarded()
        {
            Controller app = new Controller();
            app.Config.ClientDbExists = true;
            app.Config.ClientId = 0;
            VerifyApplication addIn = Load(app);

            // With a client database present and client id 0, OnCreateField still returns true and
            // the display name passes through unchanged, but nothing reaches the context.
            Assert.True(addIn.OnCreateField("GrossAmount"));
            Assert.Equal("Invoice", addIn.OnGetDocumentDisplayName("Invoice"));
            Assert.Empty(Context_AccPay.GetInstance(app, null).Forwards);
        }
    }
}
