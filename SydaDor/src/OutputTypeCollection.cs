/*
 * Tree node that holds a project's output types and shows them under a localized "Outputs" label
 * with an icon from the application resources. It is flagged with a warning overlay when it has no
 * children or when any child reports an error. It reads and writes an OutputTypes element. New
 * output types start with an empty boolean condition and a copy of the project's "folder"
 * destination. Deleting a type first cleans up its destinations' settings.
 */
using IPSxCore;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using WPFLocalizeExtension.Engine;

namespace SydaDor
{
    public class OutputTypeCollection : HierarchicalDataCollection<OutputType>
    {
        public override string DisplayName
        {
            get
            {
                return LocalizeDictionary.GetString("Outputs");
            }
        }

        /// <summary>
        /// Raises change notices for DisplayName and WarningOverlay, so bound views re-read the
        /// localized name and recompute the overlay.
        /// </summary>
        public void ForceRefresh()
        {
            OnPropertyChanged("DisplayName");
            OnPropertyChanged("WarningOverlay");
        }

        public override ImageSource Icon
        {
            get
            {
                return Application.Current.TryFindResource("OutputsImage") as ImageSource;
            }
        }

        public override ImageSource WarningOverlay
        {
          get
          {
            if (HasError)
              return Application.Current.TryFindResource("WarningOverlayImage") as ImageSource;
            return null;
          }
        }

        /// <summary>
        /// An empty collection is an error; otherwise the first child with an error decides, e.g.
        /// with three children where the second has an error, the loop stops at the second and
        /// returns true.
        /// </summary>
        public override bool HasError
        {
            get
            {
                bool hasError = false;
                if (Children.Count < 1)
                    hasError = true;
                if (!hasError)
                {
                    foreach (OutputType type in Children)
                    {
                        if (type.HasError)
                        {
                            hasError = true;
                            break;
                        }
                    }
                }
                return hasError;
            }
        }

        public override object Clone()
        {
            OutputTypeCollection clone = new OutputTypeCollection(Parent);
            // Removes the clone from Parent.Children, so the copy does not sit beside the original
            // under the same parent.
            if (Parent.Children != null)
                Parent.Children.Remove(clone);
            // Each child is cloned, so the copy does not hold the original OutputType objects.
            foreach (OutputType child in this)
            {
                clone.Add(child.Clone() as OutputType);
            }

            return clone;
        }

        public OutputTypeCollection(IHierarchicalData parent)
        {
            Parent = parent;
        }

        public OutputTypeCollection(System.Xml.XmlReader xml, IHierarchicalData parent)
            : this(parent)
        {
            Read(xml);
        }

        /// <summary>
        /// Clears existing children first, so a re-read replaces them. The do-while checks the
        /// current node before advancing, so a reader already on an OutputType element is handled,
        /// and the loop stops at the first node at or above the starting depth, or at the end of
        /// input.
        /// </summary>
        public void Read(System.Xml.XmlReader xml)
        {
            Children.Clear();
            int baseDepth = xml.Depth;
            do
            {
                if (xml.NodeType == System.Xml.XmlNodeType.Element && xml.Name.Equals("OutputType", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The instance is not stored here; its constructor receives this collection as
                    // parent.
                    new OutputType(xml, this);
                }
            } while (xml.Read() && xml.Depth > baseDepth);
        }

        /// <summary>
        /// Writes each child inside one OutputTypes element, the element Read walks.
        /// </summary>
        public void Write(System.Xml.XmlWriter xml)
        {
            xml.WriteStartElement("OutputTypes");
            foreach (OutputType type in this)
                type.Write(xml);
            xml.WriteEndElement();
        }


        /// <summary>
        /// Only the first project destination with Id "folder" is cloned in; if none exists, the
        /// new type starts with no destinations.
        /// </summary>
        public object AddOutputType()
        {
            OutputType ot = new OutputType(this);
            ot.Condition = new IPSxCore.Expression.BooleanExpression();

            foreach (OutputDestination dest in Project.Current.OutputDestinations)
            {
                if (dest.Id == "folder")
                {
                    ot.Destinations.Add((OutputDestination)dest.Clone());
                    break;
                }
            }
            return ot;
        }

        /// <summary>
        /// Each destination's settings are cleaned up before removal, and Update runs after the
        /// type is gone.
        /// </summary>
        public void DeleteOutputType(OutputType outputType)
        {
            if (outputType.Destinations != null)
            {
                foreach (OutputDestination dest in outputType.Destinations)
                {
                    if (dest.Settings != null)
                        dest.Settings.Cleanup();
                }
            }
            Remove(outputType);
            Update();
        }

    }
}
