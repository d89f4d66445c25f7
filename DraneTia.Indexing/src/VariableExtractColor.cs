/*
 * Sets up a step that runs IPSxCore color detection on the current image for a hue band and stores
 * the result in a named variable. The settings keep the band as a start and an end hue. They
 * expose Hue and Tolerance as a centre and width derived from those ends, so the editor can move
 * or widen the band while Write and SetOption persist the raw ends. Extract passes the depth, the
 * band and the minimum value and saturation to ColorDetection. It writes the result under
 * Variable, which Variables declares as an integer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml;
using IPSxCore;
using IPSxCore.Expression;
using WPFLocalizeExtension.Engine;

// ReSharper disable once BadNamespaceBrackets
namespace DraneTia
{
    // ============================================================
    // ExtractColorSettings
    // ============================================================
    public class ExtractColorSettings : Settings
    {
        private string _variable = "Color.Matching";
        private int _depth = 100;
        /// <summary>
        /// The default band runs from -10 to 10, which gives Hue 0 and Tolerance about 5.56.
        /// </summary>
        private double _hueStart = -10;
        private double _hueEnd = 10;
        private double _minValue = 0.6;
        private double _minSaturation = 0.25;

        internal ExtractColorSettings() : base(ExtractColorFactory.Instance)
        {
        }

        public string Variable
        {
            get
            {
                return _variable;
            }
            set
            {
                _variable = value;
                OnPropertyChanged("Variable");
            }
        }

        public int Depth
        {
            get
            {
                return _depth;
            }
            set
            {
                _depth = value;
                OnPropertyChanged("Depth");
            }
        }

        public double Tolerance
        {
            get
            {
                // Tolerance is the band width as a percentage of the 360-degree circle. Example:
                // -10 to 10 gives 20 / 360 * 100 = 5.56.
                var tolerance = (_hueEnd -_hueStart) / 360 * 100;
                return tolerance;
            }
            set
            {
                var hue = Hue;
                // Since 1.8 is half of 360 / 100, value * 1.8 is half the band width in degrees;
                // tolerance 5 around hue 0 gives a band from -9 to 9.
                var tolerance = value * 1.8;
                _hueStart = hue - tolerance;
                _hueEnd = hue + tolerance;
                OnPropertyChanged("ColorDropHue");
                OnPropertyChanged("ColorDropHueEnd");
                OnPropertyChanged("ColorDropHueStart");
            }
        }

        public double Hue
        {
            get
            {
                // Tolerance * 1.8 is half the band width, so this returns the midpoint; -10 to 10
                // gives -10 + 10 = 0.
                var value = _hueStart + Tolerance * 1.8;
                return value;
            }
            set
            {
                // Keeps the current width and recentres the band; moving a band of width 20 to hue
                // 30 gives 20 to 40.
                var tolerance = Tolerance * 1.8;
                _hueStart = value - tolerance;
                _hueEnd = value + tolerance;
                OnPropertyChanged("ColorDropHue");
                OnPropertyChanged("ColorDropHueEnd");
                OnPropertyChanged("ColorDropHueStart");
            }
        }

        public double HueEnd
        {
            get
            {
                return _hueEnd;
            }
            set
            {
                _hueEnd = value;
                OnPropertyChanged("HueEnd");
            }
        }

        public double HueStart
        {
            get
            {
                return _hueStart;
            }
            set
            {
                _hueStart = value;
                OnPropertyChanged("HueStart");
            }
        }

        public double MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
                OnPropertyChanged("MinValue");
            }
        }

        public double MinSaturation
        {
            get
            {
                return _minSaturation;
            }
            set
            {
                _minSaturation = value;
                OnPropertyChanged("MinSaturation");
            }
        }

        public override List<Variable> Variables
        {
            get
            {
                // An empty or null name declares no variable; otherwise the single output is
                // declared as an integer.
                if (!String.IsNullOrEmpty(Variable))
                {
                    return new List<Variable> { new IntegerVariable(Variable) };
                }

                return new List<Variable>();
            }
        }
        
        public override object Clone()
        {
            var clone = new ExtractColorSettings();
            clone.CopyBase(this);
            clone.Variable = Variable;
            clone.Depth = Depth;
            // Hue is set from the source's midpoint against the clone's default width, then
            // Tolerance rebuilds the band around that midpoint, so the clone ends with the
            // source's start and end up to rounding.
            clone.Hue = Hue;
            clone.Tolerance = Tolerance;
            clone.MinValue = MinValue;
            clone.MinSaturation = MinSaturation;

            return clone;
        }

        public override void Write(XmlWriter xml)
        {
            // Doubles are written with the invariant culture, matching the invariant parsing in
            // SetOption, so they read back the same under any locale; Depth uses the current
            // culture on both sides.
            xml.WriteAttributeString("variable", Variable);
            xml.WriteAttributeString("depth", Depth.ToString());
            xml.WriteAttributeString("hueStart", HueStart.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xml.WriteAttributeString("hueEnd", HueEnd.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xml.WriteAttributeString("minValue", MinValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xml.WriteAttributeString("minSaturation", MinSaturation.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Set only through SetOption; Write does not emit it and Clone does not copy it.
        /// </summary>
        public bool AutoLearning { get; private set; }

        public override bool SetOption(string name, string value)
        {
            var ret = true;
            var option = false;
            double dValue;
            // Names match in any case. The return is true only for a known name whose value
            // parses; variable accepts any text, including empty.
            switch (name.ToLower())
            {
                case "autolearning":
                    bool bValue;
                    option = Boolean.TryParse(value, out bValue);
                    if (option)
                    {
                        AutoLearning = bValue;
                    }
                    break;
                case "variable":
                    Variable = value;
                    option = true;
                    break;

                case "depth":
                    int iValue;
                    option = Int32.TryParse(value, out iValue);
                    if (option)
                    {
                        Depth = iValue;
                    }
                    break;

                case "minvalue":
                    option = Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dValue);
                    if (option)
                    {
                        MinValue = dValue;
                    }
                    break;

                // Setting either end directly shifts Hue and Tolerance, because both are derived
                // from the two ends.
                case "huestart":
                    option = Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dValue);
                    if (option)
                    {
                        HueStart = dValue;
                    }
                    break;
                case "hueend":
                    option = Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dValue);
                    if (option)
                    {
                        HueEnd = dValue;
                    }
                    break;
                
                case "minsaturation":
                    option = Double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dValue);
                    if (option)
                    {
                        MinSaturation = dValue;
                    }
                    break;

                default:
                    ret = false;
                    break;
            };

            return ret && option;
        }

    }

    // ============================================================
    // ExtractColor
    // ============================================================
    class ExtractColor : Plugin
    {
        public override PluginFactory Factory
        {
            get { return ExtractColorFactory.Instance; }
        }

        public override IPluginContext Begin(Settings settings)
        {
            return new Context(settings);
        }

        public override void Run(IPluginContext context)
        {
            (context as Context).Extract();
        }

        private class Context : IPluginContext
        {
            public Context(Settings settings)
                : base(settings)
            {
            }

            public void Extract()
            {
                // With no current image, the variable is left untouched.
                if (Stream.Global.Image == null)
                {
                    return;
                }

                var settings = (ExtractColorSettings) Settings;

                // ColorDetection reads the image from its path on disk and gets the stored band
                // ends, not Hue or Tolerance.
                var value = IPSxCore.Image.ColorDetection(Stream.Global.Image.PathOnDisk, settings.Depth, settings.HueStart, settings.HueEnd, settings.MinValue, settings.MinSaturation);

                // The result overwrites any earlier value under the same variable name.
                Stream.Global.Variables[settings.Variable] = value;
            }
        }
    }
}
