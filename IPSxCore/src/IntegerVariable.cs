/*
 * Defines an integer kind of Expression.Variable that keeps no state beyond its base. The Type
 * override supplies a fixed tag, and each constructor forwards its arguments to the matching base
 * constructor.
 */
namespace IPSxCore
{
    /// <summary>
    /// Integer type variable
    /// </summary>
    public class IntegerVariable : Expression.Variable
    {
        /// <summary>
        /// The same literal is returned on every call and is independent of the instance.
        /// </summary>
        public override string Type { get { return "Integer"; } }

        public IntegerVariable(string name) : base(name)
        { }

        public IntegerVariable(string name, string category) : base(name, category)
        { }

        public IntegerVariable(string name, string category, string description) : base(name, category, description)
        { }

        public IntegerVariable(string name, string category, string description, bool readOnly) : base(name, category, description, readOnly)
        { }

        /// <summary>
        /// Function-only shorthand: the base receives null as category and as description alongside
        /// the name and function.
        /// </summary>
        public IntegerVariable(string name, FunctionType function) : base(name, null, null, function)
        { }

        public IntegerVariable(string name, string category, string description, FunctionType function) : base(name, category, description, function)
        { }
    }
}
