// Stand-in for the engine's accounts-payable business library (IRIS.X4D.SPAP, IRIS.X4D.SPCore) as the
// add-ins X4DVerifyAddIn and X4DDataScriptAddIn use it: the context that holds the job's configuration and receives every
// Verify event and field check the add-ins forward. Each forward is recorded (Forwards), so the host
// sees what an add-in handed on. The field checks apply only the rules the add-ins' configuration
// names: a field switched off by "Fields:Enable_<Name>" = false passes, any other needs a value.
using System;
using System.Collections.Generic;
using System.Globalization;
using Zendelor.AddIn.DCore;
using Zendelor.AddIn.DRID;
using Zendelor.AddIn.Verify;

namespace IRIS.X4D.SPCore
{
    public class Project_CustomSearchArgs : EventArgs
    {
        public Field Field { get; set; }
    }

    public delegate void Project_CustomDebitorSearchEventHandler(object sender, Project_CustomSearchArgs args);
}

namespace IRIS.X4D.SPAP
{
    public class Project_CustomSearchArgs : EventArgs
    {
        public Field Field { get; set; }
    }

    public delegate void Project_CustomCreditorSearchEventHandler(object sender, Project_CustomSearchArgs args);

    public class Verify_ReformatRegionArgs : EventArgs
    {
        public Verify_ReformatRegionArgs(Field field, ERegionType regionType)
        {
            Field = field;
            RegionType = regionType;
        }

        public Field Field { get; private set; }

        public ERegionType RegionType { get; private set; }
    }

    public delegate void Verify_ReformatRegionEventHandler(object sender, Verify_ReformatRegionArgs e);

    public class CXBoostFuncRegionArgs : EventArgs
    {
        public int Mode { get; set; }

        public string Instruction { get; set; }
    }

    public class CXBoostFuncDocumentArgs : EventArgs
    {
        public int Mode { get; set; }

        public string Instruction { get; set; }
    }

    public delegate void CXBoostFuncRegionEventHandler(object sender, CXBoostFuncRegionArgs args);

    public delegate void CXBoostFuncDocumentEventHandler(object sender, CXBoostFuncDocumentArgs args);

    /// <summary>One call an add-in handed on to the context.</summary>
    public sealed class Forward
    {
        public Forward(string name, object[] args)
        {
            Name = name;
            Args = args;
        }

        public string Name { get; private set; }

        public object[] Args { get; private set; }
    }

    /// <summary>Amount settings of the context.</summary>
    public class CContext
    {
        public int AmountsMinimalDecimal { get; set; }

        public int AmountsMaximalDecimal { get; set; }
    }

    /// <summary>The learning (booster) part: its language, its log and its custom rule events.</summary>
    public class CXBooster
    {
        public string Language { get; private set; }

        public List<string> Log { get; private set; } = new List<string>();

        public event CXBoostFuncRegionEventHandler CXBoostFuncDataRegionEvent;

        public event CXBoostFuncDocumentEventHandler CXBoostFuncDataDocumentEvent;

        public void SetLanguage(string language)
        {
            Language = language;
        }

        public void LogMessage(string source, string message, bool verbose, ELogMsgCategory category)
        {
            Log.Add(category + " " + source + ": " + message);
        }
    }

    public class Context_AccPay
    {
        private static readonly Dictionary<Controller, Context_AccPay> instances = new Dictionary<Controller, Context_AccPay>();
        private readonly Dictionary<string, object> config = new Dictionary<string, object>();

        private Context_AccPay(Controller app, ObjectFactory objectFactory)
        {
            App = app;
            ObjectFactory = objectFactory;
            Context = new CContext();
            XBooster = new CXBooster();
            Forwards = new List<Forward>();
        }

        /// <summary>One context for each engine controller (client), made on first request.</summary>
        public static Context_AccPay GetInstance(Controller app, ObjectFactory objectFactory)
        {
            lock (instances)
            {
                Context_AccPay context;
                if (!instances.TryGetValue(app, out context))
                    instances[app] = context = new Context_AccPay(app, objectFactory);
                return context;
            }
        }

        public Controller App { get; private set; }

        public ObjectFactory ObjectFactory { get; private set; }

        public CContext Context { get; private set; }

        public CXBooster XBooster { get; private set; }

        public List<Forward> Forwards { get; private set; }

        public IReadOnlyDictionary<string, object> ConfigValues
        {
            get { return config; }
        }

        public bool Allocated { get; private set; }

        public int SPAP_DefaultFieldMapping { get; set; }

        public event Verify_ReformatRegionEventHandler Verify_ReFormatRegionEvent;

        public event Project_CustomCreditorSearchEventHandler Project_CustomCreditorSearchEvent;

