#region Windows-Formulare-Generator generierter Code
using System;
using System.Collections.Generic;
using System.AddIn;
using System.AddIn.Contract.Collections;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualStudio.Tools.Applications;
using Microsoft.VisualStudio.Tools.Applications.Contract;
using System.Data;

// - Für VisualDesigner-Addins
using Zendelor.AddIn;

using Zendelor.AddIn.DCore;
using Zendelor.AddIn.DRID;
using Zendelor.AddIn.Verify;

using System.Windows.Forms;
using Zendelor.AddIn.LibDGraph2;

namespace Zendelor.AddIn
{
    /// <summary>
    /// Index 0 marks this class as the entry point the host loads for this add-in.
    /// </summary>
    [Microsoft.VisualStudio.Tools.Applications.Contract.EntryPoint(0)]
    public sealed class VerifyApp : VerifyApplication
    {
        // Allgemeine Visual Designer ONE Ereignisse
        private System.EventHandler StartupEvent;
        private System.EventHandler ShutdownEvent;

        /// <summary>
        /// Holds weak references only, so registering an instance here never keeps it alive.
        /// </summary>
        private static System.Collections.ArrayList __ENCList = new System.Collections.ArrayList();

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public object FireComponentEventIntPtr(string EventName, object[] Parameters, string[] ParameterTypes)
        {
            // Named component events are routed through the host dispatcher together with this
            // assembly and this instance.
            return Zendelor.AddIn.AddInManager.DataScriptDispatcher.FireComponentEventIntPtr(System.Reflection.Assembly.GetExecutingAssembly(), this, EventName, Parameters, ParameterTypes);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public VerifyApp(IRemoteArgumentArrayContract initArgs) : 
                base(initArgs)
        {
            __ENCList.Add(new System.WeakReference(this));
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override string PrimaryCookie
        {
            get
            {
                return ("VerifyApp");
            }
        }

        public event System.EventHandler Startup
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            [System.Diagnostics.DebuggerNonUserCode()]
            add
            {
                StartupEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            [System.Diagnostics.DebuggerNonUserCode()]
            remove
            {
                StartupEvent -= value;
            }
        }

        public event System.EventHandler Shutdown
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            [System.Diagnostics.DebuggerNonUserCode()]
            add
            {
                ShutdownEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            [System.Diagnostics.DebuggerNonUserCode()]
            remove
            {
                ShutdownEvent -= value;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnStartup()
        {
            base.OnStartup();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            // Startup subscribers run only after the base initialisation has finished, so they can
            // rely on the host objects being ready.
            base.FinishInitialization();
            // - Manuell hinzugefügt
            EventHandler __Event;
            __Event = this.StartupEvent;
            if ((__Event != null))
            {
                __Event(this, System.EventArgs.Empty);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            // - Manuell hinzugefügt
            EventHandler __Event;
            // Shutdown subscribers run before base.OnShutdown, while the host objects are still
            // available.
            __Event = this.ShutdownEvent;
            if ((__Event != null))
            {
                __Event(this, System.EventArgs.Empty);
            }
            // -Ende - Manuell hinzugefügt
            base.OnShutdown();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public  void FreeWrapperRessources()
        {
        	WrapperList.FreeWrapperList();
        	// GetTotalMemory(true) performs a collection before it returns the size. That size is
        	// then taken off the memory pressure, and a further collection follows.
        	System.GC.RemoveMemoryPressure(System.GC.GetTotalMemory(true));
        	System.GC.Collect();
        }

        #endregion

        #region Ereignishandler
        // Ab hier folgen die Ereignishandler. Per Doppelklick auf ein Ereignis wird im Codeeditor
        // ein Ereignis-Handler erzeugt. Dieses kann dann bearbeitet werden. In den
        // Ereignisroutinen kann der entsprechende Code implementiert werden.

        public override void OnJobListPrepare(Zendelor.AddIn.LibDGraph2.DGraph Graph)
        {
            // Index 2 is the "EN" column of ValueTable, used when the user's language has no
            // column.
            int DisplayIndex = 2;
            string[][] ValueTable;
            Dictionary <int, string> LCIDMap;
            string sCulture;
            int k;
            DNode dColumns, dCol;
            string[] row;
			
			
            // Row 0 holds the language codes. Each later row holds the column key, one caption per
            // language, and the column width as its last element. Column order must match the
            // header row.
            ValueTable = new string[][]{new string[] {"Name", "DE", "EN", "FR", "NL", "IT", "ES", "PT", "HU", Conversions.ToString(0)}, new string[] {"BatchId", "Stapel", "Batch", "Lot", "Batch", "Batch", "Lote", "Lote", "Köteg", Conversions.ToString(140)}, new string[] {"BirthDate", "Scandatum", "Scan date", "Date numérisation", "Scan datum", "Data di acquisizione", "Fecha de exploración", "Data de digitalização", "Beolvasás dátuma", Conversions.ToString(140)}, new string[] {"LastCheck", "Letzt Überprüfung", "Last check", "Dernière vérification", "Laatste controle", "Ultima verifica", "Última comprobación", "Last check", "Legutóbbi ellenőrzés", Conversions.ToString(140)}};
            LCIDMap = new Dictionary <int, string>();
            foreach (System.Globalization.CultureInfo aCulture in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures))
            {
                // Several specific cultures can share one LCID; only the first one is kept.
                if (!LCIDMap.ContainsKey(aCulture.LCID))
                    LCIDMap.Add(aCulture.LCID, aCulture.TwoLetterISOLanguageName.ToUpper());
            }

            // Stays "EN" when the component's LanguageID is not a known specific culture.
            sCulture = "EN";
            // Falls nicht gefunden
            if ((LCIDMap.ContainsKey(this.Component.LanguageID))) 
                sCulture = LCIDMap[this.Component.LanguageID];
            // This one LanguageID can map to "EN" here, so its language code is taken from the
            // LCID 0xC0A entry instead.
            if ((Operators.CompareString(sCulture, "EN", false) == 0) && (this.Component.LanguageID == 0x40A)) 
                sCulture = LCIDMap[0xC0A] ;

            row = ValueTable[0];

            // The last header entry sits in the width column and is not a language code, so it is
            // excluded from the search.
            for (k = 1; k <= (row.Length - 2); k++)
            {
                if ((Operators.CompareString(row[k], sCulture, false)) == 0)
                {
                    DisplayIndex = k;
                    break;
                }
            }
            // built columns for job list
            dColumns = Graph.CreateChild("COLUMNS");
            // Row 0 is the header and is skipped. One COLUMN node is created per data row.
            for (k = 1; k <= (ValueTable.GetLength(0) - 1); k++)
            {
                dCol = dColumns.CreateChild("COLUMN");
                row = ValueTable[k];
                dCol.Attribute["Name"] = row[0];
                dCol.Attribute["Display_Name"] = row[DisplayIndex];
                // The width is taken from the last element of the row, e.g. 140 for BatchId.
                dCol.SetValueInt(Conversions.ToInteger(row[(row.GetLength(0) - 1)]));
                // Only the BatchId column is marked as the sort column.
                if (Operators.CompareString(row[0], "BatchId", false) == 0)
                    dCol.Attribute["Sort"] = "1";
            }
        }

        public override void OnStart()
        {
            // This version string is passed later as the default for the "VersionVerifyAddIn"
            // config value when a job loads.
            XGlobals.VerifyAddInVersion = "6.1.1.0";

            XGlobals.App = this.App;

            // Processing is disabled only when a client database exists and ClientId is 0. Without
            // a client database it is always enabled.
            if (this.App.Config.ClientDbExists)
            {
                if (this.App.Config.ClientId == 0)
                    XGlobals.SPAPavailable = false;
                else
                    XGlobals.SPAPavailable = true;

            }
            else
            { XGlobals.SPAPavailable = true; }



            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
            {
                //  Die Context soll nur für diesen Client gültig sein
                XGlobals.SPAP = IRIS.X4D.SPAP.Context_AccPay.GetInstance(this.App, this.ObjectFactory);
                // Settings are loaded here, so every later Verify_* call depends on this having
                // run while SPAPavailable is true.
                XGlobals.SPAP.Verify_OnStart(); // Settings werden geladen

            }
        }

        public override void OnDocEnter()
        {

            // AddIns are only starting if no connection-data has been set or the client is set greater '0'

            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnDocEnter();
        }

        public override void OnDocExit(bool DocCheck)
        {

            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnDocExit(DocCheck);

        }

        public override void OnEndNavigation(Zendelor.AddIn.Verify.ENavigationMode Mode)
        {

            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnEndNavigation(Mode);

        }

        public override void OnExit()
        {
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnExit();

        }

        /// <summary>
        /// When processing is disabled, field creation is always allowed.
        /// </summary>
        public override bool OnCreateField(string FieldName)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                return XGlobals.SPAP.Verify_OnCreateField(FieldName);
            else
                return true;
        }

        public override void OnFieldActivated(Zendelor.AddIn.Verify.Control FieldControl)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnFieldActivated(FieldControl);


        }

        public override void OnFieldChange(Zendelor.AddIn.Verify.Control FieldControl)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnFieldChange(FieldControl);

        }

        /// <summary>
        /// When processing is disabled, the user may always continue leaving the field.
        /// </summary>
        public override Zendelor.AddIn.Verify.EReturnValue OnFieldExit(Zendelor.AddIn.DRID.Field Field)
        {

            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                return XGlobals.SPAP.Verify_OnFieldExit(Field);
            else
                return EReturnValue.RET_CONTINUE;

        }

        /// <summary>
        /// A null result means no completions are offered when processing is disabled.
        /// </summary>
        public override string[] OnFieldGetCompletions(Zendelor.AddIn.DRID.Field Field)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                return XGlobals.SPAP.Verify_OnFieldGetCompletions(Field);
            else
                return null;

        }

        /// <summary>
        /// When processing is disabled, the host's own name is returned unchanged.
        /// </summary>
        public override string OnGetDocumentDisplayName(string DocumentName)
        {

            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                return XGlobals.SPAP.Verify_OnGetDocumentDisplayName(DocumentName);
            else
                return DocumentName;

        }

        /// <summary>
        /// When processing is disabled, the field name is shown as is.
        /// </summary>
        public override string OnGetFieldDisplayName(string FieldName)
        {

            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                return XGlobals.SPAP.Verify_OnGetFieldDisplayName(FieldName);
            else
                return FieldName;

        }

        public override void OnGroupCreated()
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnGroupCreated();

        }

