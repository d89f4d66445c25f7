/*
 * Turns an indexing type into a batch-type node of the project tree, with icons, a naming
 * expression, a counter variable name, a single default marking and a delete-first-page option.
 * Each BatchDefinition reads and writes itself as one BatchDefinition XML element.
 * BatchFieldsDefinition shows another batch definition's IndexingType under that batch's name and
 * icon. BatchDefinitionCollection clears itself and builds its definitions from the
 * BatchDefinitions element, then marks the first one default if none is. It copies every add,
 * remove or replace into TypesContext.BatchTypes. The default flag is kept through the sibling
 * list reached via Parent.Children, so Parent must be set before IsDefault is written.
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
    public class BatchDefinition : IndexingDefinition
    {
        /// <summary>
        /// Text of the type's naming expression; both constructors call ResetNaming when it is
        /// missing or empty.
        /// </summary>
        public string Naming
        {
            get { return base.IndexingType.Naming.Expression; }
        }

        public override ImageSource Icon
        {
            get { return Application.Current.TryFindResource("BatchTypeImage") as ImageSource; }
        }

        /// <summary>
        /// Shows the default marker only on the default definition, and only while batches are
        /// shown at all.
        /// </summary>
        public ImageSource IconOverlay
        {
            get
            {
                if (!IsDefault || !SystemVariables.ShowBatches)
                    return null;

                return Application.Current.TryFindResource("DefaulOverlayImage") as ImageSource;
            }
        }

        /// <summary>
        /// The default definition can never be removed, whatever the base class allows.
        /// </summary>
        public override bool IsRemovable
        {
            get { return !IsDefault && base.IsRemovable; }
        }

        /// <summary>
        /// Installs the fallback naming expression, which joins the batch type and the batch
        /// counter with a space.
        /// </summary>
        public void ResetNaming()
        {
            base.IndexingType.Naming = new StringExpression("Batch.Type + \" \" + Batch.Counter");
        }

        /// <summary>
        /// Only the parent and a name are taken from the other definition: a unique name derived
        /// from its name, or a generated one when no project is open. Clone copies the remaining
        /// settings through Copy.
        /// </summary>
        public BatchDefinition(BatchDefinition other)
        {
            this.Parent = other.Parent;
            if(Project.Current != null)
            {
                this.DisplayName = Project.Current.GetUniqueBatchDefinitionName(other.DisplayName);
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
        /// Parent is set before Read because Read writes IsDefault, whose setter walks the sibling
        /// list through Parent. The localized "Batch" text is replaced by a project-unique name
        /// whenever a project is open.
        /// </summary>
        public BatchDefinition(XmlReader xml, BatchDefinitionCollection parent)
        {
            this.Parent = parent;

            if(xml != null)
            {
                this.Read(xml);
            }

            if(DisplayName == null)
            {
                DisplayName = WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Batch");
                if(Project.Current != null)
                {
                    DisplayName = Project.Current.GetUniqueBatchDefinitionName();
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
        /// Name of this type's counter variable, e.g. "Batch.Counters[Invoice]" for a definition
        /// named Invoice.
        /// </summary>
        public string CounterVariable
        {
            get
            {
                return "Batch.Counters[" + DisplayName + "]";
            }
        }

        /// <summary>
        /// Read assigns this field directly, so loading raises no DeleteFirstPage change
        /// notification.
        /// </summary>
        private bool deleteFirstPage = false;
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
                // The old value is taken first so that only a true-to-false change forces another
                // default.
                var oldValue = IsDefault;

                if(base.IndexingType != null)
                {
                    base.IndexingType.IsDefault = value;
                }

                if(Parent != null)
                {
                    if(value == true)
                    {
                        // Ensure only one batch is default
                        foreach(BatchDefinition definition in Parent.Children)
                        {
                            if(definition != this)
                            {
                                definition.SetIsDefault(false);
                            }
                        }
                    }
                    else if((value == false) && ((oldValue == true)))
                    {
                        // Force first batch type as default when removing default marking
                        Parent.Children.OfType<BatchDefinition>().First().IsDefault = true;
                    }
                }

                // IconOverlay depends on IsDefault, so both are announced.
                OnPropertyChanged("IsDefault");
                OnPropertyChanged("IconOverlay");
            }
        }

        /// <summary>
        /// Changes only this definition's flag and notifications, with no effect on siblings.
        /// </summary>
        private void SetIsDefault(bool value)
        {
            if(base.IndexingType != null)
            {
                base.IndexingType.IsDefault = value;
            }
            OnPropertyChanged("IsDefault");
            OnPropertyChanged("IconOverlay");
        }

        /// <summary>
        /// Attributes are read first. A missing or unparsable "default" or "deleteFirstPage" gives
        /// false, and a missing or invalid "confidence" leaves Confidence unchanged. Child elements
        /// are then handed to base.Read until the reader leaves this element's subtree.
        /// </summary>
        public override void Read(XmlReader xml)
        {
            int depth = xml.Depth;

            string value = xml.GetAttribute("name");
            DisplayName = string.IsNullOrWhiteSpace(value) ? null : value;
            if(DisplayName == null)
            {
                this.GenerateName();
            }

            Guid guid;
            if(Guid.TryParse(xml.GetAttribute("guid"), out guid))
            {
                base.IndexingType.Guid = guid;
            }

            // Going through the setter means a previously default definition that loads as
            // non-default makes the first sibling default again.
            IsDefault = false;
            value = xml.GetAttribute("default");
            bool boolValue;
            if(bool.TryParse(value, out boolValue))
            {
                IsDefault = boolValue;
            }

            deleteFirstPage = false;
            value = xml.GetAttribute("deleteFirstPage");
            if(bool.TryParse(value, out boolValue))
            {
                deleteFirstPage = boolValue;
            }

            value = xml.GetAttribute("confidence");
            int confidence;
            if((value != null) && int.TryParse(value, out confidence))
            {
                base.Confidence = confidence;
            }

            // Each element node reached, starting with this BatchDefinition element itself, is
            // passed to base.Read. The loop stops when Read reaches the end of the input or climbs
            // back to this element's depth.
            do
            {
                if(xml.NodeType == XmlNodeType.Element)
                {
                    base.Read(xml);
                }

            } while(xml.Read() && (xml.Depth > depth));

            // A null Parent unlinks a collection from this definition. Fields are unlinked when
            // ShowFieldsInBatches is set, and images and operations when ShowOperationsInBatches
            // is not set.
            if(SystemVariables.ShowFieldsInBatches)
            {
                base.Fields.Parent = null;
            }

            if(SystemVariables.ShowOperationsInBatches)
            {
                return;
            }

            var images = base.Images;
            var operations = base.Operations;
            operations.Parent = null;
            images.Parent = null;
        }

        /// <summary>
        /// Only values that differ from Read's fallbacks are written: default and deleteFirstPage
        /// only when true, and confidence only below 100. A definition at 100 writes no confidence
        /// attribute.
        /// </summary>
        public override void Write(XmlWriter xml, bool isLimited = false)
        {
            xml.WriteStartElement("BatchDefinition");
            xml.WriteAttributeString("name", DisplayName);
            xml.WriteAttributeString("guid", base.IndexingType.Guid.ToString());
            if(IsDefault)
            {
                xml.WriteAttributeString("default", IsDefault.ToString());
            }
            if(DeleteFirstPage)
            {
                xml.WriteAttributeString("deleteFirstPage", DeleteFirstPage.ToString());
            }
            if(base.Confidence < 100)
            {
                xml.WriteAttributeString("confidence", base.Confidence.ToString());
            }
            base.Write(xml, isLimited);
            xml.WriteEndElement();
        }

        /// <summary>
        /// The batch-specific option is copied only when the source is also a batch definition;
        /// base.Copy runs in every case.
        /// </summary>
        public override void Copy(IndexingDefinition other)
        {
            var otherDefinition = other as BatchDefinition;
            if(otherDefinition != null)
            {
                DeleteFirstPage = otherDefinition.DeleteFirstPage;
            }

            base.Copy(other);
        }

        /// <summary>
        /// The copy constructor supplies a unique name and the parent. Removing the clone from the
        /// parent's children leaves adding it to the caller, and Copy then brings over the rest of
        /// the settings.
        /// </summary>
        public override object Clone()
        {
            var definition = new BatchDefinition(this);

            this.Parent.Children.Remove(definition);
            definition.DeleteFirstPage = deleteFirstPage;
            definition.Copy(this);

            return definition;
        }

        /// <summary>
        /// Naming and Condition depend on the indexing type, so their bindings are refreshed after
        /// every base update.
        /// </summary>
        public override void Update()
        {
            base.Update();
            OnPropertyChanged("Naming");
            OnPropertyChanged("Condition");
        }
    }

    /// <summary>
    /// Shares the wrapped definition's IndexingType object, so changes made through either one act
    /// on the same type. Icon and name come from the wrapped definition, and both are null when it
    /// is absent.
    /// </summary>
    public class BatchFieldsDefinition : IndexingDefinition
    {
        public BatchDefinition Definition { get; private set; }

        public override ImageSource Icon
        {
            get
            {
                if (Definition == null)
                {
                    return null;
                }

                return Definition.Icon;
            }
        }

        public override string DisplayName
        {
            get
            {
                if (Definition == null)
                {
                    return null;
                }

                return Definition.DisplayName;
            }
        }

        public BatchFieldsDefinition(BatchDefinition definition)
            : base()
        {
            this.Definition = definition;
            this.IndexingType = definition.IndexingType;
        }
    }

    /// <summary>
    /// Top-level "Batches" node holding the batch definitions.
    /// </summary>
    public class BatchDefinitionCollection : HierarchicalDataCollection<BatchDefinition>
    {
        public override string DisplayName
        {
            get { return WPFLocalizeExtension.Engine.LocalizeDictionary.GetString("Batches"); }
        }

        public override ImageSource Icon
        {
            get { return Application.Current.TryFindResource("BatchTypesImage") as ImageSource; }
        }

        /// <summary>
        /// Adds the warning overlay only while the collection reports an error.
        /// </summary>
        public override ImageSource WarningOverlay
        {
            get
            {
                if (HasError)
                {
                    return Application.Current.TryFindResource("WarningOverlayImage") as ImageSource;
                }

                return null;
            }
        }

        public BatchDefinitionCollection(IHierarchicalData parent)
            : this(null, parent)
        {
        }

        /// <summary>
        /// Parent is assigned before Read, so definitions built during Read already find their
        /// collection.
        /// </summary>
        public BatchDefinitionCollection(XmlReader xml, IHierarchicalData parent)
        {
            this.Parent = parent;
            if (xml != null)
            {
                this.Read(xml);
            }
        }

        #region Extension

        /// <summary>
        /// Keeps TypesContext.BatchTypes in step with this collection. Replace removes the old
        /// types and adds the new ones, and other actions leave BatchTypes as it is. The list is
        /// skipped while it is null, but Update still runs afterwards unless it is null.
        /// </summary>
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            var batchTypes = TypesContext.BatchTypes;

            if (batchTypes == null)
            {
                return;
            }

            if ((e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove) ||
                (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace))
            {
                foreach (BatchDefinition definition in e.OldItems)
                {
                    batchTypes.Remove(definition.IndexingType);
                }
            }
            if ((e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add) ||
                (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace))
            {
                foreach (BatchDefinition definition in e.NewItems)
                {
                    batchTypes.Add(definition.IndexingType);
                }
            }

            Update();
        }

        #endregion

        /// <summary>
        /// Returns the first definition marked default. Otherwise it takes the first one whose
        /// condition is null or empty, then the first item, and gives null only when the collection
        /// is empty.
        /// </summary>
        public BatchDefinition GetDefault()
        {
            var definition = this.FirstOrDefault(b => b.IsDefault);

            if(definition != null)
            {
                return definition;
            }

            foreach (BatchDefinition item in this)
            {
                if ((item.Condition == null) || string.IsNullOrEmpty(item.Condition.ToString()))
                {
                    definition = item;
                    break;
                }
            }

            if((definition == null) && this.Any())
            {
                definition = this[0];
            }

            return definition;
        }

        #region XML

        /// <summary>
        /// Starts from an empty collection.
        /// </summary>
        public void Read(XmlReader xml)
        {
            this.Children.Clear();
            int depth = xml.Depth;
 
            do
            {
                if((xml.NodeType == XmlNodeType.Element) && xml.Name.Equals("BatchDefinition", StringComparison.InvariantCultureIgnoreCase))
                {
                    // While ShowBatches is off, a definition is only built while the collection is
                    // still empty.
                    if(SystemVariables.ShowBatches || (this.Count < 1))
                    {
                        new BatchDefinition(xml, this);
                    }
                }

            } while(xml.Read() && (xml.Depth > depth));

            // Guarantees that a non-empty collection read from XML has a default, using the first
            // definition.
            if(this.Count > 0)
            {
                if(!Enumerable.Any(this, (BatchDefinition d) => d.IsDefault))
                {
                    this[0].IsDefault = true;
                }
            }
        }

        /// <summary>
        /// Writes a BatchDefinitions element that Read can parse back, with each definition in
        /// collection order.
        /// </summary>
        public void Write(XmlWriter xml, bool isLimited = false)
        {
            xml.WriteStartElement("BatchDefinitions");

            foreach(BatchDefinition batch in this)
            {
                batch.Write(xml, isLimited);
            }

            xml.WriteEndElement();
        }

        #endregion
    }
}
