/*
 * Holds one page type of a project and the page types nested under it, read from and written to
 * project XML. Each PageDefinition owns a PageDefinitionCollection, and the collection's Read
 * builds each nested definition with the collection as its parent, so reading recurses down the
 * tree. PageDefinition.Read takes the page element's attributes and then walks the element's
 * contents, giving nested page collections to Pages.Read and every other element to the base
 * class. Write always emits "PageDefinition" and "PageDefinitions", whichever of the accepted
 * names were read. GetImages, Refactor and OnProjectPathChanged repeat themselves on every nested
 * page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IPSxCore;

namespace SydaDor
{
    /// <summary>
    /// A page type of the project: a definition chosen by its condition (or by fingerprint on its
    /// sample images), with operations of its own and page types nested under it.
    /// </summary>
    public class PageDefinition : IndexingDefinition
    {
        private bool _enableFingerPrint;

        public PageDefinition(XmlReader xml, PageDefinitionCollection parent)
        {
            // Pages must exist before Read runs, because a nested "Pages" element is read straight
            // into it.
            Pages = new PageDefinitionCollection(this);
            Parent = parent;
            if (xml != null)
                Read(xml);
            // Read stores a blank or whitespace name as null, so a page without a usable name gets
            // a generated one.
            if (string.IsNullOrEmpty(DisplayName))
                GenerateName();
        }

        public override ImageSource Icon => Application.Current?.TryFindResource("PageTypeImage") as ImageSource;

        /// <summary>The page types nested under this one.</summary>
        public PageDefinitionCollection Pages { get; private set; }

        /// <summary>Pages are told apart by the fingerprint of the sample images.</summary>
        public bool EnableFingerPrint
        {
            get { return _enableFingerPrint; }
            set { _enableFingerPrint = value; OnPropertyChanged("EnableFingerPrint"); }
        }

        public override IList Children
        {
            get
            {
                // The base children come first, and the whole nested collection is then added as
                // one more child, so the tree shows nested page types under a single node.
                var children = new List<object>(base.Children.Cast<object>());
                children.Add(Pages);
                return children;
            }
        }

        /// <summary>Adds the sample images of this page type and of the nested ones to images.</summary>
        public void GetImages(List<ImageDefinition> images)
        {
            if (Images != null)
                images.AddRange(Images);
            foreach (PageDefinition page in Pages)
                page.GetImages(images);
        }

        public override void Read(XmlReader xml)
        {
            // Any element other than the three names of a page element is one of the base
            // definition's sections and goes to the base reader unchanged.
            if (!xml.Name.Equals("PageDefinition", StringComparison.InvariantCultureIgnoreCase) &&
                !xml.Name.Equals("PageType", StringComparison.InvariantCultureIgnoreCase) &&
                !xml.Name.Equals("Page", StringComparison.InvariantCultureIgnoreCase))
            {
                base.Read(xml);
                return;
            }
            var value = xml.GetAttribute("name");
            DisplayName = string.IsNullOrWhiteSpace(value) ? null : value;
            Guid guid;
            // A missing or malformed guid leaves IndexingType.Guid as it was.
            if (Guid.TryParse(xml.GetAttribute("guid"), out guid))
                IndexingType.Guid = guid;
            bool boolValue;
            if (bool.TryParse(xml.GetAttribute("fingerprint"), out boolValue))
                _enableFingerPrint = boolValue;
            int confidence;
            if (int.TryParse(xml.GetAttribute("confidence"), out confidence))
                Confidence = confidence;
            // An empty element has no end tag, and reading past it would consume the elements that
            // follow it.
            if (xml.IsEmptyElement)
                return;
            int depth = xml.Depth;
            // Nodes inside this element are deeper than it is, so the loop stops at its end tag
            // (same depth) or at the end of input.
            while (xml.Read() && xml.Depth > depth)
            {
                if (xml.NodeType != XmlNodeType.Element)
                    continue;
                if (xml.Name.Equals("PageDefinitions", StringComparison.InvariantCultureIgnoreCase) ||
                    xml.Name.Equals("Pages", StringComparison.InvariantCultureIgnoreCase))
                    Pages.Read(xml);
                else
                    base.Read(xml);
            }
        }

        public override void Write(XmlWriter xml, bool isLimited = false)
        {
            xml.WriteStartElement("PageDefinition");
            xml.WriteAttributeString("name", DisplayName ?? string.Empty);
            xml.WriteAttributeString("guid", IndexingType.Guid.ToString());
            // Fingerprint is written only when true, and Read leaves the field false when the
            // attribute is absent.
            if (EnableFingerPrint)
                xml.WriteAttributeString("fingerprint", EnableFingerPrint.ToString());
            // A confidence of 100 or more is left out, and Read then leaves Confidence unchanged.
            if (Confidence < 100)
                xml.WriteAttributeString("confidence", Confidence.ToString());
            base.Write(xml, isLimited);
            // Without nested pages no wrapper element is written.
            if (Pages.Count > 0)
                Pages.Write(xml);
            xml.WriteEndElement();
        }

        public override void Copy(IndexingDefinition other)
        {
            // Only another PageDefinition supplies a fingerprint setting; any other definition
            // still gets the base copy.
            var page = other as PageDefinition;
            if (page != null)
                EnableFingerPrint = page.EnableFingerPrint;
            base.Copy(other);
        }

        public override void Refactor(string oldValue, string newValue)
        {
            base.Refactor(oldValue, newValue);
            foreach (PageDefinition page in Pages)
                page.Refactor(oldValue, newValue);
        }

        public override void OnProjectPathChanged(string oldPath, string newPath)
        {
            base.OnProjectPathChanged(oldPath, newPath);
            foreach (PageDefinition page in Pages)
                page.OnProjectPathChanged(oldPath, newPath);
        }

        public override object Clone()
        {
            // With null xml the constructor skips Read and generates a name, which the next line
            // replaces with this page's name.
            var clone = new PageDefinition(null, null);
            clone.DisplayName = DisplayName;
            clone.Copy(this);
            return clone;
        }
    }

    /// <summary>The page types of a project (or of a page type).</summary>
    public class PageDefinitionCollection : HierarchicalDataCollection<PageDefinition>
    {
        public PageDefinitionCollection(IHierarchicalData parent)
        {
            Parent = parent;
        }

        public PageDefinitionCollection() : this(null)
        {
        }

        public override string DisplayName => WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Pages");

        public override ImageSource Icon => Application.Current?.TryFindResource("PageTypesImage") as ImageSource;

        public void Read(XmlReader xml)
        {
            // Clearing first makes a second read replace the nested pages instead of adding to
            // them.
            Clear();
            if (xml.IsEmptyElement)
                return;
            int depth = xml.Depth;
            // Same depth rule as PageDefinition.Read: the loop ends at this collection's end tag.
            while (xml.Read() && xml.Depth > depth)
            {
                if (xml.NodeType != XmlNodeType.Element)
                    continue;
                if (xml.Name.Equals("PageDefinition", StringComparison.InvariantCultureIgnoreCase) ||
                    xml.Name.Equals("PageType", StringComparison.InvariantCultureIgnoreCase) ||
                    xml.Name.Equals("Page", StringComparison.InvariantCultureIgnoreCase))
                    new PageDefinition(xml, this);
            }
        }

        public void Write(XmlWriter xml)
        {
            // The wrapper name written here is one of the two that PageDefinition.Read sends back
            // to this Read.
            xml.WriteStartElement("PageDefinitions");
            foreach (PageDefinition page in this)
                page.Write(xml);
            xml.WriteEndElement();
        }
    }
}
