// Stand-in for the extraction engine's add-in entry bases (Zendelor.AddIn.VerifyApplication,
// DataScriptApplication), its handler attribute, its wrapper list and the host side that loads an add-in
// assembly through its [EntryPoint] class, as the add-ins X4DVerifyAddIn and X4DDataScriptAddIn use them.
using System;
using System.AddIn.Contract.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio.Tools.Applications;
using Microsoft.VisualStudio.Tools.Applications.Contract;
using Zendelor.AddIn.DCore;
using Zendelor.AddIn.DRID;
using Zendelor.AddIn.LibDGraph2;
using Zendelor.AddIn.Verify;

namespace Zendelor.AddIn
{
    /// <summary>Binds a handler class to a handler kind and a name (field, job or document).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class X4DHandlerAttribute : Attribute
    {
        public X4DHandlerAttribute(EDataHandlerType handlerType, string identifier)
        {
            HandlerType = handlerType;
            Identifier = identifier;
        }

        public EDataHandlerType HandlerType { get; private set; }

        public string Identifier { get; private set; }
    }

    /// <summary>The wrappers the engine made around its objects for an add-in; freed on request.</summary>
    public static class WrapperList
    {
        private static readonly List<IDisposable> wrappers = new List<IDisposable>();

        public static void Add(IDisposable wrapper)
        {
            lock (wrappers)
                wrappers.Add(wrapper);
        }

        public static void FreeWrapperList()
        {
            lock (wrappers)
            {
                foreach (IDisposable wrapper in wrappers)
                    wrapper.Dispose();
                wrappers.Clear();
            }
        }
    }

    /// <summary>
    /// Entry base of a Verify add-in: the Verify client calls these hooks; without an override each
    /// lets the client go on as it would without the add-in.
    /// </summary>
    public abstract class VerifyApplication : EntryPointBase
    {
        protected VerifyApplication(IRemoteArgumentArrayContract initArgs) : base(initArgs)
        {
        }

        public Controller App { get; internal set; }

        public Component Component { get; internal set; }

        public ObjectFactory ObjectFactory { get; internal set; }

        public virtual void OnStart() { }
        public virtual void OnExit() { }
        public virtual void OnJobListPrepare(DGraph Graph) { }
        public virtual void OnJobLoad() { }
        public virtual void OnJobCommit() { }
        public virtual void OnJobCancel() { }
        public virtual void OnDocEnter() { }
        public virtual void OnDocExit(bool DocCheck) { }
        public virtual void OnPrepareDocEnter(SuperDoc Superdoc, bool Rebuild) { }
        public virtual void OnEndNavigation(ENavigationMode Mode) { }
        public virtual bool OnCreateField(string FieldName) { return true; }
        public virtual void OnFieldActivated(Control FieldControl) { }
        public virtual void OnFieldChange(Control FieldControl) { }
        public virtual EReturnValue OnFieldExit(Field Field) { return EReturnValue.RET_CONTINUE; }
        public virtual string[] OnFieldGetCompletions(Field Field) { return null; }
        public virtual string OnGetDocumentDisplayName(string DocumentName) { return DocumentName; }
        public virtual string OnGetFieldDisplayName(string FieldName) { return FieldName; }
        public virtual void OnGroupCreated() { }
        public virtual EReturnValue OnLeaveIncompleteDoc() { return EReturnValue.RET_CONTINUE; }
        public virtual EReturnValue OnLeaveIncompleteJob() { return EReturnValue.RET_CONTINUE; }
        public virtual EReturnValue OnLeaveSuperDoc(SuperDoc Superdoc) { return EReturnValue.RET_CONTINUE; }
        public virtual void OnMouseClickEx(int x, int y, EKeyShift Flags) { }
        public virtual bool OnSelectImageRectEx(Rect Rect, EKeyShift Flags) { return false; }
        public virtual DBDialogConfig OnPrepareDBSearch(Field Field) { return null; }
        public virtual void OnSelectRow(Field Field, int Row) { }
        public virtual void OnChangeUILanguage() { }
        public virtual void OnAddTableRow(int RowIndex) { }
    }

    /// <summary>Entry base of a data-script add-in; its handlers are reached through the dispatcher.</summary>
    public abstract class DataScriptApplication : EntryPointBase
    {
        protected DataScriptApplication(IRemoteArgumentArrayContract initArgs) : base(initArgs)
        {
        }

        public Controller App { get; internal set; }

        public ObjectFactory ObjectFactory { get; internal set; }

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        protected override void FinishInitialization()
        {
            base.FinishInitialization();
            EventHandler handler = Startup;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected override void OnShutdown()
        {
            EventHandler handler = Shutdown;
            if (handler != null)
                handler(this, EventArgs.Empty);
            base.OnShutdown();
        }
    }

    /// <summary>
    /// The engine's side of loading: it creates the add-in assembly's [EntryPoint] class, hands it the
    /// engine objects, starts it and tells it to start working (Verify: OnStart; data script:
    /// InitializeAddIn).
    /// </summary>
    public sealed class AddInHost
    {
        public AddInHost(Controller app)
        {
            App = app;
            ObjectFactory = new ObjectFactory();
        }

        public Controller App { get; private set; }

        public ObjectFactory ObjectFactory { get; private set; }

        public T Load<T>(Assembly addInAssembly) where T : EntryPointBase
        {
            Type type = addInAssembly.GetTypes()
                .Where(t => typeof(T).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(EntryPointAttribute), false).Length > 0)
                .OrderBy(t => ((EntryPointAttribute)t.GetCustomAttributes(typeof(EntryPointAttribute), false)[0]).Index)
                .First();
            T addIn = (T)Activator.CreateInstance(type, new object[] { null });

            VerifyApplication verify = addIn as VerifyApplication;
            DataScriptApplication dataScript = addIn as DataScriptApplication;
            if (verify != null)
            {
                verify.App = App;
                verify.Component = App.Component;
                verify.ObjectFactory = ObjectFactory;
            }
            if (dataScript != null)
            {
                dataScript.App = App;
                dataScript.ObjectFactory = ObjectFactory;
            }

            addIn.Start();

            if (verify != null)
                verify.OnStart();
            if (dataScript != null)
                type.GetMethod("InitializeAddIn").Invoke(addIn, new object[] { AddInManager.EAddInStartMode.Normal });
            return addIn;
        }

        public void Unload(EntryPointBase addIn)
        {
            addIn.Stop();
        }
    }
}
