/*
 * Tests the Evernote connector DLL through the Output and Browse helpers against a local service
 * whose data root is set by an environment variable. Each test calls Service to create that root
 * with one registered app, then writes a connector config naming the token file, the user, the app
 * keys and a rule set. An export signs in and stores the token, which a later browse can reuse by
 * path or as a string. A config with no app keys fails with the service's error and stores no
 * token.
 */
using System;
using System.IO;
using System.Linq;
using DrareNo;
using Xunit;
using static Connectors.Tests.Helpers;

namespace Connectors.Tests
{
    public class EvernoteTests
    {
        /// <summary>The service stand-in keeps its accounts here; only the app "key" may sign users in.</summary>
        private static string Service()
        {
            var root = NewDir("evernote");
            // The variable is process-wide, so each call points all later connector calls at the
            // newest root.
            Environment.SetEnvironmentVariable("EVERNOTE_STANDIN_ROOT", root);
            // apps.txt holds a single key:secret line, in a folder named after the service host.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "www.evernote.com")).FullName, "apps.txt"), "key:secret\n");
            return root;
        }

        /// <summary>
        /// keys is inserted as raw attributes, so callers pass either both app-key attributes or an
        /// empty string.
        /// </summary>
        private static string Config(string token, string keys, string rules) => $@"<config target=""DrareNo.Evernote.dll"">
  <connection name=""(Default)"" oauthPath=""{token}"" oauthUser=""scanner"" {keys} />
  <ruleset name=""(Default)"">{rules}</ruleset>
</config>";

        /// <summary>
        /// The first export signs the user in (the token is kept in oauthPath), makes the batch
        /// notebook and a note with the page; browsing lists both and downloads the page.
        /// </summary>
        [Fact]
        public void SignsInExportsNoteAndBrowsesIt()
        {
            Service();
            var dir = NewDir();
            var token = Path.Combine(dir, "token.txt");
            var page = Path.Combine(dir, "page1.pdf");
            File.WriteAllText(page, "pdf");
            // In this config file the key and secret go through Encrypted, whereas the browse in
            // ConnectsWithTokenString passes them as plain text.
            var config = Write(dir, "evernote.xml", Config(token, $@"oauthAppKey=""{Encrypted("key")}"" oauthAppSecret=""{Encrypted("secret")}""", @"
    <rule type=""Folder"" name=""fields['Batch.Name']"" />
    <rule type=""Document"" name=""fields['Invoice.Number'] + extension"" />"));

            var output = Output("DrareNo.Evernote.dll", config, Path.Combine(dir, "trace.txt"));
            output.SetField("Batch.Name", "B1");
            output.SetField("Invoice.Number", "42");
            Assert.True(output.AddObject("Invoice", "Doc1", page), output.GetLastError().Message);
            output.Release();
            // The trace file given as Output's third argument must contain this path segment once
            // Release has run.
            Assert.Contains("/shard/s1/sh/", File.ReadAllText(Path.Combine(dir, "trace.txt")));

            var browse = Browse("DrareNo.Evernote.dll", "oauthPath", token, "oauthUser", "scanner", "showFiles", "true");
            Assert.True(browse.Connect(), browse.GetLastError().Message);
            // The root lists the notebook named by the Folder rule, and inside it is the single
            // note named by the Document rule: Invoice.Number followed by the page's extension.
            var notebook = browse.GetNodes("").Single(n => n.Name == "B1");
            var note = browse.GetNodes(notebook.Id).Single();
            Assert.Equal(("42.pdf", "Document"), (note.Name, note.Type));
            var target = Path.Combine(dir, "download.pdf");
            Assert.True(browse.Download(note.Id, target), browse.GetLastError().Message);
            Assert.Equal("pdf", File.ReadAllText(target));
        }

        /// <summary>
        /// A token kept as a string (oauthString) connects, as one kept in oauthPath does.
        /// </summary>
        [Fact]
        public void ConnectsWithTokenString()
        {
            Service();
            var token = Path.Combine(NewDir(), "token.txt");
            var first = Browse("DrareNo.Evernote.dll", "oauthPath", token, "oauthUser", "scanner", "oauthAppKey", "key", "oauthAppSecret", "secret");
            Assert.True(first.Connect(), first.GetLastError().Message);

            var browse = Browse("DrareNo.Evernote.dll", "oauthString", File.ReadAllText(token));
            Assert.True(browse.Connect(), browse.GetLastError().Message);
        }

        [Fact]
        public void UnregisteredApplicationIsDenied()
        {
            Service();
            var dir = NewDir();
            var page = Path.Combine(dir, "page1.pdf");
            File.WriteAllText(page, "pdf");
            var config = Write(dir, "evernote.xml", Config(Path.Combine(dir, "token.txt"), "", @"<rule type=""Document"" />"));

            var output = Output("DrareNo.Evernote.dll", config);
            Assert.False(output.AddObject("Invoice", "Doc1", page));
            Assert.Equal("Invalid consumer key", output.GetLastError().Text);
            Assert.False(File.Exists(Path.Combine(dir, "token.txt")));
        }
    }
}
