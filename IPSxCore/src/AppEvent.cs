using System;
using System.Windows;

namespace IPSxCore
{
    /// <summary>
    /// Application event
    /// </summary>
    /// <remarks>
    /// Use for linking IPSx and plugins
    /// </remarks>
    public class AppEvent
    {
        /// <summary>
        /// Sender, Result and IsHandled are filled in later by the sender or the handler.
        /// </summary>
        public AppEvent(string name, object parameter = null)
        {
            Name = name;
            Parameter = parameter;
        }

        /// <summary>
        /// Event name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Sender can be the plugin or IPSx
        /// </summary>
        public object Sender { get; set; }

        /// <summary>
        /// Optional event parameter
        /// </summary>
        public object Parameter { get; set; }

        /// <summary>
        /// Optiona result for call event
        /// </summary>
        public object Result { get; set; }

        /// <summary>
        /// Optional exception
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// True if event was processed
        /// </summary>
        public bool IsHandled { get; set; }

        /// <summary>
        /// Optional parent window
        /// </summary>
        public Window Owner { get; set; }
    }
}
