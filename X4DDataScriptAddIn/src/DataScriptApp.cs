/*
 * Entry point of the add-in. Each public hook forwards to AddInManager.DataScriptDispatcher with
 * the executing assembly and this instance, so the dispatcher resolves handlers inside this
 * add-in. The constructor wires private Startup and Shutdown handlers through hiding events, and
 * FinishInitialization and OnShutdown raise them. Startup stores the add-in version in XGlobals,
 * and FreeWrapperRessources releases wrappers and forces garbage collection.
 */
using System;
using Microsoft.VisualStudio.Tools.Applications.Contract;
using System.Collections;
using System.Runtime.Remoting;
using Microsoft.VisualBasic;

namespace Zendelor.AddIn
{
	[EntryPoint(0)]
	public sealed class DataScriptApp : DataScriptApplication
	{

		/// <summary>
		/// Backing delegate for the hiding Startup event, raised only in FinishInitialization, so
		/// handlers added after that call never run.
		/// </summary>
		private EventHandler StartupEvent;

		private EventHandler ShutdownEvent;

		/// <summary>
		/// Declared with new, so subscriptions made through a DataScriptApp reference land here,
		/// not on the base event of the same name.
		/// </summary>
		public new event EventHandler Startup {
			add { StartupEvent += value; }
			remove { StartupEvent -= value; }
		}

		public new event EventHandler Shutdown {
			add { ShutdownEvent += value; }
			remove { ShutdownEvent -= value; }
		}

		/// <summary>
		/// Shared by all instances; the constructor adds one WeakReference per instance, and a
		/// WeakReference does not keep that instance from being collected.
		/// </summary>
		private static ArrayList __ENCList = new ArrayList();


		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public void InitializeAddIn(Zendelor.AddIn.AddInManager.EAddInStartMode StartMode)
		{
			Zendelor.AddIn.AddInManager.DataScriptDispatcher.InitializeAddIn(System.Reflection.Assembly.GetExecutingAssembly(), this, StartMode);
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public void UpdateHost()
		{
			Zendelor.AddIn.AddInManager.DataScriptDispatcher.UpdateHost(System.Reflection.Assembly.GetExecutingAssembly(), this);
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public bool ExistsDataScriptEvent(Zendelor.AddIn.AddInManager.EDataHandlerType HandlerType, string EventName, string Identifier)
		{
			return Zendelor.AddIn.AddInManager.DataScriptDispatcher.ExistsDataScriptEvent(System.Reflection.Assembly.GetExecutingAssembly(), this, HandlerType, EventName, Identifier);
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public object FireDataScriptEventRemote(Zendelor.AddIn.AddInManager.EDataHandlerType HandlerType, string EventName, string Identifier, object[] Parameters)
		{
			// Unlike the Exists checks, the Fire methods also pass this.App so the dispatcher has
			// the application object; the IntPtr variant adds ParameterTypes next to the raw
			// parameters.
			return Zendelor.AddIn.AddInManager.DataScriptDispatcher.FireDataScriptEventRemote(System.Reflection.Assembly.GetExecutingAssembly(), this, this.App, HandlerType, EventName, Identifier, Parameters);
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public object FireDataScriptEventIntPtr(Zendelor.AddIn.AddInManager.EDataHandlerType HandlerType, string EventName, string Identifier, object[] Parameters, string[] ParameterTypes)
		{
			return Zendelor.AddIn.AddInManager.DataScriptDispatcher.FireDataScriptEventIntPtr(System.Reflection.Assembly.GetExecutingAssembly(), this, this.App, HandlerType, EventName, Identifier, Parameters, ParameterTypes);
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public bool ExistsConstraint(Zendelor.AddIn.AddInManager.EDataHandlerType HandlerType, string DocumentName, string ConstraintName)
		{
			return Zendelor.AddIn.AddInManager.DataScriptDispatcher.ExistsConstraint(System.Reflection.Assembly.GetExecutingAssembly(), this, HandlerType, DocumentName, ConstraintName);
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public Zendelor.AddIn.AddInManager.EConstraintReturnValue FireConstraintRemote(Zendelor.AddIn.AddInManager.EDataHandlerType HandlerType, string DocumentName, string ConstraintName, Zendelor.AddIn.DRID.RID Result, Zendelor.AddIn.AddInManager.FieldDictionary Fields)
		{
			// Result and Fields arrive here as a RID and a FieldDictionary, while
			// FireConstraintIntPtr takes them as an IntPtr and a FieldDictionaryIntPtr.
			return Zendelor.AddIn.AddInManager.DataScriptDispatcher.FireConstraintRemote(System.Reflection.Assembly.GetExecutingAssembly(), this, this.App, HandlerType, DocumentName, ConstraintName, Result, Fields);
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public Zendelor.AddIn.AddInManager.EConstraintReturnValue FireConstraintIntPtr(Zendelor.AddIn.AddInManager.EDataHandlerType HandlerType, string DocumentName, string ConstraintName, IntPtr Result, Zendelor.AddIn.AddInManager.FieldDictionaryIntPtr Fields)
		{
			return Zendelor.AddIn.AddInManager.DataScriptDispatcher.FireConstraintIntPtr(System.Reflection.Assembly.GetExecutingAssembly(), this, this.App, HandlerType, DocumentName, ConstraintName, Result, Fields);
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public DataScriptApp(System.AddIn.Contract.Collections.IRemoteArgumentArrayContract initArgs)
			: base(initArgs)
		{
			// Subscribing here makes StartupEvent non-null by the time FinishInitialization runs,
			// unless the handler is removed first.
			this.Startup += DataScriptApp_Startup;
			this.Shutdown += DataScriptApp_Shutdown;
			__ENCList.Add(new WeakReference(this));
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		protected override string PrimaryCookie {
			get { return "DataScriptApp"; }
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void OnStartup()
		{
			base.OnStartup();
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void FinishInitialization()
		{
			// Startup handlers run only after the base initialization has returned.
			base.FinishInitialization();
			if (this.StartupEvent != null) {
				this.StartupEvent(this, EventArgs.Empty);
			}
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void OnShutdown()
		{
			// Shutdown handlers run before the base shutdown logic; the null check skips the call
			// when every handler has been removed.
			if (this.ShutdownEvent != null) {
				this.ShutdownEvent(this, EventArgs.Empty);
			}
			base.OnShutdown();
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public void FreeWrapperRessources()
		{
			// The wrapper list is released first, so the collections that follow can reclaim what
			// it referenced.
			WrapperList.FreeWrapperList();
			// GetTotalMemory(true) collects before measuring, and that measured byte count is
			// removed as memory pressure before another full collection.
			System.GC.RemoveMemoryPressure(System.GC.GetTotalMemory(true));
			System.GC.Collect();
		}

		private void DataScriptApp_Startup(object sender, EventArgs e)
		{
			// The reported version is this literal, assigned on each startup, so editing it
			// changes what XGlobals holds.
			XGlobals.DataScriptAddInVersion = "6.1.2.1";
		}

		private void DataScriptApp_Shutdown(object sender, EventArgs e)
		{
		}

	}
}