        public override void OnJobCancel()
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnJobCancel();

        }

        public override void OnJobCommit()
        {

            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnJobCommit();

        }

        public override void OnJobLoad()
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
            {
                XGlobals.SPAP.Verify_OnJobLoad();

                // Passes the add-in version as the default value for the config entry.
                string sVersion = XGlobals.SPAP.GetConfigValueString("VersionVerifyAddIn", XGlobals.VerifyAddInVersion, "Verify-AddIn version");
            }
        }

        public override Zendelor.AddIn.Verify.EReturnValue OnLeaveIncompleteDoc()
        {
            // When processing is disabled, the enum's default (zero) value is returned.
            EReturnValue retVal = default(EReturnValue);
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                retVal = XGlobals.SPAP.Verify_OnLeaveIncompleteDoc();

            return retVal;
        }

        public override Zendelor.AddIn.Verify.EReturnValue OnLeaveIncompleteJob()
        {
            // As in OnLeaveIncompleteDoc, the enum's zero value is returned when processing is
            // disabled.
            Zendelor.AddIn.Verify.EReturnValue retVal = default(Zendelor.AddIn.Verify.EReturnValue);

            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                retVal = XGlobals.SPAP.Verify_OnLeaveIncompleteJob();

            return retVal;
        }

        public override Zendelor.AddIn.Verify.EReturnValue OnLeaveSuperDoc(Zendelor.AddIn.DCore.SuperDoc Superdoc)
        {
            EReturnValue retVal = default(EReturnValue);
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                retVal = XGlobals.SPAP.Verify_OnLeaveSuperDoc(Superdoc);

            return retVal;
        }

        public override void OnMouseClickEx(int x, int y, EKeyShift Flags)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
            {
                // The reformat handler is attached only for the duration of this call, so region
                // events raised by the click reach ReFormatField. Detaching afterwards keeps
                // handlers from piling up across clicks.
                XGlobals.SPAP.Verify_ReFormatRegionEvent += CustomVerifyFunction;
                XGlobals.SPAP.Verify_OnMouseClickEx(x, y, Flags);
                XGlobals.SPAP.Verify_ReFormatRegionEvent -= CustomVerifyFunction;
            }
        }

        public override Zendelor.AddIn.Verify.DBDialogConfig OnPrepareDBSearch(Zendelor.AddIn.DRID.Field Field)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                return XGlobals.SPAP.Verify_OnPrepareDBSearch(Field);
            else
                return null;

        }

        public override void OnPrepareDocEnter(Zendelor.AddIn.DCore.SuperDoc Superdoc, bool Rebuild)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnPrepareDocEnter(Superdoc, Rebuild);

        }



        public override bool OnSelectImageRectEx(Zendelor.AddIn.Verify.Rect Rect, Zendelor.AddIn.Verify.EKeyShift Flags)
        {
            // False when processing is disabled.
            bool retValue = false;
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
            {
                // Same attach, call, detach pattern as OnMouseClickEx, so a selected rectangle can
                // trigger field reformatting.
                XGlobals.SPAP.Verify_ReFormatRegionEvent += CustomVerifyFunction;
                retValue = XGlobals.SPAP.Verify_OnSelectImageRectEx(Rect.x1, Rect.x2, Rect.y1, Rect.y2, Flags);
                XGlobals.SPAP.Verify_ReFormatRegionEvent -= CustomVerifyFunction;
            }

            return retValue;
        }

        public override void OnSelectRow(Zendelor.AddIn.DRID.Field Field, int Row)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnSelectRow(Field, Row, true);

        }

        public override void OnChangeUILanguage()
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnChangeUILanguage();
        }

        public override void OnAddTableRow(int RowIndex)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_OnAddTableRow(RowIndex);
        }

        #endregion
        public void Verify_Menu_Information(int ID)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu_Information(ID);
        }


        public void Verify_Menu_Functions(int ID)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu_Functions(ID);
        }

        public void Verify_Menu_Workflow(int ID)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu_Workflow(ID);
        }
        public void Verify_Menu_Training(int ID)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu_Training(ID);
        }
        public void Verify_Menu_Clearing(int ID)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu_Clearing(ID);
        }

        public void Verify_Menu_BoosterMain(int ID)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu_BoosterMain(ID);
        }

        public void Verify_Menu_BoosterMaster(int ID)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu_BoosterMaster(ID);
        }

        public void Verify_Menu_BoosterLearn(int ID)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu_BoosterLearn(ID);
        }

        public void Verify_Menu_Support(int ID)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu_Support(ID);
        }
        public void Verify_Menu_Extension1(int ID)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu_Extension1(ID);
        }
        public void Verify_Menu_Extension2(int ID)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu_Extension2(ID);
        }

        /// <summary>
        /// Menu commands are forwarded by function name. Nothing happens when processing is
        /// disabled.
        /// </summary>
        public void Verify_Menu(string FunctionName)
        {
            // AddIns are only starting if no connection-data has been set or the client is set greater '0'
            if (XGlobals.SPAPavailable)
                XGlobals.SPAP.Verify_Menu(FunctionName);
        }


        [System.CLSCompliant(false)]
        public  void CustomVerifyFunction(Object sender, IRIS.X4D.SPAP.Verify_ReformatRegionArgs e)
        {
            // Reformats the field carried by the event, using the region type from the event args.
            XGlobals.ReFormatField(e.Field, e.RegionType, this.App, XGlobals.SPAP);
        }
    }
}
