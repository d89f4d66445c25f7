// Stand-in for the extraction engine's core proxies (Zendelor.AddIn.DCore) as the add-ins X4DVerifyAddIn and X4DDataScriptAddIn
// use them: the controller with its configuration, component, utilities and current job, the batch
// (SuperDoc) with its user properties, and the engine's enums.
using System.Collections.Generic;
using Zendelor.AddIn.LibDGraph2;
using Zendelor.AddIn.Verify;

namespace Zendelor.AddIn.DCore
{
    public enum ERegionType
    {
        ERT_Text,
        ERT_Number,
        ERT_Date,
        ERT_EndValue
    }

    public enum EFormatFieldFlag
    {
        None = 0
    }

    public enum EDataHandlerType
    {
        Region,
        Job,
        dh_DocSplitter
    }

    public enum EJobCompletionReason
    {
        Finished,
        Aborted
    }

    public enum ELogMsgCategory
    {
        dlmcInfo,
        dlmcXBooster
    }

    /// <summary>The engine as an add-in sees it.</summary>
    public class Controller
    {
        public Controller()
        {
            Config = new Config();
            Component = new Component();
            Utilities = new Utilities();
            CurrentJob = new Job();
        }

        public Config Config { get; private set; }

        public Component Component { get; private set; }

        public Utilities Utilities { get; private set; }

        public Job CurrentJob { get; private set; }
    }

    /// <summary>The engine's connection settings: a client database and the client number in it.</summary>
    public class Config
    {
        public bool ClientDbExists { get; set; }

        public int ClientId { get; set; }
    }

    /// <summary>The running engine component (e.g. the Verify client) with its UI language.</summary>
    public class Component
    {
        private readonly VerifyComponent verify = new VerifyComponent();

        public int LanguageID { get; set; }

        public VerifyComponent ToVerify()
        {
            return verify;
        }
    }

    public class Utilities
    {
        /// <summary>Formats a field value for its region type; the engine's format table here keeps the
        /// text as it is, without surrounding blanks.</summary>
        public string FormatField(ERegionType regionType, string text, EFormatFieldFlag flags, object format)
        {
            return text == null ? null : text.Trim();
        }
    }

    public class Job
    {
        public Job()
        {
            SuperDoc = new SuperDoc();
        }

        public SuperDoc SuperDoc { get; set; }
    }

    /// <summary>A batch of documents with its user properties (binary buffers by name).</summary>
    public class SuperDoc
    {
        private readonly Dictionary<string, byte[]> properties = new Dictionary<string, byte[]>();

        public SuperDoc()
        {
            UserProperty = new UserProperties(properties);
            UserPropertySize = new UserPropertySizes(properties);
        }

        public UserProperties UserProperty { get; private set; }

        public UserPropertySizes UserPropertySize { get; private set; }
    }

    public class UserProperties
    {
        private readonly Dictionary<string, byte[]> properties;

        internal UserProperties(Dictionary<string, byte[]> properties)
        {
            this.properties = properties;
        }

        public object this[string name]
        {
            get
            {
                byte[] data;
                return properties.TryGetValue(name, out data) ? data : null;
            }

            set
            {
                properties[name] = (byte[])value;
            }
        }
    }

    public class UserPropertySizes
    {
        private readonly Dictionary<string, byte[]> properties;

        internal UserPropertySizes(Dictionary<string, byte[]> properties)
        {
            this.properties = properties;
        }

        public int this[string name]
        {
            get
            {
                byte[] data;
                return properties.TryGetValue(name, out data) && data != null ? data.Length : 0;
            }
        }
    }

    /// <summary>Creates the engine objects an add-in asks for.</summary>
    public class ObjectFactory
    {
        public DGraph CreateDGraph()
        {
            return new DGraph();
        }
    }
}
