/*
 * Defines a Boolean kind of Expression.Variable that holds no state of its own. It fixes the Type
 * tag and passes each constructor's arguments unchanged to the base.
 */
namespace IPSxCore
{
    /// <summary>
    /// Boolean type variable
    /// </summary>
    public class BooleanVariable : Expression.Variable
    {
        /// <summary>
        /// A constant string, so Boolean instances differ only in what the base class stores.
        /// </summary>
        public override string Type { get { return "Boolean"; } }

        public BooleanVariable(string name) : base(name)
        { }

        public BooleanVariable(string name, string category) : base(name, category)
        { }

        public BooleanVariable(string name, string category, string description) : base(name, category, description)
        { }

        public BooleanVariable(string name, string category, string description, bool readOnly) : base(name, category, description, readOnly)
        { }

        /// <summary>
        /// Same as the four-argument function overload, but with null passed as both category and
        /// description.
        /// </summary>
        public BooleanVariable(string name, FunctionType function) : base(name, null, null, function)
        { }

        public BooleanVariable(string name, string category, string description, FunctionType function) : base(name, category, description, function)
        { }
    }
}
