/*
 * Wraps document definitions for indexing and holds the collection of document definitions that a
 * hierarchical parent owns. The collection loads its members from XML and writes them back out. It
 * chooses a default document. Each time a member is added, removed or replaced, it adds or removes
 * that member's IndexingType in TypesContext.DocumentTypes so that list stays in step.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using WPFLocalizeExtension.Engine;
using IPSxCore;

using System.Collections.Specialized;

namespace SydaDor
{
    /// <summary>
    /// Adapts a DocumentDefinition to the IndexingDefinition shape, passing Icon and DisplayName
    /// through to the wrapped definition.
    /// </summary>
    public class DocumentFieldsDefinition : IndexingDefinition
    {
        public DocumentDefinition Definition { get; private set; }

        public override ImageSource Icon
        {
            get { return Definition == null ? null : Definition.Icon; }
        }

        public override string DisplayName
        {
            get { return Definition == null ? null : Definition.DisplayName; }
        }

        /// <summary>
        /// The constructor reads definition.IndexingType, so definition must not be null here, even
        /// though the getters above allow a null Definition.
        /// </summary>
        public DocumentFieldsDefinition(DocumentDefinition definition)
        {
            Definition = definition;
            IndexingType = definition.IndexingType;
        }
    }

    public class DocumentDefinitionCollection : HierarchicalDataCollection<DocumentDefinition>
    {
        #region Public

        #region Properties

        private string displayName;
        public override string DisplayName
        {
            // A null backing value falls back to the localized "Documents" text, so setting
            // DisplayName to null restores that fallback.
            get { return displayName ?? LocalizeDictionary.GetString("Documents"); }
            set
            {
                displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public override ImageSource Icon
        {
            get { return System.Windows.Application.Current.TryFindResource("TypesImage") as ImageSource; }
        }

        public override ImageSource WarningOverlay
        {
            // The overlay image is returned only while HasError is set; otherwise null, so no
            // overlay is drawn.
            get { return HasError ? System.Windows.Application.Current.TryFindResource("WarningOverlayImage") as ImageSource : null; }
        }

        #endregion    // Properties

        #region Public Methods

        /// <summary>
        /// Tries three rules in order: an item flagged IsDefault, then the first item whose
        /// Condition is null or prints as empty, then the first item. For example, with [A
        /// (condition "x"), B (null condition)] and no flag, B is chosen; on an empty collection
        /// the result is null.
        /// </summary>
        public DocumentDefinition GetDefault()
        {
            DocumentDefinition defaultDocument = this.FirstOrDefault(d => d.IsDefault);
            if (defaultDocument != null)
                return defaultDocument;
            // if there is not default document, choose the first one that has an empty condition
            foreach (DocumentDefinition d in this)
            {
                if (d.Condition == null || string.IsNullOrEmpty(d.Condition.ToString()))
                {
                    defaultDocument = d;
                    break;
                }
            }
            // if there is not document with an empty condition, then choose the first one as default
            if (defaultDocument == null && this.Any())
                defaultDocument = this[0];
            return defaultDocument;
        }
        #endregion    // Public Methods

        #region Constructors

        public DocumentDefinitionCollection(IHierarchicalData parent)
            : this(null, parent)
        {
        }

        public DocumentDefinitionCollection(XmlReader xml, IHierarchicalData parent)
        {
            Parent = parent;
            if (xml != null)
                Read(xml);
        }

        #endregion    // Constructors

        #region Methods

        /// <summary>
        /// Only Add, Remove and Replace are mirrored into the type list; Replace removes the old
        /// types before it adds the new ones. If no type list exists, the method returns before
        /// Update is called.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            IndexingTypeCollection indexingTypes = TypesContext.DocumentTypes;
            if (indexingTypes == null)
                return;
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (DocumentDefinition dd in e.OldItems)
                    indexingTypes.Remove(dd.IndexingType);
            }
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (DocumentDefinition dd in e.NewItems)
                    indexingTypes.Add(dd.IndexingType);
            }
            Update();
        }
        #endregion    // Methods

        #region Reader and Writer
        
        /// <summary>
        /// Clears the collection first, then walks from the current node through every deeper node.
        /// It stops at the first node back at the starting depth or shallower, and leaves the
        /// reader there.
        /// </summary>
        public void Read(XmlReader xml)
        {
            Children.Clear();
            int depth = xml.Depth;
            do
            {
                if (xml.NodeType == XmlNodeType.Element)
                {
                    // The element names DocumentDefinition, DocumentType and Document are all
                    // accepted, ignoring case.
                    if (xml.Name.Equals("DocumentDefinition", StringComparison.InvariantCultureIgnoreCase) ||
                        xml.Name.Equals("DocumentType", StringComparison.InvariantCultureIgnoreCase) ||
                        xml.Name.Equals("Document", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // When ShowDocuments is off, a definition is built only while the
                        // collection is still empty.
                        if (SystemVariables.ShowDocuments || Count < 1)
                        {
                            new DocumentDefinition(xml, this);
                        }
                    }
                }
            }
            while (xml.Read() && xml.Depth > depth);

            // Makes sure a loaded, non-empty collection has exactly one starting default when none
            // was flagged in the XML.
            if (Count > 0)
            {
                if (!this.Any(d => d.IsDefault))
                    this[0].IsDefault = true;
            }
        }

        /// <summary>
        /// Writes the children, wrapped in a single DocumentDefinitions element, and passes
        /// isLimited on to each child's own Write.
        /// </summary>
        public void Write(XmlWriter xml, bool isLimited = false)
        {
            xml.WriteStartElement("DocumentDefinitions");
            foreach (DocumentDefinition child in this)
            {
                child.Write(xml, isLimited);
            }
            xml.WriteEndElement();
        }
        #endregion    // Reader and Writer

        #endregion    // Public
    }
}
