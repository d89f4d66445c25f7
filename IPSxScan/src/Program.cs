/*
 * Runs as a helper process that drives one scanner plugin (TWAIN or ISIS) for a caller on the
 * other end of a named pipe, and exchanges JSON messages with it. Main reads its settings from
 * positional arguments, connects to the pipe, loads the matching plugin and refreshes the scanner
 * list, then carries out one command: list scanners, report capabilities, configure, or scan.
 * SendToIPS and ProcessSingleReceivedMessage handle each write and read. Every error is sent back
 * over the pipe as a ScanError message, and messagePending tracks whether the caller still has an
 * unread message waiting, so that the reply order stays in step.
 */
using System;
using System.Text;
using System.Collections.Generic;
using IPSxCore;
using System.IO.Pipes;
using Newtonsoft.Json;
using System.Linq;

namespace IPSxScan
{
    class Program
    {
        /// <summary>
        /// Arguments are positional and args[0] through args[6] are required. A shorter array
        /// throws IndexOutOfRangeException before the pipe exists, so nothing can be reported to
        /// the caller.
        /// </summary>
        static void Main(string[] args)
        {
            SystemVariables.ApplicationName = args[0];
            SystemVariables.AppRootDir = args[1];
            SystemVariables.ProjectName = args[2];
            string sourceType = args[3];
            string processHash = args[4];
            string method = args[5];
            SystemVariables.ScannerTimeout = args[6];
            // The scanner code is optional. When it is empty, the scanner the plugin already has
            // selected is used.
            string scannerCode = (args.Length > 7 ? args[7] : "");
            // Any source type other than "twain" gets the Isis pipe name, so an unknown type still
            // connects and its error can be sent back.
            string pipeName = (sourceType == "twain" ? "IPS11Twain-" + processHash : "IPS11Isis-" + processHash);
            NamedPipeClientStream namedPipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
            namedPipeClient.Connect();
            // Message mode is what makes IsMessageComplete in ProcessSingleReceivedMessage mark
            // where one JSON document ends.
            namedPipeClient.ReadMode = PipeTransmissionMode.Message;

            //Load VarSys
            SystemVariables.ApplicationKey = System.IO.Path.Combine("SOFTWARE", SystemVariables.Company, SystemVariables.ApplicationName, "ProjectManager");
            // Load must follow the ApplicationKey assignment, and that key depends on
            // ApplicationName having been set from args[0].
            SystemVariables.Load();

            //Load Scan PlugIn
            PluginManager.Folder = SystemVariables.GetApplicationDir();
            // For every command except scannerlist, the caller is expected to send a message
            // first, so one is already treated as unread.
            bool messagePending = !method.Equals("scannerlist");
            try
            {
            PluginFactory factory = null;
            if (sourceType == "twain")
            {
                PluginManager.Load("DraneTia.Input.Scan.dll");
                factory = PluginManager.GetFactory("InputScan");
            } 
            else if (sourceType == "isis")
            {
                PluginManager.Load("DraneTia.Input.ScanIsis.dll");
                factory = PluginManager.GetFactory("InputScanIsis");
            }

            if (factory == null)
            {
                // This throw is inside the try, so the unknown type reaches the caller as a
                // ScanError reply.
                throw new Exception("Driver type \"" + sourceType + "\" unknown");
            }

            if (factory != null)
            {
                var plugin = (BridgeC)factory.GetInstance(null);
                plugin.Initialize(null);
                var settings = new InputScanSettings(factory);
                if (settings != null)
                {
                    settings.AsyncMode = false;
                    // With AsyncMode turned off, the refresh finishes before Scanners is read on
                    // the next line.
                    settings.RefreshListSynch();
                    List<Scanner> scannerList = settings.Scanners.ToList();

                    if (method.Equals("scannerlist"))
                    {
                        ScanShareContext scanShare = new ScanShareContext() { MsgType = MessageScanType.ScanResponse, ScannerList = scannerList};
                        SendToIPS(namedPipeClient, scanShare);

                        //Release ScanPlugIn
                        plugin.Dispose();
                        return;
                    } 

                    if (!string.IsNullOrEmpty(scannerCode))
                    {
                        // A name that does not match any scanner is ignored, and the current
                        // selection is kept.
                        Scanner selectedScanner = settings.Scanners?.FirstOrDefault(c => c.Name == scannerCode);
                        if (selectedScanner != null)
                        {
                            settings.SetScanner(selectedScanner.Name);
                        }
                    }

                    if (method.Equals("capabilities"))
                    {
                        // The one incoming message has been read here, so an error raised later
                        // must not wait for another.
                        ScanSendContext receivedContext = ProcessSingleReceivedMessage(namedPipeClient);
                        messagePending = false;
                        ST_Capabilities capabilities = null;
                        if (receivedContext.MsgType == MessageScanSendType.Capabilities)
                        {
                            capabilities = plugin.GetCurrentCaps(receivedContext.ProfilePath, scannerCode);
                        }
                        ScanShareContext scanShare = new ScanShareContext() { MsgType = MessageScanType.ScanResponse, Capabilities = capabilities };
                        SendToIPS(namedPipeClient, scanShare);

                        plugin.Dispose();
                        return;
                    }

                    if (method.Equals("scan") || method.Equals("configure")) 
                    {
                        ScanSendContext receivedContext = null;
                        Dictionary<string, string> scanOptions = new Dictionary<string, string>();
                        // Reads messages until a Settings message arrives, collecting each
                        // ScannerExtendedOption pair along the way. Messages of any other type are
                        // read and dropped.
                        do
                        {
                            receivedContext = ProcessSingleReceivedMessage(namedPipeClient);
                            if (receivedContext.MsgType == MessageScanSendType.ScannerExtendedOption)
                            {
                                // A label that arrives twice makes Dictionary.Add throw
                                // ArgumentException, which ends up in the general catch below.
                                scanOptions.Add(receivedContext.OptionLabel, receivedContext.OptionValue);

                            }
                        } while(receivedContext != null && receivedContext.MsgType != MessageScanSendType.Settings);
                        
                        settings.PrinterSettingsSet = true;
                        settings.PrinterSettingsDictionary = scanOptions;

                        if (method.Equals("configure"))
                        {
                            //RUN CONFIGURATION
                            plugin.Configure(settings);
                        }
                        else
                        {
                            //RUN SCAN
                            var plugCtx = plugin.Begin(settings);
                            ScanShareContext scanShareContext;

                            // The loop strictly alternates. Each pass runs one scan step, blocks
                            // until the caller sends a message, and only then replies, so the
                            // caller must send one message per step. An abort takes effect on a
                            // later RunScan call, and the loop continues until that step returns
                            // StatusStop.
                            do
                            {
                                scanShareContext = plugin.RunScan(plugCtx);

                                ScanSendContext ipsExeMessage = ProcessSingleReceivedMessage(namedPipeClient);
                                messagePending = false;
                                if (ipsExeMessage.MsgType == MessageScanSendType.Abort)
                                {
                                    // An Abort message whose Aborted flag is false is consumed and
                                    // has no effect.
                                    if (ipsExeMessage.Aborted)
                                    {
                                        plugin.Abort(plugCtx);
                                    }
                                }

                                SendToIPS(namedPipeClient, scanShareContext);
                                // After this reply the caller sends its next message, so an error
                                // raised in the following RunScan must first drain that message.
                                messagePending = true;
                            } while (scanShareContext.Status != StreamContext.StatusStop);

                            // End is called before Free, and both are called only when the loop
                            // stops normally.
                            plugin.End(plugCtx);

                            plugin.Free(plugCtx);
                        }
                    }
                }

                //Release ScanPlugIn
                plugin.Dispose();
            }
            }
            catch (ScannerException ex)
            {
                // Before sending the error, any pending message from the application is consumed
                // so that the application's next read receives the error reply.
                if (messagePending)
                {
                    // Consuming the waiting message keeps the alternation intact, so the caller's
                    // next read gets this error reply.
                    ProcessSingleReceivedMessage(namedPipeClient);
                }

                ScanShareContext scanShare = new ScanShareContext() { Error = ex.Code, ExtendedError = ex.Extended, MsgType = MessageScanType.ScanError };
                SendToIPS(namedPipeClient, scanShare);
            }
            catch (Exception ex)
            {
                if (messagePending)
                {
                    ProcessSingleReceivedMessage(namedPipeClient);
                }

                ScanShareContext scanShare = new ScanShareContext() { Exception = ex, MsgType = MessageScanType.ScanError };
                SendToIPS(namedPipeClient, scanShare);
            }
            finally
            {
                // The pipe is disposed on every path, including the early returns from the
                // scannerlist and capabilities branches.
                namedPipeClient.Dispose();
            }
        }

