/*
 * Prepares an existing installation folder before extraction. If any of three named Windows
 * services is running, it is stopped and waited on. The folder is then copied to a timestamped
 * backup and emptied except for its top-level Logs entry. Every service that was found is then
 * started. Any exception ends the sequence at that step, logs the message and returns false, which
 * makes Program skip extraction.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Diagnostics;
using System.IO;

namespace FSXtractFSSetup
{
    class UpgradeSetup
    {
        public static bool ConfigureXtractFS()
        {
            try
            {
                Trace.WriteLine(String.Format("Begin ConfigureXtractFS"));

                // Mono has no Windows services and does not implement their list.
                ServiceController[] scServices = Program.OnWindows ? ServiceController.GetServices() : new ServiceController[0];

                ServiceController scIps = scServices.FirstOrDefault(s => s.ServiceName == "IPSxService");
                if (scIps != null && scIps.Status == ServiceControllerStatus.Running)
                    stopIPSxServices(scIps);

                ServiceController scFs = scServices.FirstOrDefault(s => s.ServiceName == "IRISmart File Service");
                if (scFs != null && scFs.Status == ServiceControllerStatus.Running)
                    stopIPSxServices(scFs);

                ServiceController scVip = scServices.FirstOrDefault(s => s.ServiceName == "VIPScanService");
                if (scVip != null && scVip.Status == ServiceControllerStatus.Running)
                    stopIPSxServices(scVip);

                BackupXtractFS();

                DeleteXtractFS();

                // Start is called for every service that was found, whether or not it was stopped
                // above.
                if (scIps!=null)
                startServices(scIps);

                if (scFs != null)
                startServices(scFs);

                if (scVip != null)
                startServices(scVip);

                Trace.WriteLine(String.Format("End ConfigureXtractFS"));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("Exception thrown. Message = {0}",ex.Message));
                return false;
            }

            return true;
        }


        static private void stopIPSxServices(ServiceController service)
        {
            if (service.Status == ServiceControllerStatus.Running)
            {
                   service.Stop();
                   // Waits without a timeout, so backup and delete begin only after the service
                   // reports Stopped.
                   service.WaitForStatus(ServiceControllerStatus.Stopped);
            }
        }

        static private void startServices(ServiceController service)
        {
            service.Start();
        }

        // The folder the setup unpacks into (CommonDocuments is "" on Mono).
        private static string XtractFSFolder => Path.Combine(Program.OnWindows ? Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) : Program.Documents, "XtractFS");

        private static void BackupXtractFS()
        {
            string sSource = XtractFSFolder;
            // The timestamp has minute resolution. A second run in the same minute finds the
            // target present and renames it by appending the current second (0–59).
            string sTarget = sSource + "_backup_" + DateTime.Now.ToString("yyyy-MM-dd_HHmm");

            if (Directory.Exists(sSource))
            {
                if (Directory.Exists(sTarget))
                    Directory.Move(sTarget, sTarget + DateTime.Now.Second);

                copyDirectory(sSource, sTarget);
            }
        }

        private static void copyDirectory(string Src, string Dst)
        {
            // The trailing separator lets child names be appended directly below.
            if (Dst.Length > 0 && Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
                Dst += Path.DirectorySeparatorChar;

            Directory.CreateDirectory(Dst);

            // Returns both files and folders. Folders recurse, and files are copied with overwrite
            // enabled.
            string[] Files = Directory.GetFileSystemEntries(Src);

            foreach (string Element in Files)
            {
                // Sub directories
                if (Directory.Exists(Element))
                    copyDirectory(Element, Dst + Path.GetFileName(Element));
                // files directly.
                else
                    File.Copy(Element, Dst + Path.GetFileName(Element), true);
            }
        }

        private static void DeleteXtractFS()
        {
            string sDelete = XtractFSFolder;

            if (Directory.Exists(sDelete))
            {
                foreach (string fileSystemEntry in Directory.GetFileSystemEntries(sDelete))
                {
                    // Only a top-level entry named exactly "Logs" is kept; folders are deleted
                    // recursively.
                    if (Path.GetFileName(fileSystemEntry) != "Logs")
                    {
                        if (Directory.Exists(fileSystemEntry))
                            Directory.Delete(fileSystemEntry, true);
                        else
                            File.Delete(fileSystemEntry);
                    }
                }
            }
        }
    }
}
