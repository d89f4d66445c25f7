using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IPSxCore
{
    /// <summary>The licence flags a key can carry besides the product features.</summary>
    public enum FeatureType
    {
        Activated,
        Capture,
        Scan,
        ClientTag,
        Dependent,
        Disguised,
        HideDestinations,
        PerpetualUsage,
        IHQC,
    }

    /// <summary>
    /// A feature of the licence key (product module, volume or flag). Every check reads the
    /// features of the key that Safenet2 found; without a key nothing is activated.
    /// </summary>
    public class Feature
    {
        private static List<Feature> _activeFeatures;

        public Feature(string name, string activationCode)
        {
            Name = name;
            ActivationCode = activationCode;
        }

        public string Name { get; }
        public string ActivationCode { get; }
        public FeatureType? Type { get; set; }
        public bool IsVolume { get; set; }
        public bool IsLimited { get; set; }
        public bool VolumeAlert { get; set; }
        public int VolumeLeft { get; set; }
        public int VolumeTotal { get; set; }
        public DateTime? Expiry { get; set; }

        /// <summary>Id of the feature on the key, as the licence runtime reports it (none here).</summary>
        public string SafenetId { get; set; }

        /// <summary>What is left of a volume feature, e.g. "120/500".</summary>
        public string VolumeInfo => $"{VolumeLeft}/{VolumeTotal}";

        /// <summary>The features of the key, read once until ResetActiveFeatures.</summary>
        public static List<Feature> ActiveFeatures
        {
            get
            {
                if (_activeFeatures == null)
                {
                    var safenet = Safenet2.HasInstance ? Safenet2.Instance : Safenet2.Create();
                    _activeFeatures = safenet.Features
                        .Where(f => f.Expiry == null || f.Expiry.Value >= DateTime.Today)
                        .Where(f => !f.IsVolume || f.VolumeLeft > 0)
                        .ToList();
                }
                return _activeFeatures;
            }
        }

        public static void ResetActiveFeatures() => _activeFeatures = null;

        public static bool IsActivated(string name) => ActiveFeatures.Any(f => string.Equals(f.Name, name, StringComparison.InvariantCultureIgnoreCase));

        public static bool IsActivated(FeatureType type) => ActiveFeatures.Any(f => f.Type == type);

        /// <summary>True when the key is activated for this product version.</summary>
        public static bool IsVersionActivated() => IsActivated("IPS_" + SystemVariables.ApplicationVersion.Major + "_Version") || IsActivated(FeatureType.Activated);

        public static bool IsTrial => Safenet2.HasInstance && Safenet2.Instance.IsTrial;

        public static bool IsDemo => Safenet2.HasInstance && Safenet2.Instance.IsDemo;

        public static string TrialTitle => IsDemo ? "Demo" : IsTrial ? "Trial" : string.Empty;

        public static int TrialDaysLeft => Safenet2.HasInstance && Safenet2.Instance.LicenseEnd > DateTime.Today
            ? (int)(Safenet2.Instance.LicenseEnd - DateTime.Today).TotalDays : 0;

        public static int TrialDaysTotal => Safenet2.HasInstance ? Safenet2.Instance.TrialDays : 0;

        public static string GetLastError() => Safenet2.HasInstance ? Safenet2.Instance.LastError : Safenet2.NoKeyError;

        public static bool HasShare() => IsActivated("IPS_10X_Share") || IsActivated("IPS_11_IMS");

        public static bool HasBackgroundProcessing() => IsActivated("IPS_10X_BackgroundProcessing") || IsActivated("IPS_11_IMS");

        public static bool HasIsis() => IsActivated("IPS_10X_Isis");

        /// <summary>The high-quality compression (iHQC) output, at any of its levels.</summary>
        public static bool HasIhqc() => IsActivated(FeatureType.IHQC) || ActiveFeatures.Any(f => f.Name != null && f.Name.StartsWith("IPS_10X_IHQC", StringComparison.InvariantCultureIgnoreCase));

        public static bool HasFingerprint() => IsActivated("IPS_10X_Fingerprint");

        public static bool HasInvoiceAdv() => IsActivated("IPS_10X_Invoice_Advanced");

        public static bool HasAnyInvoice() => HasInvoiceAdv() || IsActivated("IPS_10X_Invoice") || IsActivated("IPS_10X_Express_Invoice");

        /// <summary>The data stored in the key's user memory; null without a key.</summary>
        public static string GetHiddenData() => Safenet2.HasInstance ? Safenet2.Instance.ReadMemory() : null;

        public static bool UpdateHiddenData(string data) => Safenet2.HasInstance && Safenet2.Instance.WriteMemory(data);

        /// <summary>The data the connector passwords are protected with; null without a key.</summary>
        public static string GetIPS12Data() => Safenet2.HasInstance ? Safenet2.Instance.ReadMemory() : null;

        private static readonly string[][] DestinationFeatures =
        {
            new[] { "WorkSite", "IPS_10X_Worksite" }, new[] { "ContentServer", "IPS_10X_ContentServer" },
            new[] { "Odbc", "IPS_10X_ODBC" }, new[] { "FTP", "IPS_10X_FTP" }, new[] { "SAP", "IPS_10X_SAP" },
            new[] { "SharePoint", "IPS_10X_SharePoint" }, new[] { "Therefore", "IPS_10X_Therefore" },
            new[] { "ToolBox", "IPS_10X_Toolbox" }, new[] { "MFiles", "IPS_10X_MFiles" },
            new[] { "FileNet", "IPS_10X_FileNet" }, new[] { "CMIS", "IPS_10X_CMIS" },
            new[] { "EasyDocuments", "IPS_10X_EasyDocuments" }, new[] { "ActaNova", "IPS_10X_Actanova" },
            new[] { "Laserfiche", "IPS_10X_Laserfiche" }, new[] { "OpenText", "IPS_10X_OpenText" },
            new[] { "QuickBooks", "IPS_10X_QuickBooks" }, new[] { "Evernote", "IPS_10X_Cloud" },
        };

        /// <summary>The feature a destination needs, null when it needs none.</summary>
        public static string MapToFeature(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return DestinationFeatures.FirstOrDefault(m => id.IndexOf(m[0], StringComparison.InvariantCultureIgnoreCase) >= 0)?[1];
        }

        public override string ToString() => Name;
    }

    /// <summary>
    /// The licence key found through the key runtime. No key runtime is installed here, so the
    /// login always fails with "no key": there are no features and no key memory.
    /// </summary>
    public class Safenet2
    {
        internal const string NoKeyError = "No licence key found";

        private static Safenet2 _instance;

        private Safenet2(string scope)
        {
            Scope = scope;
            ReInit();
        }

        public static Safenet2 Instance => _instance ?? Create();

        public static bool HasInstance => _instance != null;

        public static Safenet2 Create(string scope = null)
        {
            _instance = new Safenet2(scope);
            Feature.ResetActiveFeatures();
            return _instance;
        }

        public string Scope { get; }
        public List<Feature> Features { get; private set; } = new List<Feature>();
        public string SerialNumber { get; private set; }
        public bool Perpetual { get; private set; }
        public DateTime LicenseEnd { get; private set; }
        public bool IsTrial { get; private set; }
        public bool IsDemo { get; private set; }
        public int TrialDays { get; private set; }
        public string LastError { get; private set; }

        /// <summary>Logs in to the key again and rereads its features.</summary>
        public void ReInit()
        {
            Features = new List<Feature>();
            SerialNumber = null;
            Perpetual = false;
            LicenseEnd = DateTime.MinValue;
            IsTrial = false;
            IsDemo = false;
            TrialDays = 0;
            LastError = Login() ? null : NoKeyError;
            Feature.ResetActiveFeatures();
        }

        /// <summary>No key runtime answers here: the login is refused.</summary>
        private bool Login() => false;

        internal string ReadMemory() => LastError == null ? string.Empty : null;

        internal bool WriteMemory(string data) => false;
    }

    /// <summary>Key derivation for the data read from the licence key.</summary>
    public static class Dtt
    {
        public static class Dll
        {
            /// <summary>A hex SHA-256 digest of the licence data; null when there is none.</summary>
            public static string Convert(string data)
            {
                if (string.IsNullOrEmpty(data)) return null;
                using (var sha = SHA256.Create())
                    return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(data)).Select(b => b.ToString("x2")));
            }
        }
    }
}

namespace IPSxCore
{
    /// <summary>
    /// The imprint code printed on scanned sheets, built from the project's BOFICP parameter
    /// (the code prefix): prefix plus a stamp of the moment the scan started.
    /// </summary>
    public static class FastLink
    {
        public static string PrintCode { get; set; } = string.Empty;

        public static void Initialize(string context)
        {
            PrintCode = string.IsNullOrEmpty(context) ? string.Empty : context + DateTime.Now.ToString("yyMMddHHmmss");
        }
    }

    /// <summary>The trained fingerprints of the document classifier.</summary>
    public class Fingerprints : System.Collections.ObjectModel.ObservableCollection<Fingerprint>
    {
    }
}
