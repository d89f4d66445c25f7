/*
 * Runs BatchService either under the Windows service control manager or, when the runAsConsole app
 * setting is "true", as a console program that stops on a key press. The event log is opened only
 * if its source already exists.
 */
using System;
using System.Diagnostics;
using System.Configuration;
using System.ServiceProcess;

namespace IPSxService
{
	static class Program
	{
		/// <summary>
		/// Null when the event source was not found at startup.
		/// </summary>
		internal static EventLog Log { get { return log; } }
		private static EventLog log;
		private static BatchService service;

		static void Main(string[] args)
		{
			// The handler stops whichever instance the service field holds at exit and does
			// nothing if none was created.
			System.AppDomain.CurrentDomain.ProcessExit += domain_ProcessExit;
			var computerName = Environment.MachineName;
			var eventSource = "VelvaNia File Service";
			// do not override the event log properties if the source is not created
			if (EventLog.SourceExists(eventSource))
			{
				log = new EventLog(EventLog.LogNameFromSourceName(eventSource, computerName), computerName, eventSource);
				log.WriteEntry("Start VelvaNia File Service", EventLogEntryType.Information);
			}

			var runAsConsole = string.Empty;
			// If reading the setting throws, runAsConsole stays empty and the service path is
			// taken.
			try
			{
				runAsConsole = ConfigurationManager.AppSettings["runAsConsole"];
			}
			catch { /* no problem */ }

			if (string.Equals(runAsConsole, "true", StringComparison.InvariantCultureIgnoreCase))
			{
				Console.WriteLine("* IPSx VelvaNia File Service *");

				service = new BatchService();
				service.ManualStart(args);

				Console.WriteLine(eventSource + " on " + computerName);
				Console.WriteLine("Press any key to stop.");
				Console.ReadKey(true);

				service.ManualStop();
				return;
			}
			// Assigning the field here lets domain_ProcessExit stop this instance too.
			ServiceBase.Run(service = new BatchService());
		}
		
		private static void domain_ProcessExit(object sender, EventArgs e)
		{
			if (service != null)
				service.ManualStop();
		}
	}
}
