/*
 * Holds the pieces of a plugin that stores a value in a variable. SetVariableFactory records
 * itself in the static Instance when constructed, then hands out the plugin, its settings and its
 * editor control. SetVariableSettings passes whatever Instance holds at construction to its base,
 * so a factory has to exist before settings are made. The settings carry a variable name, an
 * expression and an optional literal Value. They are saved as XML attributes plus an Expression
 * child, read back the same way, and can also be filled from name/value pairs through SetOption.
 */
namespace DraneTia
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Xml;

    using RenvaVel;
    using IPSxCore;
    using IPSxCore.Expression;

    public class SetVariableFactory : PluginFactory
    {
        public SetVariableFactory()
        {
            // Each new factory overwrites Instance, so settings created afterwards bind to the
            // most recently constructed factory.
            Instance = this;
            this.Description = new PluginDescription("Indexing", "SetVariable", "Set variable", "Store a value in a variable for later processing", PluginKind.Normal, PluginGroup.Mini);
        }

        internal static PluginFactory Instance { get; private set; }

        public override Plugin CreateInstance(IService service)
        {
            return new SetVariable();
        }

        public override Settings CreateSettings()
        {
            return new SetVariableSettings();
        }

        public override Control CreateUserInterface(Settings settings, object parameter = null)
        {
            return new SetVariableControl(settings as SetVariableSettings);
        }
    }

    /// <summary>
    /// Settings for storing an expression's result in a variable.
    /// </summary>
    public class SetVariableSettings : Settings
    {
        private string _variableName;

        private ExpressionBase _expression;

        /// <summary>
        /// Internal, so settings are normally obtained through CreateSettings or Clone rather than
        /// built directly.
        /// </summary>
        internal SetVariableSettings()
            : base(SetVariableFactory.Instance, null)
        {
        }

        public string VariableName
        {
            get
            {
                return _variableName;
            }

            set
            {
                _variableName = value;
                OnPropertyChanged("VariableName");
            }
        }

        /// <summary>
        /// Builds a new list on every call: one StringVariable named after VariableName, or an
        /// empty list when the name is null or empty.
        /// </summary>
        public override List<Variable> Variables
        {
            get
            {
                if (!string.IsNullOrEmpty(VariableName))
                {
                    return new List<Variable> { new StringVariable(this.VariableName) };
                }

                return new List<Variable>();
            }
        }

        public ExpressionBase Expression
        {
            get
            {
                // Created lazily as an empty StringExpression, so this getter never returns null,
                // even after the setter was given null.
                return _expression ?? (_expression = new StringExpression());
            }

            set
            {
                _expression = value;
            }
        }

        /// <summary>
        /// Holds the literal text from SetOption's "@" form; unlike VariableName, setting it raises
        /// no change notification.
        /// </summary>
        public string Value { get; set; }

        public override void Copy(Settings other)
        {
            SetVariableSettings settings = (SetVariableSettings)other;
            base.Copy(other);
            this.VariableName = settings.VariableName;
            // The expression is cloned so the copy can be edited independently; Value is not
            // copied.
            this.Expression = (ExpressionBase)settings.Expression.Clone();
        }

        public override object Clone()
        {
            SetVariableSettings settings = new SetVariableSettings();
            settings.Copy(this);
            return settings;
        }

        public override void Write(XmlWriter xml)
        {
            xml.WriteAttributeString("Variable", this.VariableName);

            // Value is written only when set.
            if (!string.IsNullOrEmpty(Value))
            {
                xml.WriteAttributeString("Value", this.Value);
            }

            if (this.Expression != null)
            {
                this.Expression.Write(xml, "Expression");
            }
        }

        /// <summary>
        /// Only the Variable and Value attributes and the Expression child are read; matching of
        /// the child name ignores case.
        /// </summary>
        public override void Read(XmlReader xml)
        {
            // GetAttribute here matches attribute names with case, and a missing attribute leaves
            // VariableName and Value null.
            var variableName = xml.GetAttribute("Variable");

            this.VariableName = variableName;
            this.Value = xml.GetAttribute("Value");

            if (!xml.IsEmptyElement)
            {
                int depth = xml.Depth;
                // Loops until the reader leaves this element's depth, picking out the Expression
                // child and ignoring any other nodes.
                while (xml.Read() && xml.Depth > depth)
                {
                    if (xml.NodeType == XmlNodeType.Element && xml.Name.Equals("Expression", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        string expression = xml.ReadElementContentAsString();
                        this.Expression.Expression = expression;
                    }
                }
            }
            else
            {
                // A self-closing element has no children or end tag, so one Read simply moves past
                // it.
                xml.Read();
            }
        }

        public override void Refactor(string oldValue, string newValue)
        {
            // Both names are ignored; the expression is only re-parsed from its current text.
            this.Expression.Parse();
        }

        public override bool SetOption(string name, string value)
        {
            bool found = false;
            // Option names are compared in lower case, so "Variable", "variablename" and
            // "VARIABLE" all set the name; an empty value leaves the name unchanged and returns
            // false.
            switch (name.ToLower())
            {
                case "variable":
                case "variablename":
                    if (!string.IsNullOrEmpty(value))
                    {
                        VariableName = value;
                        found = true;
                    }

                    break;
                // Any other option name is taken as the value: a leading "@" marks a literal, and
                // everything else is parsed as an expression.
                default:
                    if (!string.IsNullOrEmpty(value))
                    {
                        if (value.StartsWith("@"))
                        {
                            // "@abc" stores "abc"; found stays false, so the caller sees this as
                            // unrecognised.
                            this.Value = value.Substring(1);
                        }
                        else
                        {
                            // If parsing fails, _expression becomes null, and the Expression
                            // getter then creates an empty StringExpression.
                            this._expression = ExpressionParser.Instance().Parse(value);
                            // found is true only when the parser produced an expression; the raw
                            // text is then stored as that expression's text and listeners are told
                            // Expression changed.
                            found = this._expression != null;
                            if (found)
                            {
                                this._expression.Expression = value;
                                OnPropertyChanged("Expression");
                            }
                        }
                    }

                    break;
            }

            return found;
        }
    }
}
