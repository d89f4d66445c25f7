/*
 * Shared setup for the connector tests: fresh temporary directories, configuration files written
 * as UTF-16, encrypted passwords, and two ways of loading a connector. Output loads one for
 * exporting and Config loads one for browsing. Both set baseDirectory to the folder of the test
 * assemblies before Load, and fail the test through assertions if loading or initializing fails.
 */
using System.IO;
using System.Text;
using Xunit;

namespace Connectors.Tests
{
    static class Helpers
    {
        // CodeBase: the runner may shadow-copy the assemblies elsewhere.
        public static string Folder => Path.GetDirectoryName(new System.Uri(typeof(DrareNo.Api.Output).Assembly.CodeBase).LocalPath);

        public static string NewDir(string sub = null)
        {
            // The random name keeps tests apart. When sub is given, the returned path is a
            // subdirectory of the new directory.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "connectors-" + Path.GetRandomFileName())).FullName;
            return sub == null ? dir : Directory.CreateDirectory(Path.Combine(dir, sub)).FullName;
        }

        public static string Write(string dir, string name, string text)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, text, Encoding.Unicode);
            return path;
        }

        public static string Encrypted(string password) => DrareNo.Base.Crypto.Encrypt(password);

        /// <summary>Loads the connector and initializes it with the configuration, as DraneTia.ConnectorDrareNo does.</summary>
        public static DrareNo.Api.Output Output(string target, string config, string trace = "")
        {
            var output = new DrareNo.Api.Output();
            output.SetParameter("baseDirectory", Folder);
            Assert.True(output.Load(target), output.GetLastError().Message);
            Assert.True(output.IsRegistered());
            Assert.True(output.Initialize(config, "", trace), output.GetLastError().Message);
            return output;
        }

        public static DrareNo.Api.Config Browse(string target, params string[] parameters)
        {
            var config = new DrareNo.Api.Config();
            config.SetParameter("baseDirectory", Folder);
            Assert.True(config.Load(target), config.GetLastError().Message);
            // Parameters are read as name/value pairs. The i + 1 < Length test drops a trailing
            // name that has no value.
            for (var i = 0; i + 1 < parameters.Length; i += 2)
                config.SetParameter(parameters[i], parameters[i + 1]);
            return config;
        }
    }
}
