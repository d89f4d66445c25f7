/*
 * Names the kinds of node a parsed expression can hold: value sources, type conversions,
 * comparisons, logic, arithmetic, string tests and more. No member has an explicit value, so each
 * one's number is its position from Literal at 0, and reordering them changes those numbers.
 */
namespace IPSxCore.Expression
{
    /// <summary>
    /// The node kinds of a parsed expression.
    /// </summary>
    public enum Operators
    {
        Literal,
        Variable,
        Function,
        IsTrue,
        IsFalse,
        IsNullOrEmpty,
        String,
        Double,
        Integer,
        DateTime,
        Date,
        Time,
        EqualsTo,
        NotEqualsTo,
        And,
        Or,
        LessThan,
        GreaterThan,
        LessThanOrEqualsTo,
        GreaterThanOrEqualsTo,
        Add,
        Substract,
        Multiply,
        Divide,
        Modulo,
        Concat,
        StartsWith,
        EndsWith,
        Contains,
        Ternary,
        Match,
        Negate,
    }
}
