/*
 * Writes a registry value that points at the FSRootname folder under Documents, then runs
 * UpgradeSetup.ConfigureXtractFS and, only if it succeeds, unpacks XtractFS.zip into Documents
 * with CreateXtractFS. Only archive entries under the folder FSRootname plus an optional index
 * argument are extracted, and they are renamed to sit under FSRootname. A filter drops entries
 * whose path contains an unwanted segment. Existing files under protected paths are kept.
 * Everything is logged through Trace to a file in the temp folder, and the process exits with 0 on
 * success or 1 otherwise.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.ServiceProcess;

using FSXtractFSSetup.Zip;
using ICSharpCode.SharpZipLib.Zip;

using Microsoft.Win32;

namespace FSXtractFSSetup
{
    class Program
    {
        /// <summary>
        /// Serves both as the folder created under Documents and as the prefix that archive entries
        /// must carry, followed by the index argument.
        /// </summary>
        private const string FSRootname = "XtractFS";
        /// <summary>
        /// Both separators are listed so that IsInsideRoot trimming and isUnwanted splitting accept
        /// '\' and '/' alike.
        /// </summary>
        static char[] m_separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
        internal static readonly bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        // Mono has no drive letters and no public documents folder (CommonDocuments is ""): there
        // the user's documents folder holds XtractFS.
        internal static readonly string Documents = OnWindows ? @"C:\Users\Public\Documents" : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        static int Main(string[] args)
        {
            string logFile = Path.Combine(Path.GetTempPath(),"FSXtractFSSetup.log");
            Trace.Listeners.Clear();
            // Existing listeners are removed first, so Trace output goes only to the log file.
            Trace.Listeners.Add(new TextWriterTraceListener(logFile));
            Trace.AutoFlush = true;

            //set registry key
            try
            {
                // Opens the 32-bit view of LocalMachine, which needs write access; any failure
                // here is only logged and setup continues.
                RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                RegistryKey regSubKey = baseKey.CreateSubKey(@"SOFTWARE\BRAROZO\IRISPowerscan 10");
                regSubKey.SetValue("X4D", Path.Combine(Documents, FSRootname));
                regSubKey.Close();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("Exception thrown on registry writing. Message = {0}", ex.Message));
            }

            string RootDir = Documents;
            // A single argument becomes the index; any other count gives "", so entries must then
            // start with "XtractFS/". With argument "2", only "XtractFS2/..." entries are taken.
            string DirArg = args.Length == 1 ? args[0] : "";
            // Mode "0" turns on the unwanted filter. The archive path is relative to the current
            // directory.
            if (UpgradeSetup.ConfigureXtractFS())
                if (CreateXtractFS(RootDir, "0", "XtractFS.zip", DirArg))
                    return 0;

            return 1;
        }

        /// <summary>
        /// Returns true once every entry has been read and false after logging any exception. The
        /// input archive is deleted in either case.
        /// </summary>
        public static bool CreateXtractFS(string RootDir, string mode, string inputfile, string dirindex)
        {
            string destfile = string.Empty;

            // Each entry is compared by whole path segment with List.Contains, which is exact and
            // case-sensitive, and only in mode "0".
            List<string> unwanted = new List<string>(new string[] { "Verify2", "Verify3", "VerifyS", "QVerify2", "QVerify3", "QSupervisor", "FSConfigurator.exe" });
            // These are backslash prefixes. Because they match by prefix, the UserTables entry
            // covers everything beneath that folder.
            List<string> protect = new List<string>(new string[] {"XtractFS\\cfg\\db\\src\\Master_Creditor.csv"
                                                                , "XtractFS\\cfg\\db\\src\\Master_CreditorExtention.csv"
                                                                , "XtractFS\\cfg\\db\\src\\Master_Debitor.csv"
	                                                            , "XtractFS\\cfg\\db\\src\\Master_OwnVatRegNo.csv"
	                                                            , "XtractFS\\cfg\\db\\src\\Master_Transaction.csv"
                                                                , "XtractFS\\cfg\\UserTables"});

            try
            {
                using (ZipInputStream inputStream = new ZipInputStream(File.OpenRead(inputfile)))
                {
                    ZipEntry entry;
                    while ((entry = inputStream.GetNextEntry()) != null)
                    {
                        // An empty result means the entry lies outside the selected root, and it
                        // is skipped.
                        destfile = GetEntryName(entry.Name, dirindex);

                        // Rejects names that resolve outside RootDir, such as "XtractFS/../../x".
                        if (!string.IsNullOrEmpty(destfile) && IsInsideRoot(RootDir, Path.Combine(RootDir, destfile)))
                        {
                            if (entry.IsDirectory)
                            {
                                if (mode != "0" || !isUnwanted(destfile, unwanted))
                                    Directory.CreateDirectory(Path.Combine(RootDir, destfile));
                            }

                            if (entry.IsFile)
                            {

                                // A protected file that does not exist yet is still written, so a
                                // first install creates it and later runs keep the user's copy.
                                if (mode != "0" || !isUnwanted(destfile, unwanted))
                                    if (!File.Exists(Path.Combine(RootDir, destfile)) || !isProtected(destfile, protect))
                                    {
                                        // A folder need not have its own entry in the archive.
                                        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(RootDir, destfile)));
                                        // FileMode.Create truncates an existing file before the
                                        // copy.
                                        using (FileStream outputStream = File.Open(Path.Combine(RootDir, destfile), FileMode.Create, FileAccess.Write))
                                        {
                                            int size = 2048;
                                            byte[] data = new byte[size];
                                            while (true)
                                            {
                                                // Read returns bytes of the current entry only and
                                                // returns 0 at its end, which ends the loop.
                                                size = inputStream.Read(data, 0, data.Length);
                                                if (size > 0)
                                                    outputStream.Write(data, 0, size);
                                                else
                                                    break;
                                            }
                                        }
                                    }
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("Exception thrown. Message = {0}", ex.Message));
                return false;
            }
            finally
            {
                if (File.Exists(inputfile))
                    File.Delete(inputfile);
            }

        }

        private static string GetEntryName(string Name, string dirindex)
        {
            // With dirindex "2", "XtractFS2/cfg/a.txt" becomes "XtractFS/cfg/a.txt", while
            // "Other/a.txt" gives "". The trailing "/" in the test stops "XtractFS21/" from
            // matching index "2".
            return Name.StartsWith(FSRootname + dirindex + "/", StringComparison.InvariantCultureIgnoreCase) ? Name.Replace(FSRootname + dirindex, FSRootname) : string.Empty;
        }

        private static bool IsInsideRoot(string RootDir, string path)
        {
            // The root is made absolute with exactly one trailing separator, so "C:\Docs" does not
            // accept "C:\DocsOther\x". An empty RootDir means the current directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(RootDir) ? "." : RootDir).TrimEnd(m_separators) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static bool isProtected(string entryname,List<string> protect)
        {
            // Entry names use '/' but the protect list uses '\', so the name is converted before
            // the prefix test.
            string dirmatch = entryname.Replace('/', '\\');

            foreach (string s in protect)
            {
                if (dirmatch.StartsWith(s,StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        private static bool isUnwanted(string dir,List<string> unwanted)
        {
           // For example, "XtractFS/bin/Verify2/a.dll" yields the segment "Verify2", which
           // matches.
           string[] directories = dir.Split(m_separators, StringSplitOptions.RemoveEmptyEntries);

            foreach (string directory in directories)
            {
                if (unwanted.Contains(directory))
                    return true;
            }
            return false;
        }
    }
}