        public event IRIS.X4D.SPCore.Project_CustomDebitorSearchEventHandler Project_CustomDebitorSearchEvent;

        private void Record(string name, params object[] args)
        {
            Forwards.Add(new Forward(name, args));
        }

        // Configuration

        public void SetConfigValueBoolean(string key, bool value)
        {
            config[key] = value;
        }

        public void SetConfigValueInteger(string key, int value)
        {
            config[key] = value;
        }

        /// <summary>The stored value, else the default, which is stored from then on.</summary>
        public string GetConfigValueString(string key, string defaultValue, string description)
        {
            object value;
            if (!config.TryGetValue(key, out value))
                config[key] = value = defaultValue;
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public void Reset()
        {
            Record("Reset");
            config.Clear();
            Allocated = false;
            SPAP_DefaultFieldMapping = 0;
            Context = new CContext();
        }

        public void OnJobEnter_CheckConfigAndAllocate()
        {
            Record("OnJobEnter_CheckConfigAndAllocate");
            Allocated = true;
        }

        // Job and document events (data script)

        public void OnJobCommit_SetDocSplittingAndRouting(EJobCompletionReason reason, string message)
        {
            Record("OnJobCommit_SetDocSplittingAndRouting", reason, message);
        }

        public void OnJobCancel()
        {
            Record("OnJobCancel");
            Allocated = false;
        }

        public string OnExecuteCommand(string command, string xmlCommandParams, string xmlCustomData)
        {
            Record("OnExecuteCommand", command, xmlCommandParams, xmlCustomData);
            return string.Empty;
        }

        public void OnComplete_DocSplitter(SuperDoc superDoc, RID result)
        {
            Record("OnComplete_DocSplitter", superDoc, result);
        }

        // Field checks (data script)

        private bool Check(string name, RID result, Field field, params object[] flags)
        {
            object[] args = new object[2 + flags.Length];
            args[0] = result;
            args[1] = field;
            flags.CopyTo(args, 2);
            Record(name, args);

            object enabled;
            if (config.TryGetValue("Fields:Enable_" + field.Name, out enabled) && !(bool)enabled)
                return true;
            return !string.IsNullOrEmpty(field.Value.Text);
        }

        public bool OnApprove_Field(RID result, Field field, bool a, bool b) { return Check("OnApprove_Field", result, field, a, b); }
        public bool OnApprove_Payment(RID result, Field field, bool a, bool b) { return Check("OnApprove_Payment", result, field, a, b); }
        public bool OnApprove_Currency1(RID result, Field field, bool a, bool b) { return Check("OnApprove_Currency1", result, field, a, b); }
        public bool OnApprove_DueDate(RID result, Field field, bool a, bool b) { return Check("OnApprove_DueDate", result, field, a, b); }
        public bool OnApprove_ServiceDate(RID result, Field field, bool a, bool b) { return Check("OnApprove_ServiceDate", result, field, a, b); }
        public bool OnApprove_InvoiceNumber(RID result, Field field, bool a) { return Check("OnApprove_InvoiceNumber", result, field, a); }
        public bool OnApprove_DocTyp(RID result, Field field, bool a) { return Check("OnApprove_DocTyp", result, field, a); }
        public bool OnApprove_PaymentType(RID result, Field field) { return Check("OnApprove_PaymentType", result, field); }
        public bool OnValidate_InvoiceDate(RID result, Field field) { return Check("OnValidate_InvoiceDate", result, field); }
        public bool OnValidate_DocTyp(RID result, Field field) { return Check("OnValidate_DocTyp", result, field); }
        public bool OnValidate_Percentage(RID result, Field field) { return Check("OnValidate_Percentage", result, field); }
        public bool OnValidate_PosPriceUnit(RID result, Field field) { return Check("OnValidate_PosPriceUnit", result, field); }

        // Verify events

        public void Verify_OnStart() { Record("Verify_OnStart"); }
        public void Verify_OnExit() { Record("Verify_OnExit"); }
        public void Verify_OnJobLoad() { Record("Verify_OnJobLoad"); }
        public void Verify_OnJobCommit() { Record("Verify_OnJobCommit"); }
        public void Verify_OnJobCancel() { Record("Verify_OnJobCancel"); }
        public void Verify_OnDocEnter() { Record("Verify_OnDocEnter"); }
        public void Verify_OnDocExit(bool docCheck) { Record("Verify_OnDocExit", docCheck); }
        public void Verify_OnPrepareDocEnter(SuperDoc superDoc, bool rebuild) { Record("Verify_OnPrepareDocEnter", superDoc, rebuild); }
        public void Verify_OnEndNavigation(ENavigationMode mode) { Record("Verify_OnEndNavigation", mode); }
        public void Verify_OnGroupCreated() { Record("Verify_OnGroupCreated"); }
        public void Verify_OnChangeUILanguage() { Record("Verify_OnChangeUILanguage"); }
        public void Verify_OnAddTableRow(int rowIndex) { Record("Verify_OnAddTableRow", rowIndex); }
        public void Verify_OnFieldActivated(Control fieldControl) { Record("Verify_OnFieldActivated", fieldControl); }
        public void Verify_OnFieldChange(Control fieldControl) { Record("Verify_OnFieldChange", fieldControl); }
        public void Verify_OnSelectRow(Field field, int row, bool select) { Record("Verify_OnSelectRow", field, row, select); }
        public void Verify_Reformat_CheckDocType(Field field) { Record("Verify_Reformat_CheckDocType", field); }

        public bool Verify_OnCreateField(string fieldName)
        {
            Record("Verify_OnCreateField", fieldName);
            return true;
        }

        public EReturnValue Verify_OnFieldExit(Field field)
        {
            Record("Verify_OnFieldExit", field);
            return EReturnValue.RET_CONTINUE;
        }

        public string[] Verify_OnFieldGetCompletions(Field field)
        {
            Record("Verify_OnFieldGetCompletions", field);
            return new string[0];
        }

        public string Verify_OnGetDocumentDisplayName(string documentName)
        {
            Record("Verify_OnGetDocumentDisplayName", documentName);
            return documentName;
        }

        public string Verify_OnGetFieldDisplayName(string fieldName)
        {
            Record("Verify_OnGetFieldDisplayName", fieldName);
            return fieldName;
        }

        public EReturnValue Verify_OnLeaveIncompleteDoc()
        {
            Record("Verify_OnLeaveIncompleteDoc");
            return EReturnValue.RET_CONTINUE;
        }

        public EReturnValue Verify_OnLeaveIncompleteJob()
        {
            Record("Verify_OnLeaveIncompleteJob");
            return EReturnValue.RET_CONTINUE;
        }

        public EReturnValue Verify_OnLeaveSuperDoc(SuperDoc superDoc)
        {
            Record("Verify_OnLeaveSuperDoc", superDoc);
            return EReturnValue.RET_CONTINUE;
        }

        public DBDialogConfig Verify_OnPrepareDBSearch(Field field)
        {
            Record("Verify_OnPrepareDBSearch", field);
            return null;
        }

        /// <summary>A click on the image puts the word there into the current field, which is then
        /// reformatted through Verify_ReFormatRegionEvent.</summary>
        public void Verify_OnMouseClickEx(int x, int y, EKeyShift flags)
        {
            Record("Verify_OnMouseClickEx", x, y, flags);
            ReformatCurrentRegion();
        }

        /// <summary>A rectangle drawn on the image fills the current field the same way; true when a
        /// field was reformatted.</summary>
        public bool Verify_OnSelectImageRectEx(int x1, int x2, int y1, int y2, EKeyShift flags)
        {
            Record("Verify_OnSelectImageRectEx", x1, x2, y1, y2, flags);
            return ReformatCurrentRegion();
        }

        private bool ReformatCurrentRegion()
        {
            Field field = App.Component.ToVerify().CurrentRegion as Field;
            Verify_ReformatRegionEventHandler handler = Verify_ReFormatRegionEvent;
            if (field == null || handler == null)
                return false;
            handler(this, new Verify_ReformatRegionArgs(field, field.RegionType));
            return true;
        }

        // Verify menu commands

        public void Verify_Menu(string functionName) { Record("Verify_Menu", functionName); }
        public void Verify_Menu_Information(int id) { Record("Verify_Menu_Information", id); }
        public void Verify_Menu_Functions(int id) { Record("Verify_Menu_Functions", id); }
        public void Verify_Menu_Workflow(int id) { Record("Verify_Menu_Workflow", id); }
        public void Verify_Menu_Training(int id) { Record("Verify_Menu_Training", id); }
        public void Verify_Menu_Clearing(int id) { Record("Verify_Menu_Clearing", id); }
        public void Verify_Menu_BoosterMain(int id) { Record("Verify_Menu_BoosterMain", id); }
        public void Verify_Menu_BoosterMaster(int id) { Record("Verify_Menu_BoosterMaster", id); }
        public void Verify_Menu_BoosterLearn(int id) { Record("Verify_Menu_BoosterLearn", id); }
        public void Verify_Menu_Support(int id) { Record("Verify_Menu_Support", id); }
        public void Verify_Menu_Extension1(int id) { Record("Verify_Menu_Extension1", id); }
        public void Verify_Menu_Extension2(int id) { Record("Verify_Menu_Extension2", id); }
    }
}
