using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

// The model's settings, contexts and plug-ins are static: the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Model.Tests
{
    /// <summary>
    /// Test-time only: Mono has no PresentationCore/PresentationFramework, which the model, flow and
    /// repository classes reference. `../shared/wpf-standins/make.sh` generates stand-ins of both
    /// from the built bin/ (each member throws, Application.Current is null); they are resolved
    /// from there, so those classes run here. Call Use() before a test touches them.
    /// </summary>
    public static class WpfStandins
    {
        static readonly object gate = new object();
        static string dir;

        public static string Root { get; } = FindRoot();

        static string FindRoot()
        {
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (d != null && !File.Exists(Path.Combine(d.FullName, "IPSx.sln")))
                d = d.Parent;
            return d?.FullName;
        }

        public static void Use()
        {
            lock (gate)
            {
                if (dir != null)
                    return;
                var stamp = File.GetLastWriteTimeUtc(Path.Combine(Root, "bin", "IPSxCore.dll")).Ticks;
                var target = Path.Combine(Path.GetTempPath(), "ipsx-wpf-standins-values-" + stamp);
                if (!File.Exists(Path.Combine(target, "PresentationFramework.dll")))
                {
                    // A copy of make.sh and gen.cs whose value factories (Color.FromRgb, which a
                    // User's fields call) give the default value instead of throwing, and whose
                    // Int32Collection is a list (WpfValues).
                    var shared = Path.Combine(Root, "..", "shared", "wpf-standins");
                    var gen = Path.Combine(target, "gen");
                    Directory.CreateDirectory(gen);
                    File.Copy(Path.Combine(shared, "make.sh"), Path.Combine(gen, "make.sh"), true);
                    File.WriteAllText(Path.Combine(gen, "gen.cs"), WpfValues.Patch(File.ReadAllText(Path.Combine(shared, "gen.cs"))).Replace(
                        "            else if (!md.IsAbstract)\n",
                        "            else if (!md.IsAbstract && i.VT && !mr.HasThis && !isCtor && md.ReturnType.FullName == td.FullName)\n" +
                        "            { var v = new VariableDefinition(td); md.Body.Variables.Add(v); md.Body.InitLocals = true;\n" +
                        "              var il = md.Body.GetILProcessor(); il.Emit(OpCodes.Ldloc, v); il.Emit(OpCodes.Ret); }\n" +
                        "            else if (!md.IsAbstract)\n"));
                    var start = new ProcessStartInfo("bash", "\"" + Path.Combine(gen, "make.sh") + "\" \"" + target + "\"")
                    { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                    using (var p = Process.Start(start))
                    {
                        var output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                        p.WaitForExit();
                        if (p.ExitCode != 0)
                            throw new InvalidOperationException("make.sh failed: " + output);
                    }
                }
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                {
                    var name = new AssemblyName(e.Name).Name;
                    return name == "PresentationCore" || name == "PresentationFramework" ? Assembly.LoadFrom(Path.Combine(target, name + ".dll")) : null;
                };
                dir = target;
                // Mono looks for a [DllImport] library beside the calling assembly, which xunit runs
                // from a shadow copy: the native stand-ins that the build puts into bin/ go beside
                // IPSxCore's copy before anything calls them (a failed look-up is kept).
                var core = Path.GetDirectoryName(Assembly.Load("IPSxCore").Location);
                foreach (var native in new[] { "IPSxFingerprint.dll", "IPSxImaging.dll", "libkernel32.so" })
                    if (File.Exists(Path.Combine(Root, "bin", native)))
                        File.Copy(Path.Combine(Root, "bin", native), Path.Combine(core, native), true);
            }
        }

        static bool? login;

        /// <summary>
        /// The program's start, once for the whole test run (the model's settings, contexts and the
        /// repository's service are static), as the desktop's App.Main makes it on a fresh install:
        /// settings, first-run install, automatic sign-in, plug-ins. Gives whether it signed in.
        /// </summary>
        public static bool? Start()
        {
            Use();
            lock (gate)
                return login ?? (login = StartProgram());
        }

        // Apart from Start, so the stand-ins resolve before SystemVariables is compiled.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static bool StartProgram()
        {
            // A fresh install: the test run's own data and repository folders, emptied first.
            IPSxCore.SystemVariables.AppRootDir = "VelvaNia File tests";
            foreach (var data in new[] { IPSxCore.SystemVariables.GetDataDir(), IPSxCore.SystemVariables.AppSettingsDir })
                if (Directory.Exists(data))
                    Directory.Delete(data, true);
            IPSxCore.SystemVariables.Load();
            SydaDor.Manager.Install();
            SydaDor.ManagedProjectServiceFacade.AllowAutoLogon = true;
            var signedIn = NorbeTo.LoginDialog.Login() == true;
            SydaDor.Manager.CheckIdrsDlls();
            SydaDor.Manager.Start(true, SydaDor.Modules.All, false);
            return signedIn;
        }
    }
}
