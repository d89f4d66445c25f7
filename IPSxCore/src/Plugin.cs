namespace IPSxCore
{
    using System;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Controls;
    using IPSxCore.Exceptions;

    /// <summary>
    /// A plugin instance that performs a task
    /// </summary>
    /// <remarks>
    /// Both IBR-E and IPS-E applications may include various plugins that IPSxNet identifies.
    /// IPSxNet needs a number of attributes in order to visualize the different plugins that are available for use,
    /// and this class includes those attributes. In addition, an instance of this class also serves to disseminate common information
    /// shared by all the instances of  Plugin classes, and a number of those derived-classes also share a number of generic services
    /// offered by IPSxNet.
    /// A reference to an object derived by this base class is passed on to a number of plugins instances framework in order to:
    /// 1) Access/mutate parameters values
    /// 2) To reach actual host IPSxNet process and communicate with it as needed.
    /// Only the implementation of IService can be transferred on to a client: it can be an in-process (in the client's AppDomain) instance of 
    /// IPSxNet, or an out-of-process instance (i.e. a dedicated process) of IPSxNet's 'behavior' implementation. When used in its latter form, the
    /// client has no way of knowing that the instance's behavior is actually delegated to another process
    /// </remarks>
    public abstract class Plugin
    {
        /// <summary>
        /// Instance factory that created the plugin
        /// </summary>
        public abstract PluginFactory Factory { get; }

        /// <summary>
        /// Called to allocate resources by IPSxNet before running the plugin component
        /// </summary>
        /// <param name="settings">Plugin settings</param>
        /// <returns>A context intance that the plugin component should use</returns>
        public abstract IPluginContext Begin(Settings settings);

        /// <summary>
        /// Initialize plugin
        /// </summary>
        /// <remarks>
        /// This method is called once only after loading the plugin
        /// </remarks>
        public virtual void Initialize(IApplication application)
        {
        }

        /// <summary>
        /// Wait until a user interface is requested by this plugin to present its current settings
        /// and request their customization from the user interacting with it.
        /// </summary>
        /// <param name="settings">Parameters</param>
        /// <param name="parameter">Optional constructor parameters</param>
        /// <returns>Control</returns>
        public virtual Control CreateUserInterface(Settings settings, object parameter = null)
        {
            return Factory.CreateUserInterface(settings, parameter);
        }

        /// <summary>
        /// Present IPSxNet with current plugin component's configuration parameters
        /// </summary>
        /// <remarks>
        /// Can modify the current settings
        /// This implementation of Configure does nothing, it is expected to be overridden by a derived-class
        /// if configuring the plugin is needed.
        /// A typical implementation of this method would invoke a dedicated dialog this component author has made, 
        /// so that the user can configure the plugin component right from the third-party vendor application.
        /// If the configuration was applied (e.g. the user chose to close the dialog with an 'OK' command button),
        /// we are expecting to see a return code set to true, otherwise a false value is returned.
        /// 
        /// @handle Window to use as owner for modal window
        /// </remarks>
        public virtual bool Configure(Settings settings)
        {
            // The default uses the host's dialog handle as the owner window.
            return Configure(PluginManager.WindowHandle, settings);
        }

        public virtual bool Configure(IntPtr window, Settings settings)
        {
            // The default reports the settings as applied without showing anything.
            return true;
        }

        public virtual bool Configure(Window window, Settings settings)
        {
            WindowInteropHelper helper = new WindowInteropHelper(window);
            // EnsureHandle creates the window handle if the window has not been shown yet.
            return Configure(helper.EnsureHandle(), settings);
        }

        /// <summary>
        /// Process input
        /// References to the parameters the component is expected to use are passed along via the instance's Binding
        /// property. 
        /// </summary>
        public virtual void Run(IPluginContext context)
        {
        }

        /// <summary>
        /// Called by IPSxNet before destroying a plugin component to free allocated resources 
        /// </summary>
        /// <remarks>
        /// Free resources allocated by Begin
        /// This method will be called after IPSxNet's invocation of RunPackage: this component should use
        /// it to perform finalization operations, e.g. closing open files etc.
        /// </remarks>
        public virtual void End(IPluginContext context)
        {
        }

        /// <summary>
        /// Check if context was really executed
        /// </summary>
        /// <returns>Return true if all pages were executed for context.</returns>
        /// <remarks>
        /// Method is called when context UserDecision=Undefined. Note that aborted context always give 
        /// this method called
        /// </remarks>
        public virtual bool IsExecuted(IPluginContext context)
        {
            return true;
        }

        /// <summary>
        /// Abort processing
        /// </summary>
        public virtual void Abort(IPluginContext context)
        {
        }

        /// <summary>
        /// Called by IPSxNet when the context has been accepted or rejected
        /// This can be used along with begin to allocate new parameters between 2 files
        /// </summary>
        public virtual void Free(IPluginContext context)
        {
        }

        /// <summary>
        /// Free resources allocated by CompositeInstance
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Used to execute plugin on toolchain without process
        /// </summary>
        /// <param name="path">Path to IPSx document where it first executed</param>
        /// <returns>Return true if the execution success</returns>
        public virtual bool Execute(string path)
        {
            return false;
        }

        /// <summary>
        /// Application reference
        /// </summary>
        public IApplication Application => PluginManager.Application;

        /// <summary>
        /// Send an event
        /// </summary>
        public void SendEvent(AppEvent appEvent)
        {
            // The sender is only filled in when the caller left it empty, so an explicit sender is
            // kept.
            if (appEvent.Sender == null)
                appEvent.Sender = this;
            PluginManager.SendEvent(appEvent);
        }

        /// <summary>
        /// Post an event for later processing
        /// </summary>
        public void PostEvent(AppEvent appEvent)
        {
            if (appEvent.Sender == null)
                appEvent.Sender = this;
            PluginManager.PostEvent(appEvent);
        }

        /// <summary>
        /// Helper function to show one-ok message buttons
        /// </summary>
        public static bool ShowCancel(string message, string caption, string question = null, Exception ex = null) => ShowCancel(message, caption, question, null, ex);
        /// <summary>
        /// Helper function to show message box error
        /// </summary>
        public static bool ShowCancel(string message, string caption, string question = null, string diagnostic = null, Exception ex = null)
        {
            // Retrieve caption
            var subMessage = diagnostic;
            var subQuestion = question;

            // Exited with error?
            if (ex != null)
            {
                // Default to system message
                if (ex != null)
                    message = ex.Message;

                // Is it a user exception message?
                if (ex is UserException)
                {
                    var userEx = ex as UserException;
                    if (!string.IsNullOrEmpty(userEx.Caption))
                        caption = userEx.Caption;
                    if (!string.IsNullOrEmpty(userEx.Diagnostic))
                        subMessage = userEx.Diagnostic;
                }
            }

            // UI is manage by IPSX
            return true;
        }
    }
}
