using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using DrareNo.Api;

namespace DrareNo
{
    /// <summary>
    /// Sends one input through a connector in a process of its own, as the host does in External
    /// mode:
    ///   DrareNo.exe "&lt;config&gt;" "/execute:&lt;input&gt;" /target:&lt;dll&gt; "/error:&lt;file&gt;" [/trace:&lt;file&gt;]
    /// The input file holds &lt;input&gt; with &lt;field label&gt; values and &lt;object type name&gt;
    /// elements listing their &lt;file&gt;s. Exit code 0 when everything was sent; otherwise the
    /// connector's error text is written into the error file and the exit code is 1.
    /// Without /execute, "/setup" opens the connector's setup dialog on the configuration.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string config = null, input = null, target = null, error = null, trace = null;
            var setup = false;
            foreach (var arg in args)
            {
                if (arg.StartsWith("/execute:", StringComparison.OrdinalIgnoreCase))
                    input = arg.Substring(9);
                else if (arg.StartsWith("/target:", StringComparison.OrdinalIgnoreCase))
                    target = arg.Substring(8);
                else if (arg.StartsWith("/error:", StringComparison.OrdinalIgnoreCase))
                    error = arg.Substring(7);
                else if (arg.StartsWith("/trace:", StringComparison.OrdinalIgnoreCase))
                    trace = arg.Substring(7);
                else if (arg.Equals("/setup", StringComparison.OrdinalIgnoreCase))
                    setup = true;
                else if (config == null)
                    config = arg;
            }

            if (string.IsNullOrEmpty(config) || !File.Exists(config) || (input == null && !setup))
            {
                Console.Error.WriteLine("usage: DrareNo.exe \"<config>\" \"/execute:<input>\" [/target:<dll>] [\"/error:<file>\"] [/trace:<file>]");
                Console.Error.WriteLine("       DrareNo.exe \"<config>\" [/target:<dll>] /setup");
                return Fail(error, "Invalid arguments", 2);
            }

            try
            {
                if (string.IsNullOrEmpty(target))
                {
                    var document = new XmlDocument();
                    document.LoadXml(File.ReadAllText(config));
                    target = document.DocumentElement?.GetAttribute("target");
                }

                var output = new Output();
                output.SetParameter("baseDirectory", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                if (!output.Load(target))
                    return Fail(error, Describe(output.GetLastError()), 1);
                if (!output.Initialize(config, "", trace))
                    return Fail(error, Describe(output.GetLastError()), 1);

                if (setup)
                    return output.Setup() ? 0 : 1;

                var ok = Execute(output, input);
                output.Release();
                return ok ? 0 : Fail(error, Describe(output.GetLastError()), 1);
            }
            catch (Exception e)
            {
                return Fail(error, e.Message, 1);
            }
        }

        /// <summary>
        /// Sets every field of the input, then sends each object with its files.
        /// </summary>
        private static bool Execute(Output output, string input)
        {
            var document = new XmlDocument();
            document.Load(input);
            var objects = new List<XmlElement>();
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                if (!(node is XmlElement element))
                    continue;
                if (element.Name == "field")
                    output.SetField(element.GetAttribute("label"), element.InnerText);
                else if (element.Name == "object")
                    objects.Add(element);
            }
            foreach (var element in objects)
            {
                var files = new List<string>();
                foreach (XmlNode node in element.ChildNodes)
                    if (node is XmlElement file && file.Name == "file")
                        files.Add(file.InnerText);
                if (!output.AddObject(element.GetAttribute("type"), element.GetAttribute("name"), files))
                    return false;
            }
            return true;
        }

        private static string Describe(ErrorMessage error)
        {
            return string.IsNullOrEmpty(error.Message) ? error.Text ?? "send fail" : error.Message;
        }

        private static int Fail(string errorFile, string message, int code)
        {
            Console.Error.WriteLine(message);
            if (!string.IsNullOrEmpty(errorFile))
                File.WriteAllText(errorFile, message);
            return code;
        }
    }
}
