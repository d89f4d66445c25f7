// Stand-in for the VSTA add-in runtime (Microsoft.VisualStudio.Tools.Applications[.Contract]) as the
// engine's add-ins X4DVerifyAddIn and X4DDataScriptAddIn use it: the entry-point attribute and the start/stop sequence the host
// runs on an entry class.
using System;
using System.AddIn.Contract.Collections;

namespace Microsoft.VisualStudio.Tools.Applications.Contract
{
    /// <summary>Marks the class the host creates when it loads an add-in assembly.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class EntryPointAttribute : Attribute
    {
        public EntryPointAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }
}

namespace Microsoft.VisualStudio.Tools.Applications
{
    /// <summary>
    /// Base of an add-in entry class: the host creates it with its arguments, then starts it
    /// (OnStartup, FinishInitialization) and at the end stops it (OnShutdown).
    /// </summary>
    public abstract class EntryPointBase
    {
        protected EntryPointBase(IRemoteArgumentArrayContract initArgs)
        {
            InitArgs = initArgs;
        }

        protected IRemoteArgumentArrayContract InitArgs { get; private set; }

        protected abstract string PrimaryCookie { get; }

        public bool IsStarted { get; private set; }

        protected virtual void OnStartup()
        {
        }

        protected virtual void FinishInitialization()
        {
            IsStarted = true;
        }

        protected virtual void OnShutdown()
        {
            IsStarted = false;
        }

        internal void Start()
        {
            OnStartup();
            FinishInitialization();
        }

        internal void Stop()
        {
            OnShutdown();
        }

        internal string Cookie
        {
            get { return PrimaryCookie; }
        }
    }
}
