using System;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// Starts and ends the OCR/imaging engine of the process with the modules a program needs
    /// (Manager.Start, the PDF converter, the desktop program).
    /// </summary>
    public static class Service
    {
        /// <summary>The modules the engine was started with; None while it is not running.</summary>
        public static Modules Modules { get; private set; }

        public static void InitializeIdrs(Modules modules = Modules.All, string resourcesPath = null)
        {
            if (Modules != Modules.None && Modules != modules)
                Idrs.Reset();
            var engine = Idrs.Instance;
            Modules = modules;
            Log.TraceInformation("iDRS initialized with modules {0}", modules);
        }

        public static void FinalizeIdrs()
        {
            Idrs.Reset();
            Modules = Modules.None;
        }
    }
}
