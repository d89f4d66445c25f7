/*
 * Loads the data-script add-in through AddInHost against a fresh Controller and fires its events
 * by handler type, event name and target. Each test first fires the job's OnJobEnter for "Batch".
 * After that, Context_AccPay.GetInstance for the same Controller exposes the resulting
 * configuration and the list of calls forwarded to it. The tests check that batch properties
 * become configuration entries, and that OnApprove on a region is either answered by the add-in or
 * forwarded to the context under a name built from the event and region.
 */
using System.Linq;
using IRIS.X4D.SPAP;
using Zendelor.AddIn;
using Zendelor.AddIn.DCore;
using Zendelor.AddIn.DRID;
using Zendelor.AddIn.LibDGraph2;
using Xunit;
using HandlerType = Zendelor.AddIn.AddInManager.EDataHandlerType;

namespace AddIns.Tests
{
    /// <summary>X4DDataScriptAddIn: the data-script add-in, loaded by the engine stand-in; events fired through DataScriptApp.</summary>
    public class DataScriptAddInTests
    {
        /// <summary>
        /// Loads the assembly's DataScriptApplication implementation and casts it to DataScriptApp,
        /// which provides the remote firing and existence checks used below.
        /// </summary>
        private static DataScriptApp Load(Controller app)
        {
            return (DataScriptApp)new AddInHost(app).Load<DataScriptApplication>(typeof(DataScriptApp).Assembly);
        }

        [Fact]
        public void BatchPropertiesBecomeTheContextsConfiguration()
        {
            Controller app = new Controller();
            DGraph properties = new DGraph();
            properties.CreateChild("usemasterdata").SetValueString("N");
            properties.CreateChild("TaxAmount3").SetValueString("Y");
            properties.CreateChild("ValueOfGoods").SetValueString("N");
            properties.CreateChild("OrderNumberKeywordSearch").SetValueString("Y");
            properties.CreateChild("AutoValidateInvoiceNumber").SetValueString("Y");
            properties.CreateChild("Search1").SetValueInt(1);
            properties.CreateChild("UserLanguage").SetValueString("DE");
            // The add-in finds these properties only as the saved DGraph buffer under the
            // UnregisteredProperties user property of the current job's SuperDoc.
            app.CurrentJob.SuperDoc.UserProperty["UnregisteredProperties"] = properties.SaveToBuffer();
            DataScriptApp addIn = Load(app);

            addIn.FireDataScriptEventRemote(HandlerType.Job, "OnJobEnter", "Batch", new object[0]);

            Context_AccPay context = Context_AccPay.GetInstance(app, null);
            var config = context.ConfigValues;
            // Keys and values are mapped, not copied: usemasterdata "N" gives Databaseless true,
            // and TaxAmount3 "Y" gives Enable_NetAmount3 true.
            Assert.Equal(true, config["Context:Databaseless"]);
            Assert.Equal(true, config["Fields:Enable_NetAmount3"]);
            // The single ValueOfGoods "N" turns off that field and also Discount and the three
            // ExtraCharges fields.
            foreach (string field in new[] { "ValueOfGoods", "Discount", "ExtraCharges1", "ExtraCharges2", "ExtraCharges3" })
                Assert.Equal(false, config["Fields:Enable_" + field]);
            Assert.Equal(true, config["Fields:Enable_DocumentType"]);
            Assert.Equal(0, config["Context:OrderNumberSearchMode"]);
            Assert.Equal(false, config["InvoiceNumber_activated_clearing"]);
            Assert.Equal(true, config["Approve_DocType_IfNoOrderReference"]);
            Assert.Equal(false, config["Creditor_Accept_Leading_Zeros"]);
            // Only string properties count: the number node named Search1 is passed over.
            Assert.Equal(false, config["Fields:Enable_Search1"]);
            // Besides the mapped entries, the add-in records its own version, passes UserLanguage
            // to XBooster, and sets the field mapping, the allocation flag and a two-decimal
            // amount limit on the context.
            Assert.Equal("6.1.2.1", config["VersionDataScriptAddIn"]);
            Assert.Equal("DE", context.XBooster.Language);
            Assert.Equal(1, context.SPAP_DefaultFieldMapping);
            Assert.True(context.Allocated);
            Assert.Equal(2, context.Context.AmountsMaximalDecimal);
        }

        [Fact]
        public void AmountFieldApprovalIsForwardedToTheContext()
        {
            Controller app = new Controller();
            DataScriptApp addIn = Load(app);
            addIn.FireDataScriptEventRemote(HandlerType.Job, "OnJobEnter", "Batch", new object[0]);
            RID result = new RID();
            Field gross = new Field("GrossAmount", ERegionType.ERT_EndValue, "119,00");

            Assert.True(addIn.ExistsDataScriptEvent(HandlerType.Region, "OnApprove", "GrossAmount"));
            // The add-in returns true and forwards the call as OnApprove_Payment, passing the RID
            // and field followed by two false flags.
            object approved = addIn.FireDataScriptEventRemote(HandlerType.Region, "OnApprove", "GrossAmount", new object[] { result, gross });

            Assert.Equal(true, approved);
            Forward forward = Context_AccPay.GetInstance(app, null).Forwards.Last();
            Assert.Equal("OnApprove_Payment", forward.Name);
            Assert.Equal(new object[] { result, gross, false, false }, forward.Args);
        }

        [Fact]
        public void Currency1UsdIsApprovedWithoutTheContext()
        {
            Controller app = new Controller();
            DataScriptApp addIn = Load(app);
            addIn.FireDataScriptEventRemote(HandlerType.Job, "OnJobEnter", "Batch", new object[0]);
            Context_AccPay context = Context_AccPay.GetInstance(app, null);
            int before = context.Forwards.Count;

            // "USD" is approved by the add-in itself, so the forward count stays where it was; an
            // empty currency returns false and is forwarded as OnApprove_Currency1.
            Assert.Equal(true, addIn.FireDataScriptEventRemote(HandlerType.Region, "OnApprove", "Currency1", new object[] { new RID(), new Field("Currency1", ERegionType.ERT_Text, "USD") }));
            Assert.Equal(before, context.Forwards.Count);
            Assert.Equal(false, addIn.FireDataScriptEventRemote(HandlerType.Region, "OnApprove", "Currency1", new object[] { new RID(), new Field("Currency1", ERegionType.ERT_Text, "") }));
            Assert.Equal("OnApprove_Currency1", context.Forwards.Last().Name);
        }
    }
}
