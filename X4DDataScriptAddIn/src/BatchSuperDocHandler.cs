/*
 * Sets up the shared accounts-payable context for a batch job and forwards commit, cancel and
 * command calls to it. OnJobEnter stores the context in XGlobals and turns SuperDoc properties
 * into config values. It then calls OnJobEnter_CheckConfigAndAllocate, sets the language, wires
 * the CustomSPAPHandler callbacks and sets amount precision. OnExecuteCommand takes a shorter
 * path: it resets the context and allocates it, but reads no SuperDoc properties and subscribes no
 * events. An absent property comes back as an empty string, so each flag falls to its non-matching
 * branch.
 */
using System;
using Microsoft.VisualBasic;
using static Microsoft.VisualBasic.Strings;

namespace Zendelor.AddIn
{
  [X4DHandler(DCore.EDataHandlerType.Job, "Batch")]
  public class BatchSuperDocHandler : AddInManager.SuperDocBatchHandler
  {
    public override void OnJobEnter()
    {
      string propertyValue;

      // The field handlers read XGlobals.SPAP, and it starts out null, so this assignment must
      // happen before any of them runs.
      XGlobals.SPAP = IRIS.X4D.SPAP.Context_AccPay.GetInstance(this.App, this.ObjectFactory);
      XGlobals.App = this.App;

      XGlobals.SPAP.SPAP_DefaultFieldMapping = 1; // Y-Variante

      // Read Entry from SuperDoc
      propertyValue = GetSuperDocProperty(this.App.CurrentJob.SuperDoc, "UseMasterData");
      // Databaseless is true only for exactly "N". The comparison is binary, so "n" or an absent
      // property leaves it false.
      XGlobals.SPAP.SetConfigValueBoolean("Context:Databaseless", (StrComp(propertyValue, "N", CompareMethod.Binary) == 0));
      propertyValue = GetSuperDocProperty(this.App.CurrentJob.SuperDoc, "TaxAmount3");
      // This flag is off by default: the TaxAmount3 property turns on Enable_NetAmount3 only for
      // exactly "Y".
      if (StrComp(propertyValue, "Y", CompareMethod.Binary) == 0) XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_NetAmount3", true);
      else XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_NetAmount3", false);
      // The one ValueOfGoods property drives five flags: ValueOfGoods, Discount and ExtraCharges1
      // to 3. They are on by default and turn off only for exactly "N".
      propertyValue = GetSuperDocProperty(this.App.CurrentJob.SuperDoc, "ValueOfGoods");
      if (StrComp(propertyValue, "N", CompareMethod.Binary) == 0) XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_ValueOfGoods", false);
      else XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_ValueOfGoods", true);
      if (StrComp(propertyValue, "N", CompareMethod.Binary) == 0) XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_Discount", false);
      else XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_Discount", true);
      if (StrComp(propertyValue, "N", CompareMethod.Binary) == 0) XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_ExtraCharges1", false);
      else XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_ExtraCharges1", true);
      if (StrComp(propertyValue, "N", CompareMethod.Binary) == 0) XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_ExtraCharges2", false);
      else XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_ExtraCharges2", true);
      if (StrComp(propertyValue, "N", CompareMethod.Binary) == 0) XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_ExtraCharges3", false);
      else XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_ExtraCharges3", true);

      propertyValue = GetSuperDocProperty(this.App.CurrentJob.SuperDoc, "DocumentType");
      if (StrComp(propertyValue, "N", CompareMethod.Binary) == 0) XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_DocumentType", false);
      else XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_DocumentType", true);

      propertyValue = GetSuperDocProperty(this.App.CurrentJob.SuperDoc, "OrderNumberKeywordSearch");
      // Search mode is 0 for exactly "Y" and 1 otherwise, including when the property is absent.
      if (StrComp(propertyValue, "Y", CompareMethod.Binary) == 0) XGlobals.SPAP.SetConfigValueInteger("Context:OrderNumberSearchMode", 0);
      else XGlobals.SPAP.SetConfigValueInteger("Context:OrderNumberSearchMode", 1);

      propertyValue = GetSuperDocProperty(this.App.CurrentJob.SuperDoc, "AutoValidateInvoiceNumber");
      // The mapping is inverted: "Y" sets the flag to false, and anything else, including absent,
      // sets it true. AutoValidateDocumentType below works the same way.
      if (StrComp(propertyValue, "Y", CompareMethod.Binary) == 0) XGlobals.SPAP.SetConfigValueBoolean("InvoiceNumber_activated_clearing", false);
      else XGlobals.SPAP.SetConfigValueBoolean("InvoiceNumber_activated_clearing", true);
      propertyValue = GetSuperDocProperty(this.App.CurrentJob.SuperDoc, "AutoValidateDocumentType");
      if (StrComp(propertyValue, "Y", CompareMethod.Binary) == 0) XGlobals.SPAP.SetConfigValueBoolean("Approve_DocType_IfNoOrderReference", false);
      else XGlobals.SPAP.SetConfigValueBoolean("Approve_DocType_IfNoOrderReference", true);
      propertyValue = GetSuperDocProperty(this.App.CurrentJob.SuperDoc, "CreditorAcceptLeadingZeros");
      // These three flags are off by default and become true only for exactly "Y".
      XGlobals.SPAP.SetConfigValueBoolean("Creditor_Accept_Leading_Zeros", (StrComp(propertyValue, "Y", CompareMethod.Binary) == 0));
      propertyValue = GetSuperDocProperty(this.App.CurrentJob.SuperDoc, "Search1");
      XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_Search1", (StrComp(propertyValue, "Y", CompareMethod.Binary) == 0));
      propertyValue = GetSuperDocProperty(this.App.CurrentJob.SuperDoc, "Search2");
      XGlobals.SPAP.SetConfigValueBoolean("Fields:Enable_Search2", (StrComp(propertyValue, "Y", CompareMethod.Binary) == 0));

      // All config values above are written before this call; the language and event wiring come
      // after it.
      XGlobals.SPAP.OnJobEnter_CheckConfigAndAllocate();

      propertyValue = GetSuperDocProperty(this.App.CurrentJob.SuperDoc, "UserLanguage");
      // An absent UserLanguage is passed to SetLanguage as an empty string.
      XGlobals.SPAP.XBooster.SetLanguage(propertyValue);

      // Subscribes static CustomSPAPHandler methods to the booster region and document events and
      // to the creditor and debitor search events.
      XGlobals.SPAP.XBooster.CXBoostFuncDataRegionEvent += new IRIS.X4D.SPAP.CXBoostFuncRegionEventHandler(CustomSPAPHandler.Region_CustomBoosterFunc);
      XGlobals.SPAP.XBooster.CXBoostFuncDataDocumentEvent += new IRIS.X4D.SPAP.CXBoostFuncDocumentEventHandler(CustomSPAPHandler.Document_CustomBoosterFunc);

      XGlobals.SPAP.Project_CustomCreditorSearchEvent += new IRIS.X4D.SPAP.Project_CustomCreditorSearchEventHandler(CustomSPAPHandler.CustomCreditorSearch);
      XGlobals.SPAP.Project_CustomDebitorSearchEvent += new IRIS.X4D.SPCore.Project_CustomDebitorSearchEventHandler(CustomSPAPHandler.CustomDebitorSearch);

      string s1 = XGlobals.SPAP.GetConfigValueString("VersionDataScriptAddIn", XGlobals.DataScriptAddInVersion, "DataScript-AddIn version");

      // A job fixes amounts at two decimals, whereas OnExecuteCommand allows up to six.
      // SetCustomSystemConfig runs after these values are set.
      XGlobals.SPAP.Context.AmountsMinimalDecimal = 2;
      XGlobals.SPAP.Context.AmountsMaximalDecimal = 2;
      CustomSPAPHandler.SetCustomSystemConfig();
    }

