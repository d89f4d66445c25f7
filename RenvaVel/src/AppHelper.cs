using System;
using System.Windows;
using IPSxCore;

namespace RenvaVel
{
    /// <summary>Application-wide pieces the main window and the App share.</summary>
    public static class AppHelper
    {
        /// <summary>The host that reports exceptions to the user (the main window).</summary>
        public static IException ExceptionHandler { get; set; }

        /// <summary>The splash screen the App shows while the main window loads, if any.</summary>
        public static SplashScreen SplashScreen { get; set; }

        /// <summary>Fades out and drops the splash screen, once the main window is up.</summary>
        public static void CloseSplashScreen()
        {
            var splash = SplashScreen;
            SplashScreen = null;
            splash?.Close(TimeSpan.FromMilliseconds(300));
        }
    }
}