        /// <summary>
        /// Each call is one Write, which in message mode reaches the caller as a single message.
        /// </summary>
        private static void SendToIPS(NamedPipeClientStream namedPipeClient, ScanShareContext scanContext)
        {
            string messagesJSON = JsonConvert.SerializeObject(scanContext);
            byte[] messageBytes = Encoding.UTF8.GetBytes(messagesJSON);
            namedPipeClient.Write(messageBytes, 0, messageBytes.Length);
        }

        private static ScanSendContext ProcessSingleReceivedMessage(NamedPipeClientStream namedPipeClient)
        {
            StringBuilder messageBuilder = new StringBuilder();
            string messageChunk = string.Empty;
            // Messages longer than the buffer are read in chunks. For example, a 6000-byte message
            // takes reads of 2500, 2500 and 1000 bytes, and the 1500 unused bytes of the last
            // chunk stay zero.
            byte[] messageBuffer = new byte[2500];

            do
            {
                namedPipeClient.Read(messageBuffer, 0, messageBuffer.Length);
                messageChunk = Encoding.UTF8.GetString(messageBuffer);
                messageBuilder.Append(messageChunk.TrimEnd('\0'));
                // A new zeroed buffer is made for each pass, so the TrimEnd above removes only
                // unused space and never leaves bytes from a previous chunk behind.
                messageBuffer = new byte[messageBuffer.Length];
            }
            while (!namedPipeClient.IsMessageComplete);

            return JsonConvert.DeserializeObject<ScanSendContext>(messageBuilder.ToString());
        }
    }
}
