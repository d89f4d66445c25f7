/*
 * Shared setup for the Soap connector tests: temp folders, config and data files on disk, and
 * Output or Config objects loaded from the folder that holds the DrareNo assemblies.
 */
using System.IO;
using System.Text;

namespace Soap.Tests
{
    static class Helpers
    {
        // CodeBase: the test runner may run a shadow copy of the assemblies from elsewhere.
        public static string Folder => Path.GetDirectoryName(new System.Uri(typeof(DrareNo.Api.Output).Assembly.CodeBase).LocalPath);

        public static string NewDir()
        {
            // Each call makes a new, uniquely named folder under the temp path, and the tests do
            // not delete these folders.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "soap-" + Path.GetRandomFileName())).FullName;
        }

        /// <summary>
        /// Writes a configuration the way the host does: UTF-16, ruleset beside the connection.
        /// </summary>
        public static string WriteConfig(string dir, string xml)
        {
            var path = Path.Combine(dir, "config.xml");
            // Encoding.Unicode writes UTF-16 little-endian with a byte-order mark, matching the
            // declaration prepended to the XML.
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-16\"?>" + xml, Encoding.Unicode);
            return path;
        }

        public static string WriteFile(string dir, string name, string text)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Output and Browse take the same steps: baseDirectory is set to Folder before Load, and a
        /// failed load ends the test with the connector's last error message.
        /// </summary>
        public static DrareNo.Api.Output Output(string target)
        {
            var output = new DrareNo.Api.Output();
            output.SetParameter("baseDirectory", Folder);
            Xunit.Assert.True(output.Load(target), output.GetLastError().Message);
            return output;
        }

        public static DrareNo.Api.Config Browse(string target)
        {
            var config = new DrareNo.Api.Config();
            config.SetParameter("baseDirectory", Folder);
            Xunit.Assert.True(config.Load(target), config.GetLastError().Message);
            return config;
        }
    }
}
