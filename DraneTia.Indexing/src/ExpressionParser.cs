namespace DraneTia
{
    using IPSxCore.Expression;

    /// <summary>
    /// Turns the text of an option into an expression; text that does not parse gives null.
    /// </summary>
    public class ExpressionParser
    {
        private static readonly ExpressionParser instance = new ExpressionParser();

        public static ExpressionParser Instance()
        {
            return instance;
        }

        public ExpressionBase Parse(string text)
        {
            var expression = new StringExpression(text);
            return expression.HasError ? null : expression;
        }
    }
}
