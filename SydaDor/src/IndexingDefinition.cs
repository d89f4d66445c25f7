using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using IPSxCore;
using IPSxCore.Expression;

namespace SydaDor
{
    /// <summary>
    /// Base of the batch, document and page type definitions of a project: the indexing type it
    /// stands for (name, naming rule, fields), the condition that selects it, its sample images
    /// and the operations run on its items.
    /// Read is called by the derived Read for each element of the definition; Write writes the
    /// common children inside the derived element.
    /// </summary>
    public abstract class IndexingDefinition : HierarchicalData
    {
        private IndexingType _indexingType;
        private SettingsCollection _operations;
        private ImageDefinitionCollection _images;

        protected IndexingDefinition()
        {
            IndexingType = new IndexingType(null);
            Images = new ImageDefinitionCollection(this);
            Operations = new SettingsCollection("Operations", this) { DisplayName = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Operations") };
            Condition = new BooleanExpression();
        }

        public IndexingType IndexingType
        {
            get { return _indexingType; }
            set { _indexingType = value; OnPropertyChanged("IndexingType"); OnPropertyChanged("Fields"); }
        }

        /// <summary>The name of the definition is the name of its indexing type.</summary>
        public override string DisplayName
        {
            get { return IndexingType?.Name; }
            set
            {
                if (IndexingType == null)
                    return;
                IndexingType.Name = value;
                IndexingType.DisplayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public int Confidence
        {
            get { return IndexingType?.Confidence ?? 100; }
            set { if (IndexingType != null) IndexingType.Confidence = value; }
        }

        public FieldDescriptorCollection Fields => IndexingType?.Fields;

        public BooleanExpression Condition { get; set; }

        public ImageDefinitionCollection Images
        {
            get { return _images; }
            set { _images = value; OnPropertyChanged("Images"); }
        }

        public SettingsCollection Operations
        {
            get { return _operations; }
            set { _operations = value; OnPropertyChanged("Operations"); }
        }

        /// <summary>The samples of this definition (the designer shows and adds to them).</summary>
        public ImageDefinitionCollection CurrentImages => Images;

        public ImageDefinition CurrentImage
        {
            get { return CurrentImages?.CurrentImage; }
            set
            {
                if (CurrentImages != null)
                    CurrentImages.CurrentImage = value;
                OnPropertyChanged("CurrentImage");
            }
        }

        public override IList Children
        {
            get
            {
                var children = new List<object>();
                if (Fields != null && Fields.Parent != null) children.Add(Fields);
                if (Images != null && Images.Parent != null) children.Add(Images);
                if (Operations != null && Operations.Parent != null) children.Add(Operations);
                return children;
            }
        }

        /// <summary>Gives the definition a name not used by its siblings ("Batch 2", "Document 3"...).</summary>
        public void GenerateName()
        {
            var baseName = GetType().Name.Replace("Definition", string.Empty);
            var siblings = Parent?.Children?.OfType<IndexingDefinition>().Where(d => d != this).Select(d => d.DisplayName).ToList() ?? new List<string>();
            int index = siblings.Count + 1;
            string name;
            do
                name = baseName + " " + index++;
            while (siblings.Contains(name));
            DisplayName = name;
        }

        /// <summary>Reads the element the reader is on, if it is one of the common children.</summary>
        public virtual void Read(XmlReader xml)
        {
            if (xml.NodeType != XmlNodeType.Element)
                return;
            switch (xml.Name)
            {
                case "Naming":
                    IndexingType.Naming = new StringExpression(xml.ReadString());
                    break;
                case "Condition":
                    Condition = new BooleanExpression(xml.ReadString());
                    break;
                case "Field":
                    new FieldDescriptor(xml, IndexingType.Fields);
                    break;
                case "Images":
                    Images.Read(xml);
                    break;
                case "Operations":
                    Operations.Read(xml);
                    break;
            }
        }

        public virtual void Write(XmlWriter xml, bool isLimited = false)
        {
            if (!string.IsNullOrEmpty(IndexingType?.Naming?.Expression))
                xml.WriteElementString("Naming", IndexingType.Naming.Expression);
            if (!string.IsNullOrEmpty(Condition?.Expression))
                xml.WriteElementString("Condition", Condition.Expression);
            if (Fields != null)
            {
                foreach (FieldDescriptor field in Fields)
                    field.Write(xml);
            }
            Images?.Write(xml);
            xml.WriteStartElement("Operations");
            Operations?.Write(xml);
            xml.WriteEndElement();
        }

        /// <summary>Takes over the settings of other: condition, naming, confidence, fields, operations.</summary>
        public virtual void Copy(IndexingDefinition other)
        {
            if (other == null)
                return;
            Confidence = other.Confidence;
            Condition = other.Condition?.Clone() as BooleanExpression;
            IndexingType.Naming = other.IndexingType?.Naming?.Clone() as StringExpression;
            Fields.Clear();
            if (other.Fields != null)
            {
                foreach (FieldDescriptor field in other.Fields)
                    new FieldDescriptor(field, Fields);
            }
            Operations.Clear();
            if (other.Operations != null)
            {
                foreach (Settings settings in other.Operations)
                    Operations.Add(settings.Clone() as Settings);
            }
            Update();
        }

        public virtual void Update()
        {
            OnPropertyChanged("DisplayName");
            OnPropertyChanged("Fields");
            OnPropertyChanged("Operations");
            OnPropertyChanged("Children");
        }

        /// <summary>Moves the sample images of an old project layout into path.</summary>
        public void Upgrade(string path)
        {
            Images?.Upgrade(path);
        }

        /// <summary>Renames a variable in the condition, the naming rule and the operations.</summary>
        public virtual void Refactor(string oldValue, string newValue)
        {
            Condition?.Refactor(oldValue, newValue);
            IndexingType?.Naming?.Refactor(oldValue, newValue);
            if (Operations != null)
            {
                foreach (Settings settings in Operations)
                    settings.Refactor(oldValue, newValue);
            }
        }

        public virtual void OnProjectPathChanged(string oldPath, string newPath)
        {
            Images?.OnProjectPathChanged(oldPath, newPath);
            if (Operations != null)
            {
                foreach (Settings settings in Operations)
                    settings.OnProjectPathChanged(oldPath, newPath);
            }
        }
    }
}
