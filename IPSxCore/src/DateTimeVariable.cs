/*
 * Defines a date-and-time kind of Expression.Variable that adds no fields. Its only behaviour is
 * the fixed Type tag, and every constructor forwards its arguments untouched to the base.
 */
namespace IPSxCore
{
    /// <summary>
    /// Date and time type variable
    /// </summary>
    public class DateTimeVariable : Expression.Variable
    {
        /// <summary>
        /// This literal is the only thing that sets this class apart from the other variable kinds.
        /// </summary>
        public override string Type { get { return "DateTime"; } }

        public DateTimeVariable(string name) : base(name)
        { }

        public DateTimeVariable(string name, string category) : base(name, category)
        { }

        public DateTimeVariable(string name, string category, string description) : base(name, category, description)
        { }

        public DateTimeVariable(string name, string category, string description, bool readOnly) : base(name, category, description, readOnly)
        { }

        /// <summary>
        /// Passes null for category and description, so the base gets the same call as the
        /// four-argument function overload with those left empty.
        /// </summary>
        public DateTimeVariable(string name, FunctionType function) : base(name, null, null, function)
        { }

        public DateTimeVariable(string name, string category, string description, FunctionType function) : base(name, category, description, function)
        { }
    }
}
