using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using IPSx.Api;

namespace IPSxCore
{
    /// <summary>
    /// The storage type behind a field type. Numbers below 18 are the codes older files stored.
    /// </summary>
    public enum BaseType
    {
        String = 0,
        Bool,
        Int32,
        Int64,
        Double,
        Float,
        Decimal,
        Number,
        Currency,
        Money,
        Percentage,
        DateTime,
        Date,
        Time,
        Month,
        FiscalPeriod,
        Structure,
        Timestamp,
        Integer = Int32,
        Integer64 = Int64,
        Datetime = DateTime,
        Percent = Percentage,
    }

    /// <summary>
    /// A user script of the project: a C# or VB source file or a class library (dll), stored
    /// by a path relative to the project folder. Compiling it fills Functions.
    /// </summary>
    public class ScriptType : HierarchicalData
    {
        private string _path;
        private string _code;
        private bool _default;
        private bool _isUserValidated;
        private string _errorMessage;

        public ScriptType(ScriptTypeCollection parent)
        {
            Parent = parent;
        }

        public ScriptType(XmlReader xml, ScriptTypeCollection parent) : this(parent)
        {
            Read(xml);
        }

        /// <summary>The script file, relative to the project folder or absolute.</summary>
        public string Path
        {
            get => _path;
            set
            {
                if (_path == value) return;
                _path = value;
                OnPropertyChanged(nameof(Path));
                OnPropertyChanged(nameof(FullPath));
            }
        }

        public string FullPath => string.IsNullOrEmpty(_path) || System.IO.Path.IsPathRooted(_path)
            ? _path
            : System.IO.Path.Combine(SystemVariables.ProjectDirectory, _path);

        /// <summary>Marks the script shipped with the product (a library signed like this assembly).</summary>
        public bool Default
        {
            get => _default;
            set
            {
                if (_default == value) return;
                _default = value;
                OnPropertyChanged(nameof(Default));
            }
        }

        /// <summary>The user accepted running this script.</summary>
        public bool IsUserValidated
        {
            get => _isUserValidated;
            set
            {
                if (_isUserValidated == value) return;
                _isUserValidated = value;
                OnPropertyChanged(nameof(IsUserValidated));
            }
        }

        public Assembly Assembly { get; set; }

        public ObservableCollection<FunctionType> Functions { get; } = new ObservableCollection<FunctionType>();

        public ObservableCollection<ScriptTypeError> Errors { get; } = new ObservableCollection<ScriptTypeError>();

        /// <summary>The compiler output for this script, null when it compiled cleanly.</summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        /// <summary>The script's class when it implements IEventListener.</summary>
        public IEventListener EventListener { get; set; }

        /// <summary>"cs", "vb" or "dll", from the file extension.</summary>
        public string GetLanguage()
        {
            string extension = System.IO.Path.GetExtension(_path ?? string.Empty).TrimStart('.').ToLowerInvariant();
            return extension;
        }

        /// <summary>Writes the source kept in the project file to FullPath when the file is missing.</summary>
        public void Prepare()
        {
            string path = FullPath;
            if (string.IsNullOrEmpty(_code) || string.IsNullOrEmpty(path) || File.Exists(path))
                return;
            FileIO.PrepareWrite(path, CopyFlags.CreateDirectory);
            File.WriteAllText(path, _code);
        }

        /// <summary>Loads the class library at FullPath (from its bytes, so the file stays free).</summary>
        public void ReadAssembly()
        {
            Assembly = File.Exists(FullPath) ? Assembly.Load(File.ReadAllBytes(FullPath)) : null;
        }

        /// <summary>Default is set when the library carries the same public key as this assembly.</summary>
        public void CheckIsDefaultSigned()
        {
            byte[] own = typeof(ScriptType).Assembly.GetName().GetPublicKeyToken();
            byte[] token = Assembly?.GetName().GetPublicKeyToken();
            Default = own != null && own.Length > 0 && token != null && own.SequenceEqual(token);
        }

        public void ClearErrors()
        {
            Errors.Clear();
            ErrorMessage = null;
            HasError = false;
        }

        /// <summary>Records a compiler error (or warning) at its line moved by lineCorrection.</summary>
        public void Add(CompilerError error, int lineCorrection)
        {
            Errors.Add(new ScriptTypeError(error.Line + lineCorrection, error.Column, error.ErrorText));
            if (!error.IsWarning)
                HasError = true;
        }

        /// <summary>Names the script "Script N" with the first N no sibling uses.</summary>
        public void GenerateName()
        {
            var names = Parent?.Children?.OfType<ScriptType>().Where(s => s != this).Select(s => s.DisplayName).ToList();
            for (int i = 1; ; i++)
            {
                string name = "Script " + i;
                if (names == null || !names.Contains(name))
                {
                    DisplayName = name;
                    return;
                }
            }
        }

        public void Read(XmlReader xml)
        {
            DisplayName = xml.GetAttribute("name");
            Path = xml.GetAttribute("path");
            if (bool.TryParse(xml.GetAttribute("default"), out bool isDefault)) Default = isDefault;
            if (bool.TryParse(xml.GetAttribute("validated"), out bool validated)) IsUserValidated = validated;
            if (Guid.TryParse(xml.GetAttribute("guid"), out Guid id)) Id = id;
            if (!xml.IsEmptyElement)
            {
                string code = xml.ReadString();
                if (!string.IsNullOrWhiteSpace(code)) _code = code;
            }
        }

        public void Write(XmlWriter xml)
        {
            xml.WriteStartElement("ScriptType");
            xml.WriteAttributeString("name", DisplayName ?? string.Empty);
            xml.WriteAttributeString("path", Path ?? string.Empty);
            xml.WriteAttributeString("guid", Id.ToString());
            if (Default) xml.WriteAttributeString("default", "true");
            xml.WriteAttributeString("validated", IsUserValidated.ToString());
            xml.WriteEndElement();
        }

        public override object Clone()
        {
            var clone = new ScriptType(null)
            {
                DisplayName = DisplayName,
                Path = Path,
                Default = Default,
                IsUserValidated = IsUserValidated,
                Assembly = Assembly,
                EventListener = EventListener,
            };
            clone._code = _code;
            foreach (var function in Functions) clone.Functions.Add(function);
            return clone;
        }
    }

    public partial class ScriptTypeCollection
    {
        public ScriptTypeCollection(IHierarchicalData parent)
        {
            Parent = parent;
            CollectionChanged += ScriptTypeCollection_CollectionChanged;
        }

        /// <summary>The collection shows an error while one of its scripts has one.</summary>
        public void Update()
        {
            HasError = this.Any(s => s.HasError);
        }
    }
}
