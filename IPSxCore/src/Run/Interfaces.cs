using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace IPSxCore
{
    public delegate void AppEventHandler(AppEvent appEvent);

    /// <summary>
    /// The program hosting the plug-ins (desktop window, console, service): plug-ins send it
    /// events and find its window and abort event through it.
    /// </summary>
    public interface IApplication
    {
        /// <summary>
        /// Handles an event at once, on the caller's thread.
        /// </summary>
        void SendEvent(AppEvent appEvent);

        /// <summary>
        /// Queues an event for the application's thread.
        /// </summary>
        void PostEvent(AppEvent appEvent);

        /// <summary>
        /// Raised for every event the application handles.
        /// </summary>
        event AppEventHandler Event;

        /// <summary>
        /// Dispatcher of the application's thread (null for a console host).
        /// </summary>
        System.Windows.Threading.Dispatcher Dispatcher { get; }

        IntPtr WindowHandle { get; }

        /// <summary>
        /// Set when the user aborts.
        /// </summary>
        EventWaitHandle AbortEvent { get; }

        /// <summary>
        /// Native handle of the event set when the user aborts (given to native scan plug-ins).
        /// </summary>
        IntPtr AbortEventHandle { get; }
    }

    /// <summary>
    /// Services the host gives a plug-in instance when it is created (may be null).
    /// </summary>
    public interface IService
    {
    }

    /// <summary>
    /// A flow of plug-ins that can be run on a stream.
    /// </summary>
    public interface IFlow
    {
    }

    /// <summary>
    /// What the core asks of the open project: its batches, names and counters, its culture and
    /// variables, and the functions of its scripts.
    /// </summary>
    public interface IContext
    {
        void DeleteBatch(Guid guid);
        void UpdateBatch(Guid guid, String name, bool hasPages);
        void RenameBatch(Guid guid, string name);
        void CloseBatch(Guid guid);
        void Rename(IHierarchicalData data, String name);
        IHierarchicalData Search(IHierarchicalData data, String name);
        void Refactor();
        void UpdateDataContext();
        bool HasPermissions(params string[] permissions);
        Culture GetCulture();
        IPSxCore.Expression.Variable GetFunction(IPSxCore.Expression.Function function);
        IPSxCore.Expression.Variable FindVariable(string name);
        List<IPSxCore.Expression.Variable> GetVariables();
        List<IPSxCore.Expression.Variable> GetVariables(string type);
        List<IPSxCore.Expression.Variable> GetVariables(string name, string type, bool external);
        string GetParameter(string label);
        String GetName(ItemType type, VariableCollection variables, string kind = null);
        int GetCounter(ItemType type, string kind = null);
        void SetCounter(ItemType type, string kind, int value);
        void GetCounters(ItemType type, ref VariableCollection variables, int delta = 0);
        void IncrementCounter(ItemType type, String name);
        void ResetCounter(ItemType type);
        void FinalizeCreation(object node, SetIsCreatingFct setIsCreating = null);
        bool Evaluate(string function, List<object> parameters, out object value);
        void SendEvent(IPSx.Api.ScriptEventArg arg);
        void ResetFingerPrint();
        IList GetZones();
    }

    /// <summary>
    /// The open project as the core sees it.
    /// </summary>
    public static class Core
    {
        /// <summary>
        /// Set by the host when a project is opened; null before.
        /// </summary>
        public static IContext Context { get; set; }

        /// <summary>
        /// The wizard the designer registers, which edits types, expressions and the like.
        /// </summary>
        public static IWizard Wizard { get; set; }

        /// <summary>
        /// Tells the project's scripts an event on a node.
        /// </summary>
        public static void SendEvent(Node node, IPSx.Api.ScriptEvent scriptEvent)
        {
            Context?.SendEvent(new IPSx.Api.ScriptEventArg { eventType = scriptEvent, node = node });
        }
    }

    /// <summary>
    /// A wizard editing an element (a field type, an expression...); it returns the result.
    /// </summary>
    public interface IWizard
    {
        object Show(object source, string type = null, object parameter = null);
    }

    /// <summary>
    /// Choice of the user when a file to write already exists.
    /// </summary>
    public enum CollisionHandling
    {
        Unspecified,
        Cancel,
        Skip,
        SkipAlways,
        Overwrite,
        OverwriteAlways,
        Replace,
        ReplaceAll,
        Rename,
        RenameAll,
        Append,
        AppendAlways,
        AppendDiff,
        AppendDiffFiles,
        Save,
        SaveAll,
        SaveAs,
        SaveAsAlways
    }
}
