using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using IDRSNET;
using IPSxCore;

namespace DraneTia
{
    /// <summary>
    /// One operation of an image operation stack: the settings of an ImageProcessing plug-in
    /// (found by name through the PluginManager) and its state in the stack editor.
    /// </summary>
    public class StackElement : INotifyPropertyChanged, ICloneable
    {
        private bool _isSelected;
        private bool _isExpanded;
        private bool _isView;

        public StackElement(Settings settings)
        {
            Settings = settings;
            if (Settings != null)
            {
                Settings.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Settings Settings { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set { _isExpanded = value; OnPropertyChanged(nameof(IsExpanded)); }
        }

        /// <summary>
        /// The preview shows the image as it is after this element.
        /// </summary>
        public bool IsView
        {
            get => _isView;
            set { _isView = value; OnPropertyChanged(nameof(IsView)); }
        }

        public object Clone()
        {
            return new StackElement(Settings?.Clone() as Settings) { IsView = IsView };
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The image operation stack: its elements run one after another on an image. Elements whose
    /// factory gives a plug-in run through that plug-in (Begin, Run on the stream's image, End);
    /// the stamp elements, whose factories give none, are drawn here.
    /// </summary>
    public class OperationStackBase : INotifyPropertyChanged, ICloneable
    {
        public OperationStackBase(Settings owner)
        {
            Owner = owner;
            Elements.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (StackElement element in e.NewItems)
                    {
                        element.PropertyChanged += ElementPropertyChanged;
                    }
                }

                if (e.OldItems != null)
                {
                    foreach (StackElement element in e.OldItems)
                    {
                        element.PropertyChanged -= ElementPropertyChanged;
                    }
                }
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Settings Owner { get; }

        public ObservableCollection<StackElement> Elements { get; } = new ObservableCollection<StackElement>();

        /// <summary>
        /// Adds the settings of the plug-in named name; returns null when no factory has that
        /// name. When isView, the new element becomes the one the preview shows.
        /// </summary>
        public StackElement Add(string name, bool isView)
        {
            var settings = PluginManager.CreateSettings(name);
            if (settings == null)
            {
                Log.TraceWarning("Missing image operation {0}", name);
                return null;
            }

            var element = new StackElement(settings);
            if (isView)
            {
                foreach (var other in Elements)
                {
                    other.IsView = false;
                }

                element.IsView = true;
            }

            Elements.Add(element);
            return element;
        }

        public object Clone()
        {
            var stack = new OperationStackBase(Owner);
            foreach (var element in Elements)
            {
                stack.Elements.Add((StackElement)element.Clone());
            }

            return stack;
        }

        /// <summary>
        /// Applies the stack to the stream's current image: the result replaces the image in
        /// memory, and, unless onlyIdrs, is written back to the image's file.
        /// </summary>
        public void ApplyStack(IPluginContext context, bool onlyIdrs)
        {
            var image = context.Stream.Global.Image;
            var result = ApplyStack(context, context.Stream.IdrsImage, true);
            if (result == null)
            {
                return;
            }

            context.Stream.IdrsImage = result;
            if (onlyIdrs || image == null)
            {
                return;
            }

            image.Adopt(result);
            image.SaveExternal();
            if (Owner != null)
            {
                image.AddOperation(Owner.Guid);
            }
        }

        /// <summary>
        /// Runs the enabled elements on a copy of source and returns the result; source itself is
        /// left unchanged. While running the whole stack runs; otherwise (preview, apply to a file)
        /// it stops after the element the preview shows.
        /// </summary>
        public CImage ApplyStack(IPluginContext context, CImage source, bool isRunning = false)
        {
            if (source == null)
            {
                return null;
            }

            var stream = context?.Stream ?? new StreamContext(GlobalContext.Instance);
            var saved = context?.Stream != null && context.Stream.HasIdrsImage ? context.Stream.IdrsImage : null;
            var current = source.Clone();
            try
            {
                foreach (var element in Elements.ToList())
                {
                    var settings = element.Settings;
                    if (settings != null && settings.IsEnabled)
                    {
                        current = Apply(settings, stream, current);
                    }

                    if (!isRunning && element.IsView)
                    {
                        break;
                    }
                }
            }
            finally
            {
                if (saved != null)
                {
                    context.Stream.IdrsImage = saved;
                }
            }

            return current;
        }

        private static CImage Apply(Settings settings, StreamContext stream, CImage image)
        {
            var barcode = settings as StampBarcodeSettings;
            if (barcode != null)
            {
                barcode.Context = stream.Global;
                barcode.ResetImage();
                return Stamp(image, barcode.Bitmap, barcode.X, barcode.Y);
            }

            var stamp = settings as StampImageSettings;
            if (stamp != null)
            {
                return Stamp(image, stamp.GetImage(), stamp.X, stamp.Y);
            }

            var plugin = settings.Factory != null ? PluginManager.GetPlugin(settings.Factory) : null;
            if (plugin == null)
            {
                Log.TraceWarning("Missing plugin {0}", settings.Name);
                return image;
            }

            var context = plugin.Begin(settings);
            context.Stream = stream;
            stream.IdrsImage = image;
            plugin.Run(context);
            plugin.End(context);
            return stream.IdrsImage;
        }

        /// <summary>
        /// Draws the stamp at (x, y) pixels; a negative coordinate counts from the right or bottom
        /// edge. The result keeps the depth of the image.
        /// </summary>
        internal static CImage Stamp(CImage image, System.Drawing.Image stamp, int x, int y)
        {
            if (stamp == null)
            {
                return image;
            }

            var bpp = (int)image.BitsPerPixel;
            using (var source = IPSxCore.Image.Convert(image))
            using (var bitmap = new Bitmap(source.Width, source.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                bitmap.SetResolution(source.HorizontalResolution, source.VerticalResolution);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.DrawImage(source, 0, 0, source.Width, source.Height);
                    var left = x >= 0 ? x : source.Width + x - stamp.Width;
                    var top = y >= 0 ? y : source.Height + y - stamp.Height;
                    graphics.DrawImage(stamp, left, top, stamp.Width, stamp.Height);
                }

                var result = IPSxCore.Image.Create(bitmap, bpp);
                result.Resolution = image.Resolution;
                image.Dispose();
                return result;
            }
        }

        private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
        }
    }
}
