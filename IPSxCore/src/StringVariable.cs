/*
 * Defines a string kind of Expression.Variable with no extra fields. The class sets a fixed Type
 * tag, and all six constructors hand their arguments straight to the base.
 */
namespace IPSxCore
{
    /// <summary>
    /// String type variable
    /// </summary>
    public class StringVariable : Expression.Variable
    {
        /// <summary>
        /// A constant tag that only this class returns, since the base stores every other value.
        /// </summary>
        public override string Type { get { return "String"; } }

        public StringVariable(string name) : base(name)
        { }

        public StringVariable(string name, string category) : base(name, category)
        { }

        public StringVariable(string name, string category, string description) : base(name, category, description)
        { }

        public StringVariable(string name, string category, string description, bool readOnly) : base(name, category, description, readOnly)
        { }

        /// <summary>
        /// Shorthand for the four-argument function overload, with both category and description
        /// given as null.
        /// </summary>
        public StringVariable(string name, FunctionType function) : base(name, null, null, function)
        { }

        public StringVariable(string name, string category, string description, FunctionType function) : base(name, category, description, function)
        { }
    }
}
