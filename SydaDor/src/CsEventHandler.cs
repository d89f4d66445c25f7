/*
 * Loads a native library by name at run time and binds two of its exports to managed delegates, so
 * project events can be forwarded to it. Until Load succeeds both delegates stay null: Initialize
 * returns false and SendEvent does nothing. CsEvent is laid out sequentially, with data marshalled
 * as a wide-string pointer, and passed by reference to the SendEvent export.
 */
using System;
using System.Runtime.InteropServices;

namespace SydaDor
{
    /// <summary>Event passed to a project's native event handler.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CsEvent
    {
        public int code;
        public int action;
        [MarshalAs(UnmanagedType.LPWStr)] public string data;
    }

    public enum CsEventCode
    {
        ACQUIRE, PAGE, BATCH, DOCUMENT, VALIDATE, INDEXING, SEPARATION, EXTRACT, ANALYSE, CLASSIFY,
    }

    public enum CsAction
    {
        START, END,
    }

    /// <summary>
    /// A native event handler of a project (a "Plugins\mcxxe..." folder): the library named Target,
    /// found on the library search path, with the exports Initialize(language) and SendEvent(ref CsEvent).
    /// </summary>
    public class CsEventHandler
    {
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string path);

        /// <summary>
        /// Export names are ANSI strings, and ExactSpelling stops the runtime from trying A or W
        /// suffixed names.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern IntPtr GetProcAddress(IntPtr module, string name);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate int InitializeFunction(string language);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int SendEventFunction(ref CsEvent e);

        private InitializeFunction _initialize;
        private SendEventFunction _sendEvent;

        /// <summary>The library's name.</summary>
        public string Target { get; set; }

        /// <summary>Loads the library and finds its exports; false when it cannot.</summary>
        public bool Load()
        {
            try
            {
                // Zero means the library was not found or failed to load; the handle is never
                // freed, so the bound exports stay callable.
                var module = LoadLibrary(Target);
                if (module == IntPtr.Zero)
                    return false;
                var initialize = GetProcAddress(module, "Initialize");
                var sendEvent = GetProcAddress(module, "SendEvent");
                // Both exports are required; if either is missing, neither delegate is set.
                if (initialize == IntPtr.Zero || sendEvent == IntPtr.Zero)
                    return false;
                _initialize = Marshal.GetDelegateForFunctionPointer<InitializeFunction>(initialize);
                _sendEvent = Marshal.GetDelegateForFunctionPointer<SendEventFunction>(sendEvent);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure while binding is logged with the library name and reported as false.
                IPSxCore.Log.TraceException(ex, "CsEventHandler " + Target);
                return false;
            }
        }

        public bool Initialize(string language)
        {
            // A nonzero result from the native Initialize counts as success.
            return _initialize != null && _initialize(language) != 0;
        }

        public void SendEvent(ref CsEvent e)
        {
            _sendEvent?.Invoke(ref e);
        }
    }
}
