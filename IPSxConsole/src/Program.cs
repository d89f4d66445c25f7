using System;
using IPSxCore;

namespace IPSxConsole
{
	/// <summary>
	/// IPSxConsole -&lt;job&gt; "&lt;AppName&gt;" "&lt;AppRootDir&gt;" &lt;job arguments&gt;, as the output plug-ins
	/// (-exec &lt;cfg.xml&gt; &lt;plugin&gt;) and the service's TaskManager (-autocapture &lt;project id&gt;,
	/// -validate and -export &lt;project id&gt; &lt;batch id&gt;) start it. Exit code 0 when the job
	/// succeeded, else 1 with the error on stderr.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("IPSxConsole -exec|-autocapture|-capture|-validate|-export|-read|-execute \"<AppName>\" \"<AppRootDir>\" <arguments>");
				return 1;
			}
			SystemVariables.ApplicationName = args[1];
			SystemVariables.AppRootDir = args[2];
			string Arg(int index) => index < args.Length ? args[index] : null;
			try
			{
				var launcher = new Launcher();
				bool result;
				switch (args[0].TrimStart('-', '/').ToLowerInvariant())
				{
					case "exec": result = launcher.Exec(Arg(3), Arg(4)); break;
					case "autocapture": result = launcher.AutoCapture(Arg(3)); break;
					case "capture": result = launcher.Capture(Arg(3)); break;
					case "validate": result = launcher.Validate(Arg(3), Arg(4)); break;
					case "export": result = launcher.Export(Arg(3), Arg(4)); break;
					case "read": result = launcher.Read(Arg(3)); break;
					case "execute": result = launcher.Execute(Arg(3), Arg(4), Arg(5), Arg(6), Arg(7)); break;
					default:
						Console.Error.WriteLine("Unknown job " + args[0]);
						return 1;
				}
				if (!result)
					Console.Error.WriteLine(string.IsNullOrEmpty(launcher.Failure) ? args[0] + " failed" : launcher.Failure);
				return result ? 0 : 1;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex.Message);
				return 1;
			}
		}
	}
}
