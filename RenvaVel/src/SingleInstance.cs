/*
 * Lets only the first process for a name run fully. That process creates a global named mutex and
 * publishes an IPC remoting object, and later processes send their command-line arguments to that
 * object instead. The constructor picks the role from mutex ownership, Send forwards arguments
 * without constructing, and Execute starts a new process when Send fails. IpcObject relays
 * received arguments to the handler given to the first instance.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Security.Principal;
using System.Runtime.Serialization.Formatters;
using IPSxCore;
using System.Threading;
using System.Diagnostics;
using System.Windows.Threading;
using IPSxCore.Extensions;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace RenvaVel
{
    public class SingleInstance
    {
        private readonly Mutex localMutex;
        private readonly IChannel ipcChannel;
        private readonly bool isFirst;

        public bool IsFirst
        {
            get { return isFirst; }
        }

        public SingleInstance(string name, string[] args, NewInstanceHandler handler)
        {
            var key = Encoding.ASCII.GetString(new byte[] { 105, 112, 115, 50, 49 });
            // When a file with this fixed name exists under the common application data root
            // directory, the instance reports itself first and skips the mutex and IPC setup
            // entirely.
            if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), SystemVariables.RootDir, key)))
            {
                isFirst = true;
                return;
            }
            
            try
            {
                // With initiallyOwned true, the out flag makes isFirst true only when this call
                // created the mutex. The Global prefix makes the name visible across sessions.
                localMutex = new Mutex(true, "Global\\" + name, out isFirst);
                var uri = "ipc://" + name + "/SingleInstanceProxy";

                if (isFirst)
                {
                    // authorizedGroup limits connecting clients to the current user's account.
                    // exclusiveAddressUse makes registration fail if the port name is already
                    // taken.
                    var properties = new Hashtable
                    {
                        { "portName", name },
                        { "authorizedGroup", WindowsIdentity.GetCurrent().Name },
                        { "exclusiveAddressUse", true }
                    };
                    var provider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Low };

                    ipcChannel = new IpcServerChannel(properties, provider);
                    ChannelServices.RegisterChannel(ipcChannel, false);

                    // Create a new IpcObject
                    RemotingConfiguration.RegisterWellKnownServiceType(
                        typeof(IpcObject),
                        "SingleInstanceProxy",
                        WellKnownObjectMode.Singleton);

                    // Marshal publishes this particular instance, which carries the handler, under
                    // the registered name.
                    RemotingServices.Marshal(new IpcObject(handler), "SingleInstanceProxy");
                }
                else
                {
                    ipcChannel = new IpcClientChannel();
                    ChannelServices.RegisterChannel(ipcChannel, false);

                    var proxy = (IpcObject)Activator.GetObject(typeof(IpcObject), uri);

                    proxy.SignalNewInstance(args);
                }
            }
            catch (Exception exception)
            {
                // Subtle, but important
                isFirst = false;

                // Because isFirst is forced false above, even a process that did create the mutex
                // reports itself as not first after any failure.
                Log.TraceException(exception);
            }
        }

        public static bool Send(string name, string[] args)
        {
            Mutex localMutex = null;

            try
            {
                // OpenExisting throws when no process holds the name, and the catch turns that
                // into false. The handle serves only as an existence check and is disposed in
                // finally.
                localMutex = Mutex.OpenExisting("Global\\" + name);

                var uri = "ipc://" + name + "/SingleInstanceProxy";

                ChannelServices.RegisterChannel(new IpcClientChannel(), false);

                var proxy = (IpcObject)Activator.GetObject(typeof(IpcObject), uri);

                proxy.SignalNewInstance(args);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (localMutex != null)
                    localMutex.Dispose();
            }

            return true;
        }

        public static void Execute(string name, string executable, string[] args)
        {
            if (!Send(name, args))
            {
                var arguments = StringExtensions.GetCommandLine(args);
                Process.Start(new ProcessStartInfo(executable, arguments)
                {
                    UseShellExecute = false,
                    WorkingDirectory = Environment.CurrentDirectory
                });
            }
        }
    }

    public class IpcObject : MarshalByRefObject
    {
        public IpcObject(NewInstanceHandler handler)
        {
            newInstanceHandler += handler;
        }

        public void SignalNewInstance(string[] args)
        {
            newInstanceHandler.Invoke(args);
        }

        public override object InitializeLifetimeService()
        {
            // Returning null gives the remoted object an infinite lease, so it stays reachable
            // while the process runs.
            return null;
        }

        private event NewInstanceHandler newInstanceHandler;
    }
}
