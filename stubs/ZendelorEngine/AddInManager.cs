// Stand-in for the extraction engine's data-script add-in manager (Zendelor.AddIn.AddInManager) as the
// add-ins X4DVerifyAddIn and X4DDataScriptAddIn use it: the handler base classes and the dispatcher that finds an add-in's
// [X4DHandler] classes and fires the engine's events on them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zendelor.AddIn.DCore;
using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn.AddInManager
{
    public enum EAddInStartMode
    {
        Normal,
        Debug
    }

    /// <summary>The handler kinds, as the host names them (same members as DCore.EDataHandlerType).</summary>
    public enum EDataHandlerType
    {
        Region,
        Job,
        dh_DocSplitter
    }

    public enum EConstraintReturnValue
    {
        OK,
        Failed
    }

    public class FieldDictionary : Dictionary<string, Field>
    {
    }

    public class FieldDictionaryIntPtr : Dictionary<string, IntPtr>
    {
    }

    /// <summary>Base of every handler: the engine sets the controller and object factory before an event.</summary>
    public abstract class DataHandler
    {
        public Controller App { get; internal set; }

        public ObjectFactory ObjectFactory { get; internal set; }
    }

    /// <summary>Events of one template field; without an override a field is approved and valid.</summary>
    public class FieldHandler : DataHandler
    {
        public virtual bool OnApprove(RID Result, Region Region)
        {
            return true;
        }

        public virtual bool OnValidate(RID Result, Region Region)
        {
            return true;
        }
    }

    /// <summary>Events of a batch (job) of documents.</summary>
    public class SuperDocBatchHandler : DataHandler
    {
        public virtual void OnJobEnter()
        {
        }

        public virtual void OnJobCommit(EJobCompletionReason Reason, string Message)
        {
        }

        public virtual void OnJobCancel(EJobCompletionReason Reason, string Message)
        {
        }

        public virtual string OnExecuteCommand(string sCommand, string xmlCommandParams, string xmlCustomData)
        {
            return string.Empty;
        }
    }

    /// <summary>Events of a document template.</summary>
    public class DocumentHandler : DataHandler
    {
        public virtual bool OnComplete(SuperDoc SuperDoc, RID Result)
        {
            return true;
        }
    }

    /// <summary>
    /// Keeps, per add-in assembly, its handler classes by kind and name, creates each handler once and
    /// calls the event methods the engine fires on it.
    /// </summary>
    public static class DataScriptDispatcher
    {
        private static readonly Dictionary<Assembly, Dictionary<string, DataHandler>> handlers = new Dictionary<Assembly, Dictionary<string, DataHandler>>();

        private static string Key(int handlerType, string identifier)
        {
            return handlerType + "/" + identifier.ToUpperInvariant();
        }

        public static void InitializeAddIn(Assembly addInAssembly, object addIn, EAddInStartMode StartMode)
        {
            UpdateHost(addInAssembly, addIn);
        }

        /// <summary>(Re)reads the add-in's handler classes.</summary>
        public static void UpdateHost(Assembly addInAssembly, object addIn)
        {
            Dictionary<string, DataHandler> table = new Dictionary<string, DataHandler>();
            foreach (Type type in addInAssembly.GetTypes())
            {
                X4DHandlerAttribute attribute = type.GetCustomAttribute<X4DHandlerAttribute>();
                if (attribute != null && typeof(DataHandler).IsAssignableFrom(type))
                    table[Key((int)attribute.HandlerType, attribute.Identifier)] = (DataHandler)Activator.CreateInstance(type);
            }
            lock (handlers)
                handlers[addInAssembly] = table;
        }

        private static DataHandler Find(Assembly addInAssembly, EDataHandlerType handlerType, string identifier)
        {
            Dictionary<string, DataHandler> table;
            DataHandler handler;
            lock (handlers)
            {
                if (!handlers.TryGetValue(addInAssembly, out table))
                    throw new InvalidOperationException("The add-in " + addInAssembly.GetName().Name + " is not initialized.");
            }
            return table.TryGetValue(Key((int)handlerType, identifier), out handler) ? handler : null;
        }

        /// <summary>The handler's own override of the event, or null when it keeps the base's.</summary>
        private static MethodInfo EventMethod(DataHandler handler, string eventName)
        {
            if (handler == null)
                return null;
            MethodInfo method = handler.GetType().GetMethod(eventName, BindingFlags.Public | BindingFlags.Instance);
            return method != null && method.DeclaringType != method.GetBaseDefinition().DeclaringType ? method : null;
        }

        public static bool ExistsDataScriptEvent(Assembly addInAssembly, object addIn, EDataHandlerType HandlerType, string EventName, string Identifier)
        {
            return EventMethod(Find(addInAssembly, HandlerType, Identifier), EventName) != null;
        }

        public static object FireDataScriptEventRemote(Assembly addInAssembly, object addIn, Controller App, EDataHandlerType HandlerType, string EventName, string Identifier, object[] Parameters)
        {
            DataHandler handler = Find(addInAssembly, HandlerType, Identifier);
            if (handler == null)
                return null;
            handler.App = App;
            DataScriptApplication application = addIn as DataScriptApplication;
            handler.ObjectFactory = application != null ? application.ObjectFactory : new ObjectFactory();
            MethodInfo method = handler.GetType().GetMethod(EventName, BindingFlags.Public | BindingFlags.Instance);
            if (method == null)
                throw new MissingMethodException(handler.GetType().FullName, EventName);
            try
            {
                return method.Invoke(handler, Parameters ?? new object[0]);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>The parameters come as the host's native pointers; this host passes its objects as they are.</summary>
        public static object FireDataScriptEventIntPtr(Assembly addInAssembly, object addIn, Controller App, EDataHandlerType HandlerType, string EventName, string Identifier, object[] Parameters, string[] ParameterTypes)
        {
            return FireDataScriptEventRemote(addInAssembly, addIn, App, HandlerType, EventName, Identifier, Parameters);
        }

        /// <summary>A constraint is a public method of the document's handler named like the constraint.</summary>
        public static bool ExistsConstraint(Assembly addInAssembly, object addIn, EDataHandlerType HandlerType, string DocumentName, string ConstraintName)
        {
            DataHandler handler = Find(addInAssembly, HandlerType, DocumentName);
            return handler != null && handler.GetType().GetMethod(ConstraintName, BindingFlags.Public | BindingFlags.Instance) != null;
        }

        public static EConstraintReturnValue FireConstraintRemote(Assembly addInAssembly, object addIn, Controller App, EDataHandlerType HandlerType, string DocumentName, string ConstraintName, RID Result, FieldDictionary Fields)
        {
            if (!ExistsConstraint(addInAssembly, addIn, HandlerType, DocumentName, ConstraintName))
                return EConstraintReturnValue.OK;
            return (EConstraintReturnValue)FireDataScriptEventRemote(addInAssembly, addIn, App, HandlerType, ConstraintName, DocumentName, new object[] { Result, Fields });
        }

        public static EConstraintReturnValue FireConstraintIntPtr(Assembly addInAssembly, object addIn, Controller App, EDataHandlerType HandlerType, string DocumentName, string ConstraintName, IntPtr Result, FieldDictionaryIntPtr Fields)
        {
            if (!ExistsConstraint(addInAssembly, addIn, HandlerType, DocumentName, ConstraintName))
                return EConstraintReturnValue.OK;
            return (EConstraintReturnValue)FireDataScriptEventRemote(addInAssembly, addIn, App, HandlerType, ConstraintName, DocumentName, new object[] { Result, Fields });
        }

        /// <summary>A component event (e.g. a Verify menu command) is the add-in entry class's public method of that name.</summary>
        public static object FireComponentEventIntPtr(Assembly addInAssembly, object addIn, string EventName, object[] Parameters, string[] ParameterTypes)
        {
            MethodInfo method = addIn.GetType().GetMethod(EventName, BindingFlags.Public | BindingFlags.Instance);
            if (method == null)
                throw new MissingMethodException(addIn.GetType().FullName, EventName);
            try
            {
                return method.Invoke(addIn, Parameters ?? new object[0]);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
