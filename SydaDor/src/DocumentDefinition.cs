/*
 * Turns an indexing type into a document-type node of the project tree, following the same pattern
 * as the batch definitions: icons, a naming expression, a counter variable name, one default per
 * sibling list, and a DocumentDefinition XML element. Document types also carry a reset-counter
 * option and an expansion state that opens the parent node and switches the icon between open and
 * closed. Default handling walks Parent.Children the same way, so Parent must be set before
 * IsDefault is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Xml;
using System.Windows;
using System.Windows.Media;

using IPSxCore;
using IPSxCore.Expression;

namespace SydaDor
{
    public class DocumentDefinition : IndexingDefinition
    {
        private bool isExpanded = false;
        /// <summary>
        /// Expanding also expands the parent, so the node becomes visible in the tree. Collapsing
        /// leaves the parent as it is. Icon depends on this state and is announced with it.
        /// </summary>
        public override bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;

                if (value && Parent != null)
                {
                    Parent.IsExpanded = true;
                }

                OnPropertyChanged("IsExpanded");
                OnPropertyChanged("Icon");
            }
        }

        public override ImageSource Icon
        {
            get
            {
                string resourceId = IsExpanded ? "DocumentOpenSmallImage" : "DocumentClosedSmallImage";
                return Application.Current.TryFindResource(resourceId) as ImageSource;
            }
        }

        /// <summary>
        /// Shows the default marker only on the default definition, and only while documents are
        /// shown.
        /// </summary>
        public ImageSource IconOverlay
        {
            get
            {
                if(!IsDefault || !SystemVariables.ShowDocuments)
                    return null;

                return Application.Current.TryFindResource("DefaulOverlayImage") as ImageSource;
            }
        }

        public override bool IsRemovable
        {
            get { return !this.IsDefault && base.IsRemovable; }
        }

        /// <summary>
        /// A newly built definition resets its counter. One read from XML without a resetCounter
        /// attribute gets false instead, which matches Write leaving out false.
        /// </summary>
        private bool resetCounter = true;
        private bool deleteFirstPage = false;

        public DocumentDefinition()
            : base()
        {
        }

        public DocumentDefinition(DocumentDefinitionCollection parent)
            : this(null, parent)
        {
        }

        /// <summary>
        /// Fallback naming joins the document type and the document counter with a space.
        /// </summary>
        public void ResetNaming()
        {
            base.IndexingType.Naming = new StringExpression();
            base.IndexingType.Naming.Expression = "Document.Type + \" \" + Document.Counter";
        }

        /// <summary>
        /// Takes only the parent and a unique or generated name from the other definition; Clone
        /// copies the remaining settings.
        /// </summary>
        public DocumentDefinition(DocumentDefinition other)
        {
            this.Parent = other.Parent;
            if(Project.Current != null)
            {
                this.DisplayName = Project.Current.GetUniqueDocumentDefinitionName(other.DisplayName);
            }
            else
            {
                this.GenerateName();
            }
            if((base.IndexingType.Naming == null) ||
                (string.IsNullOrEmpty(base.IndexingType.Naming.Expression)))
            {
                ResetNaming();
            }
        }

        /// <summary>
        /// Parent is set before Read because the IsDefault setter reaches siblings through it. The
        /// localized "Document" text is replaced by a project-unique name whenever a project is
        /// open.
        /// </summary>
        public DocumentDefinition(XmlReader xml, DocumentDefinitionCollection parent)
            : this()
        {
            this.Parent = parent;

            if(xml != null)
            {
                Read(xml);
            }

            if(DisplayName == null)
            {
                DisplayName = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Document");
                if(Project.Current != null)
                {
                    DisplayName = Project.Current.GetUniqueDocumentDefinitionName();
                }
                else
                {
                    this.GenerateName();
                }
            }
            if((base.IndexingType.Naming == null) ||
                (string.IsNullOrEmpty(base.IndexingType.Naming.Expression)))
            {
                ResetNaming();
            }
        }

        /// <summary>
        /// For example "Document.Counters[Invoice]" for a definition named Invoice.
        /// </summary>
        public string CounterVariable
        {
            get
            {
                return "Document.Counters[" + DisplayName + "]";
            }
        }

        public bool ResetCounter
        {
            get
            {
                return resetCounter;
            }
            set
            {
                resetCounter = value;
                OnPropertyChanged("ResetCounter");
            }
        }

        public bool DeleteFirstPage
        {
            get
            {
                return deleteFirstPage;
            }
            set
            {
                deleteFirstPage = value;
                OnPropertyChanged("DeleteFirstPage");
            }
        }

        public bool IsDefault
        {
            get
            {
                return (base.IndexingType != null) && (base.IndexingType.IsDefault == true);
            }
            set
            {
                // Captured first so that only a true-to-false change picks a new default.
                var oldValue = IsDefault;

                if (base.IndexingType != null)
                {
                    base.IndexingType.IsDefault = value;
                }

                if (Parent != null)
                {
                    if (value == true)
                    {
                        // Ensure only one document is default
                        foreach (DocumentDefinition definition in Parent.Children)
                        {
                            if (definition != this)
                            {
                                definition.SetIsDefault(false);
                            }
                        }
                    }
                    else if ((value == false) && ((oldValue == true)))
                    {
                        // Force first document type as default when removing default marking
                        Parent.Children.OfType<DocumentDefinition>().First().IsDefault = true;
                    }
                }

                OnPropertyChanged("IsDefault");
                OnPropertyChanged("IconOverlay");
            }
        }

        /// <summary>
        /// Changes only this definition, without the sibling walk done by the IsDefault setter.
        /// </summary>
        private void SetIsDefault(bool value)
        {
            if (base.IndexingType != null)
            {
                base.IndexingType.IsDefault = value;
            }
            OnPropertyChanged("IsDefault");
            OnPropertyChanged("IconOverlay");
        }

        public string Naming
        {
            get { return base.IndexingType.Naming.Expression; }
        }

        /// <summary>
        /// A blank or missing name leaves DisplayName untouched, and the constructor fills it
        /// later. Default, resetCounter and deleteFirstPage fall back to false, and confidence
        /// stays unchanged when absent or invalid.
        /// </summary>
        public override void Read(XmlReader xml)
        {
            int depth = xml.Depth;

            string stringValue = xml.GetAttribute("name");
            if(!string.IsNullOrWhiteSpace(stringValue))
            {
                DisplayName = stringValue;
            }

            Guid guidValue;
            if (Guid.TryParse(xml.GetAttribute("guid"), out guidValue))
            {
                base.IndexingType.Guid = guidValue;
            }

            // Passing through the setter lets a previously default definition hand the default
            // back to the first sibling.
            IsDefault = false;
            stringValue = xml.GetAttribute("default");
            bool boolValue;
            if (bool.TryParse(stringValue, out boolValue))
            {
                IsDefault = boolValue;
            }

            resetCounter = false;
            stringValue = xml.GetAttribute("resetCounter");
            if (bool.TryParse(stringValue, out boolValue))
            {
                resetCounter = boolValue;
            }

            deleteFirstPage = false;
            stringValue = xml.GetAttribute("deleteFirstPage");
            if (bool.TryParse(stringValue, out boolValue))
            {
                deleteFirstPage = boolValue;
            }

            stringValue = xml.GetAttribute("confidence");
            int confidence;
            if ((stringValue != null) && (int.TryParse(stringValue, out confidence)))
            {
                base.Confidence = confidence;
            }

            // Every element from this one down its subtree goes to base.Read until the reader
            // returns to this depth or the input ends.
            do
            {
                if (xml.NodeType == XmlNodeType.Element)
                {
                    base.Read(xml);
                }

            } while (xml.Read() && (xml.Depth > depth));

            // Fields are unlinked when ShowFieldsInDocuments is set, and images and operations
            // when ShowOperationsInDocuments is not.
            if (SystemVariables.ShowFieldsInDocuments)
            {
                base.Fields.Parent = null;
            }

            if (SystemVariables.ShowOperationsInDocuments)
            {
                return;
            }

            var images = base.Images;

            var operations = base.Operations;
            operations.Parent = null;

            images.Parent = null;
        }

        /// <summary>
        /// Writes only the values that differ from Read's fallbacks: true flags, and confidence
        /// below 100.
        /// </summary>
        public override void Write(XmlWriter xml, bool isLimited = false)
        {
            xml.WriteStartElement("DocumentDefinition");
            xml.WriteAttributeString("name", DisplayName);
            xml.WriteAttributeString("guid", base.IndexingType.Guid.ToString());
            if (IsDefault)
            {
                xml.WriteAttributeString("default", IsDefault.ToString());
            }
            if (ResetCounter)
            {
                xml.WriteAttributeString("resetCounter", ResetCounter.ToString());
            }
            if (DeleteFirstPage)
            {
                xml.WriteAttributeString("deleteFirstPage", DeleteFirstPage.ToString());
            }
            if (base.Confidence < 100)
            {
                xml.WriteAttributeString("confidence", base.Confidence.ToString());
            }
            base.Write(xml, isLimited);
            xml.WriteEndElement();
        }

        /// <summary>
        /// The document-only options are copied only from another DocumentDefinition; base.Copy
        /// always runs.
        /// </summary>
        public override void Copy(IndexingDefinition other)
        {
            var otherDefinition = other as DocumentDefinition;
            if (otherDefinition != null)
            {
                ResetCounter = otherDefinition.ResetCounter;
                DeleteFirstPage = otherDefinition.DeleteFirstPage;
            }

            base.Copy(other);
        }

        /// <summary>
        /// The clone gets a unique name, is taken out of the parent's children, and then receives
        /// all settings through Copy.
        /// </summary>
        public override object Clone()
        {
            var definition = new DocumentDefinition(this);

            this.Parent.Children.Remove(definition);
            definition.ResetCounter = resetCounter;
            definition.DeleteFirstPage = deleteFirstPage;
            definition.Copy(this);

            return definition;
        }

		/// <summary>
		/// Refreshes the bindings for Naming and Condition after every base update.
		/// </summary>
		public override void Update()
		{
			base.Update();
            OnPropertyChanged("Naming");
            OnPropertyChanged("Condition");
		}
	}
}