    public override void OnJobCommit(DCore.EJobCompletionReason Reason, string Message)
    {
      XGlobals.SPAP.OnJobCommit_SetDocSplittingAndRouting(Reason, Message);
    }

    public override void OnJobCancel(DCore.EJobCompletionReason Reason, string Message)
    {
      // Reason and Message are not passed on; the context's OnJobCancel takes no arguments.
      XGlobals.SPAP.OnJobCancel();
    }

    /// <summary>
    /// Prepares the context without relying on OnJobEnter: it fetches the context again, resets it
    /// and allocates it. XGlobals.App is not set here. The return value is the string from
    /// SPAP.OnExecuteCommand.
    /// </summary>
    public override string OnExecuteCommand(string sCommand, string xmlCommandParams, string xmlCustomData)
    {
      XGlobals.SPAP = IRIS.X4D.SPAP.Context_AccPay.GetInstance(this.App, this.ObjectFactory);
      XGlobals.SPAP.Reset();
      XGlobals.SPAP.SPAP_DefaultFieldMapping = 1; // Y-Variante
      XGlobals.SPAP.OnJobEnter_CheckConfigAndAllocate();

      string s = XGlobals.SPAP.GetConfigValueString("VersionDataScriptAddIn", XGlobals.DataScriptAddInVersion, "DataScript-AddIn version");
      XGlobals.SPAP.Context.AmountsMinimalDecimal = 2;
      XGlobals.SPAP.Context.AmountsMaximalDecimal = 6;
      CustomSPAPHandler.SetCustomSystemConfig();

      return XGlobals.SPAP.OnExecuteCommand(sCommand, xmlCommandParams, xmlCustomData);
    }

    /// <summary>
    /// Each call creates a new DGraph and parses the UnregisteredProperties buffer again. It
    /// returns the value of the first string-typed root child whose Type matches PropertyName. A
    /// zero-size buffer, no match or only non-string nodes give string.Empty.
    /// </summary>
    private string GetSuperDocProperty(Zendelor.AddIn.DCore.SuperDoc sdDoc, string PropertyName)
    {
      Zendelor.AddIn.LibDGraph2.DGraph dgraph;
      byte[] bData;
      if (sdDoc.UserPropertySize["UnregisteredProperties"] > 0)
      {
        dgraph = this.ObjectFactory.CreateDGraph();
        bData = (byte[])sdDoc.UserProperty["UnregisteredProperties"];
        dgraph.LoadFromBuffer(bData);
        foreach (Zendelor.AddIn.LibDGraph2.DNode node in dgraph.Root.Children)
        {
          // CompareMethod.Text makes the name match case-insensitive, so "usemasterdata" matches
          // "UseMasterData". Callers compare the values with Binary, which is case-sensitive.
          if (node.DataTypeEnum == Zendelor.AddIn.LibDGraph2.EDatatypes.string_)
            if (StrComp(node.Type, PropertyName, CompareMethod.Text) == 0) return node.GetValueString();
        }
      }
      return string.Empty;
    }
  }
}
