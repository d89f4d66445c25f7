/*
 * Holds an operation stack configuration: the stack elements, a condition, and the
 * OverwriteOriginal, StoreImage and AutoLearning flags. Read and Write convert it to and from XML,
 * and SetOption handles the overwriteOriginal and autoLearning options. The Add helpers append
 * Rotate, AutoRotate, Stamp or LineRemoval elements through Stack.Add. Apply runs the stack on an
 * image file and saves the result to a given path. Changes to the element collection raise
 * ShortDescription and Children notifications.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using IDRSNET;
using IPSxCore;
using IPSxCore.Expression;
using IPSxCore.Extensions;
using File = System.IO.File;

namespace DraneTia
{
    public class OperationStackSettings : Settings, IOperationStack
    {
        public bool PreviewEnabled()
        {
            // True if at least one element has settings and is enabled. False when Stack is null.
            return Stack?.Elements.Any(e => e.Settings != null && e.Settings.IsEnabled) ?? false;
        }

        public void Apply(Image image, string path)
        {
            // Locking on this serializes concurrent Apply calls on the same settings object.
            lock (this)
            {
                // The source image is always read from image.PathOnDisk, and path is only where
                // the output is written.
                var img = new CImage(Idrs.Instance, image.PathOnDisk);
                var output = Stack.ApplyStack(null, img, false);
                if (output == null)
                {
                    return;
                }

                // Blocks until nothing exists at path, waiting 100 ms after each failed delete.
                while (File.Exists(path))
                {
                    if (!FileIO.TryDelete(path))
                    {
                        Thread.Sleep(100);
                    }
                }

                // Bitonal output is saved as G4-compressed TIFF. Every other depth is saved as
                // JPEG with 255 passed to the options.
                if (output.BitsPerPixel == 1)
                {
                    output.Save(path, FileFormat.File_TIFF, new CImageOptionsTiff(CImageOptionsTiff.TiffCompression.TIFF_G4));
                }
                else
                {
                    output.Save(path, FileFormat.File_JPEG, new CImageOptionsJpeg(255));
                }
            }
        }

        /// <summary>
        /// Returns null when there is no error or when the resource is not found.
        /// </summary>
        public override ImageSource WarningOverlay => HasError ? Application.Current.TryFindResource("WarningOverlayImage") as ImageSource : null;
        public override bool HasError => Condition.HasError;

        public OperationStackSettings() : base(OperationStackFactory.Instance)
        {
            InitSettings();
        }

        public OperationStackSettings(PluginFactory factory) : base(factory)
        {
            InitSettings();
        }

        private void InitSettings()
        {
            Stack = new OperationStackBase(this);
            Stack.Elements.CollectionChanged += CollectionChanged;
            if (Stack.Elements.Count > 0)
            {
                // If the new stack already holds elements, the last one is marked as the view.
                Stack.Elements.Last().IsView = true;
            }
        }

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("ShortDescription");
            OnPropertyChanged("Children");
        }

        public override void Refactor(string oldValue, string newValue)
        {
            foreach (StackElement element in Stack.Elements)
            {
                element.Settings?.Refactor(oldValue, newValue);
            }
        }

        public OperationStackBase Stack { get; protected set; }

        public override string ShortDescription
        {
            get
            {
                // For example, elements Rotate and Binarize give "ImageProcessing : Rotate,
                // Binarize". A comma is added only once the message has grown past the prefix.
                string message = "ImageProcessing : ";
                int length = message.Length;
                foreach (StackElement element in Stack.Elements)
                {
                    if (message.Length > length)
                    {
                        message += ", ";
                    }
                    message += element.Settings.Name;
                }
                return message;
            }
        }


        public override object Clone()
        {
            // Stack and Condition are replaced with clones so the copy does not share them with
            // this object.
            var c = new OperationStackSettings();
            c.CopyBase(this);
            c.Stack = Stack.Clone() as OperationStackBase;
            c.Condition = Condition.Clone() as BooleanExpression;
            return c;
        }

        public bool OverwriteOriginal { get; set; }
        public bool StoreImage { get; set; } = true;

        public override void Write(XmlWriter xml)
        {
            // This attribute goes on the current element before any child is written, as XmlWriter
            // requires. StoreImage and AutoLearning are not written.
            xml.WriteAttributeString("overwriteOriginal", OverwriteOriginal.ToString());

            foreach (StackElement element in Stack.Elements)
            {
                xml.WriteStartElement("StackElement");

                xml.WriteAttributeString("name", element.Settings.Name);

                xml.WriteStartElement("Parameters");
                // isDisabled is written only when true, and it is placed on Parameters before the
                // element's own settings write their content.
                if (element.Settings.IsDisabled)
                {
                    xml.WriteAttributeString("isDisabled", true.ToString());
                }

                element.Settings.Write(xml);
                xml.WriteEndElement();
                xml.WriteEndElement();
            }

            // An empty condition is not written at all.
            if (!String.IsNullOrEmpty(Condition.Expression))
            {
                Condition.Write(xml, "Condition");
            }
        }

        public void AddRotation(int angle)
        {
            // Only 90, 180 or 270 adds a fixed Rotate. Any other angle, 0 included, adds
            // AutoRotate.
            switch (angle)
            {
                case 90:
                case 180:
                case 270:
                    {
                        var element = Stack.Add("Rotate", true);
                        element.Settings.SetOption("Angle", angle.ToString());
                    }
                    break;
                default:
                    Stack.Add("AutoRotate", true);
                    break;
            }
        }

        public void AddStamp(string position, bool date, bool time)
        {
            var element = Stack.Add("Stamp", true);
            element.Settings.SetOption("x", "10");
            // Only an exact "Bottom" gives a negative y, placing the stamp from the bottom edge.
            element.Settings.SetOption("y", position.Equals("Bottom") ? "-10" : "10");
            element.Settings.SetOption("size", "8");
            // For example, date and time both true give System.Today +" "+ System.Now, date alone
            // gives System.Today, and neither gives an empty expression.
            string expression = string.Empty;
            if (date)
            {
                expression += "System.Today";
            }
            if (time)
            {
                if (!String.IsNullOrEmpty(expression))
                {
                    expression += " +\" \"+ ";
                }
                expression += "System.Now";
            }
            element.Settings.SetOption("expression", expression);
        }

        public void AddLineRemoval(bool vertical, bool horizontal)
        {
            var element = Stack.Add("LineRemoval", true);
            element.Settings.SetOption("Vertical", vertical.ToString());
            element.Settings.SetOption("Horizontal", horizontal.ToString());
        }

        public bool AutoLearning { get; private set; }

        public override bool SetOption(string name, string value)
        {
            if (String.Equals(name, "overwriteOriginal", StringComparison.InvariantCultureIgnoreCase))
            {
                OverwriteOriginal = Convert.ToBoolean(value);
                return true;
            }

            if (String.Equals(name, "autoLearning", StringComparison.InvariantCultureIgnoreCase))
            {
                // The value is ignored, so even "false" appends a Binarize element with
                // auto-learning and sets AutoLearning. Each call appends another such element.
                var stackElement = Stack.Add("Binarize", true);
                stackElement.Settings.SetOption("AutoLearning", "true");
                AutoLearning = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// storeImage can be read here but is not handled by SetOption. Unknown names return null.
        /// </summary>
        public override string GetOption(string name)
        {
            if (String.Equals(name, "overwriteOriginal", StringComparison.InvariantCultureIgnoreCase))
            {
                return OverwriteOriginal.ToString();
            }
            if (String.Equals(name, "storeImage", StringComparison.InvariantCultureIgnoreCase))
            {
                return StoreImage.ToString();
            }

            return null;
        }

        public override void Read(XmlReader xml)
        {
            int depth = xml.Depth;
            xml.MoveToContent();
            StackElement element = null;
            // The stack is emptied first, so Read replaces the elements rather than adding to
            // them.
            Stack.Elements.Clear();
            string val = xml.GetAttribute("isEnabled");
            if (!String.IsNullOrEmpty(val))
            {
                isDisabled = !Boolean.Parse(val);
                OnPropertyChanged(nameof(IsEnabled));
            }

            // isFront adds 1 and isRear adds 2. Only 1 or 2 sets a side condition, while 0 or 3
            // leaves Condition unchanged.
            int side = 0;
            bool parsed;
            val = xml.GetAttribute("isFront", StringComparison.InvariantCultureIgnoreCase);
            if (!String.IsNullOrEmpty(val) && Boolean.TryParse(val, out parsed) && parsed)
            {
                ++side;
            }
            val = xml.GetAttribute("isRear", StringComparison.InvariantCultureIgnoreCase);
            if (!String.IsNullOrEmpty(val) && Boolean.TryParse(val, out parsed) && parsed)
            {
                side += 2;
            }
            if (side == 1 || side == 2)
            {
                Condition = new BooleanExpression(side == 1 ? "Image.Front" : "Image.Rear");
            }

            // The loop condition is tested after the body, so the starting element's attributes
            // are handled before the depth check.
            do
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                    case XmlNodeType.Attribute:
                        {
                            string name = xml.Name;
                            if (name.ToLower() == "parameters")
                            {
                                // Parameters content is read by the settings of the element most
                                // recently added.
                                element?.Settings.Read(xml);
                            }
                            else
                            {
                                if (name.Equals("Condition", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    Condition = new BooleanExpression(xml);
                                }
                                if (xml.HasAttributes)
                                {
                                    for (int a = 0; a < xml.AttributeCount; a++)
                                    {
                                        xml.MoveToAttribute(a);
                                        val = xml.Value;
                                        string attribute = xml.Name;
                                        switch (name.ToLower())
                                        {
                                            case "plugin":
                                                // Attributes on a "plugin" element go through
                                                // SetOption, so overwriteOriginal and autoLearning
                                                // are applied from there.
                                                SetOption(attribute, val);
                                                break;
                                            case "stackelement":
                                                switch (attribute.ToLower())
                                                {
                                                    case "name":
                                                        // "ImageSample" entries are never recreated in the
                                                        // stack.
                                                        if (val != "ImageSample")
                                                        {
                                                            Stack.Add(val, true);
                                                            if (Stack.Elements.Count > 0)
                                                            {
                                                                // element tracks the last stack element so that the
                                                                // Parameters and isDisabled values that follow apply
                                                                // to it.
                                                                element = Stack.Elements.Last();
                                                            }
                                                        }
                                                        break;
                                                    case "isdisabled":
                                                        if (element != null)
                                                        {
                                                            element.Settings.IsDisabled = Convert.ToBoolean(val);
                                                        }
                                                        break;
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            } while (xml.Depth > depth && xml.Read());
            // Values loaded from XML leave the settings marked as unmodified.
            IsModified = false;
        }
    }
}
