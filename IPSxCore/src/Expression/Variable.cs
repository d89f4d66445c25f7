using System.Collections.Generic;
using System.ComponentModel;

namespace IPSxCore.Expression
{
    /// <summary>
    /// A variable an expression can read: its name, category and description for the editors,
    /// and for a script function the function and its argument expressions.
    /// </summary>
    public abstract class Variable : INotifyPropertyChanged
    {
        protected Variable(string name) : this(name, null, null, false) { }

        protected Variable(string name, string category) : this(name, category, null, false) { }

        protected Variable(string name, string category, string description) : this(name, category, description, false) { }

        protected Variable(string name, string category, string description, bool isHidden)
        {
            Name = name;
            Category = category;
            Description = description;
            IsHidden = isHidden;
        }

        protected Variable(string name, string category, string description, FunctionType function)
            : this(name, category, description, false)
        {
            Function = function;
        }

        /// <summary>The value type name: "String", "Integer", "Boolean" or "DateTime".</summary>
        public abstract string Type { get; }

        public string Name { get; set; }

        public string ShortName => Name;

        /// <summary>Resource key of the variable's image in the designer's lists.</summary>
        public string Icon { get; set; } = "VariableImage";

        /// <summary>The name used in expressions; script functions are prefixed "Function.".</summary>
        public string FullName => Function != null ? "Function." + Name : Name;

        public string Category { get; set; }

        public string Description { get; set; }

        public bool IsHidden { get; set; }

        /// <summary>Stands for a value typed into the expression rather than a named variable.</summary>
        public bool IsLiteral { get; set; }

        public FunctionType Function { get; }

        /// <summary>Argument expressions of a function variable, one per parameter.</summary>
        public List<ExpressionBase> Expressions { get; } = new List<ExpressionBase>();

        private object _value;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The value last given to the variable; setting another one notifies "Value".</summary>
        public object Value
        {
            get => _value;
            set
            {
                if (Equals(_value, value)) return;
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        /// <summary>How many expressions name this variable, counted by ExpressionBase.Refactor.</summary>
        public int ReferenceCount { get; set; }

        public override string ToString() => FullName;
    }
}
