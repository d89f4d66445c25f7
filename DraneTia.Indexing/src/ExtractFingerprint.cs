using System;
using System.IO;
using System.Xml.Linq;
using IPSxCore;

// ReSharper disable once BadNamespaceBrackets
namespace DraneTia
{
    public class ExtractFingerprintFactory : PluginFactory
    {
        public ExtractFingerprintFactory()
        {
            Instance = this;
            Description = new PluginDescription("Indexing", "ExtractFingerprint", "Extract fingerprint", "", 1, 0);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new ExtractFingerprint();
        }

        public override Settings CreateSettings()
        {
            return new ExtractFingerprintSettings();
        }
    }

    public class ExtractFingerprintSettings : Settings
    {
        internal ExtractFingerprintSettings() : base(ExtractFingerprintFactory.Instance)
        {
        }

        /// <summary>The project's samples with the page type each stands for.</summary>
        public Fingerprints Fingerprints { get; } = new Fingerprints();

        /// <summary>
        /// "alternatePath" reads the samples list the project writes (a fingerprint element per
        /// sample: its file name under the samples folder and its page type as key); "classify"
        /// trains the project's repository from them (unless it exists) and writes how each sample
        /// is classified to the given file.
        /// </summary>
        public override bool SetOption(string name, string value)
        {
            switch (name.ToLower())
            {
                case "alternatepath":
                    Fingerprints.Clear();
                    foreach (var element in XDocument.Load(value).Descendants("fingerprint"))
                    {
                        var path = (string)element.Attribute("path");
                        if (String.IsNullOrEmpty(path))
                            continue;
                        if (!Path.IsPathRooted(path))
                            path = Path.Combine(SystemVariables.SamplesDirectory, path);
                        Fingerprints.Add(new Fingerprint(path, (string)element.Element("key")));
                    }
                    return true;
                case "classify":
                    Train().Classify(value);
                    return true;
                default:
                    return base.SetOption(name, value);
            }
        }

        internal XFingerPrint Train()
        {
            var fingerPrint = new XFingerPrint();
            foreach (var fingerprint in Fingerprints)
                fingerPrint.Fingerprints.Add(fingerprint);
            fingerPrint.Update();
            return fingerPrint;
        }
    }

    /// <summary>
    /// Sets Image.Fingerprint to the page type whose samples the image matches (empty when none).
    /// </summary>
    class ExtractFingerprint : Plugin
    {
        public override PluginFactory Factory
        {
            get { return ExtractFingerprintFactory.Instance; }
        }

        public override IPluginContext Begin(Settings settings)
        {
            return new Context(settings);
        }

        public override void Run(IPluginContext context)
        {
            var stream = context.Stream;
            if (stream.Global.Image == null)
                return;
            string key;
            ((Context)context).FingerPrint.Classify(stream.IdrsImage, out key);
            stream.Global.Variables["Image.Fingerprint"] = key;
        }

        private class Context : IPluginContext
        {
            public Context(Settings settings)
                : base(settings)
            {
                FingerPrint = ((ExtractFingerprintSettings)settings).Train();
            }

            public XFingerPrint FingerPrint { get; }
        }
    }
}
