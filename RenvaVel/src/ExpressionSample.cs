namespace RenvaVel
{
    /// <summary>A ready-made expression an expression editor offers, with the text describing it.</summary>
    public class ExpressionSample
    {
        public ExpressionSample(string description, string expression)
        {
            Description = description;
            Expression = expression;
        }

        public string Description { get; private set; }

        public string Expression { get; private set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Description) ? Expression : Description + " (" + Expression + ")";
        }
    }
}
