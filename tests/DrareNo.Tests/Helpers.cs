using System.IO;
using System.Text;

namespace DrareNo.Tests
{
    static class Helpers
    {
        // CodeBase: the test runner may run a shadow copy of the assemblies from elsewhere.
        public static string Folder => Path.GetDirectoryName(new System.Uri(typeof(Api.Output).Assembly.CodeBase).LocalPath);

        public static string NewDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "drareno-" + Path.GetRandomFileName())).FullName;
        }

        /// <summary>
        /// Writes a configuration the way the host does: UTF-16, ruleset beside the connection.
        /// </summary>
        public static string WriteConfig(string dir, string name, string xml)
        {
            var path = Path.Combine(dir, name);
            // With the declaration and in UTF-16, as the host writes it.
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-16\"?>" + xml, Encoding.Unicode);
            return path;
        }

        public static Api.Output Load(string target)
        {
            var output = new Api.Output();
            output.SetParameter("baseDirectory", Folder);
            Xunit.Assert.True(output.Load(target), output.GetLastError().Message);
            return output;
        }

        public static Api.Config Browse(string target)
        {
            var config = new Api.Config();
            config.SetParameter("baseDirectory", Folder);
            Xunit.Assert.True(config.Load(target), config.GetLastError().Message);
            return config;
        }
    }
}
