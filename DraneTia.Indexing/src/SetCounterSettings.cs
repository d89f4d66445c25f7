/*
 * Stores the counter plugin's options: the counter value, the Reset mode, the Stamp it compares
 * against, the target variable and the increment condition. Write puts the variable, reset and
 * stamp in attributes and the condition in a child element. Read restores them and then applies
 * any daily or yearly reset that came due while the settings were stored.
 */
namespace DraneTia
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;

    using IPSxCore;
    using IPSxCore.Expression;
    using IPSxCore.Extensions;

    public class SetCounterSettings : Settings
    {
        private int value;

        private int reset;

        private string stamp;

        private string variableName;

        private ExpressionBase condition;

        internal SetCounterSettings()
            : base(SetCounterFactory.Instance, null)
        {
        }

        public int Value
        {
            get
            {
                return value;
            }

            set
            {
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        public int Reset
        {
            get
            {
                return reset;
            }

            set
            {
                reset = value;
                OnPropertyChanged("Reset");
            }
        }

        public string Stamp
        {
            get
            {
                return stamp;
            }

            set
            {
                stamp = value;
                OnPropertyChanged("Stamp");
            }
        }

        public string VariableName
        {
            get
            {
                return variableName;
            }

            set
            {
                variableName = value;
                OnPropertyChanged("VariableName");
            }
        }

        /// <summary>
        /// Declares the counter variable as a string variable, or nothing when no name is set.
        /// </summary>
        public override List<Variable> Variables
        {
            get
            {
                List<Variable> variables = new List<Variable>();
                if (!string.IsNullOrEmpty(VariableName))
                {
                    variables.Add(new StringVariable(VariableName));
                }

                return variables;
            }
        }

        /// <summary>
        /// The getter never returns null: a BooleanExpression is created on first access or after
        /// null is assigned.
        /// </summary>
        public ExpressionBase Condition
        {
            get
            {
                return condition ?? (condition = new BooleanExpression());
            }

            set
            {
                condition = value;
            }
        }

        /// <summary>
        /// The condition is cloned so that the copy and the original can be edited separately.
        /// </summary>
        public override void Copy(Settings other)
        {
            SetCounterSettings settings = (SetCounterSettings)other;
            base.Copy(other);
            this.VariableName = settings.VariableName;
            this.Condition = (ExpressionBase)settings.Condition.Clone();
        }

        public override object Clone()
        {
            SetCounterSettings settings = new SetCounterSettings();
            settings.Copy(this);
            return settings;
        }

        public override void Write(XmlWriter xml)
        {
            xml.WriteAttributeString("variable", this.VariableName);
            xml.WriteAttributeString("reset", this.Reset.ToString());
            xml.WriteAttributeString("stamp", this.Stamp);
            // Because the getter always supplies an expression, a Condition element is always
            // written.
            this.Condition?.Write(xml, "Condition");
        }

        public override void Read(XmlReader xml)
        {
            string attribute = xml.GetAttribute("variable", StringComparison.InvariantCultureIgnoreCase);
            this.VariableName = attribute;
            attribute = xml.GetAttribute("reset", StringComparison.InvariantCultureIgnoreCase);
            // A missing or non-numeric reset leaves mode 0, since TryParse yields 0 on failure.
            int.TryParse(attribute, out reset);
            stamp = xml.GetAttribute("stamp", StringComparison.InvariantCultureIgnoreCase);

            if (!xml.IsEmptyElement)
            {
                int depth = xml.Depth;
                // Only a Condition child is used, and any other children are read past.
                while (xml.Read() && xml.Depth > depth)
                {
                    if (xml.NodeType == XmlNodeType.Element && xml.Name.Equals("Condition", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string expression = xml.ReadElementContentAsString();
                        this.Condition.Expression = expression;
                    }
                }
            }
            else
            {
                // An empty element is stepped over, so the caller's reader is left past it.
                xml.Read();
            }

            // Daily mode: a stamp from an earlier day zeroes the counter and moves the stamp to
            // today.
            if (this.Reset == 1)
            {
                if (this.Stamp != DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture))
                {
                    value = 0;
                    this.Stamp = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                }
            }

            // Yearly mode follows the same rule as the run-time check. For example, a stamp of
            // 01/10/2024 read on 02/01/2025 zeroes the counter, first shifts the stamp to
            // 01/10/2025, and since that is not after today, moves it to 01/10/2026.
            if (this.Reset == 3)
            {
                var stampDate = DateTime.ParseExact(this.Stamp, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                if (DateTime.Now.Date >= stampDate.Date)
                {
                    value = 0;
                    stampDate = stampDate.AddYears(DateTime.Now.Year - stampDate.Year);
                    if (stampDate.Date <= DateTime.Now.Date)
                    {
                        stampDate = stampDate.AddYears(1);
                    }
                    this.Stamp = stampDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// The arguments are not used; the condition is reparsed whatever was renamed.
        /// </summary>
        public override void Refactor(string oldValue, string newValue)
        {
            this.Condition.Parse();
        }
    }
}
