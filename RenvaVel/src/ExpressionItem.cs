using System.Collections.ObjectModel;
using IPSxCore.Expression;

namespace RenvaVel
{
    /// <summary>
    /// One choice in the expression editors: a variable (its full name is the code written into
    /// the expression) or a piece of code with its description (an operator, a function).
    /// </summary>
    public class ExpressionItem
    {
        public ExpressionItem(Variable variable)
        {
            Variable = variable;
            Code = variable?.FullName;
            Description = variable?.Description;
        }

        public ExpressionItem(string code, string description)
        {
            Code = code;
            Description = description;
        }

        public Variable Variable { get; private set; }

        /// <summary>The text the item puts into an expression.</summary>
        public string Code { get; private set; }

        public string Description { get; private set; }

        /// <summary>Literal variables show as their (localised) kind, others by description or code.</summary>
        public string Name
        {
            get
            {
                if (Variable != null && Variable.IsLiteral)
                    return LocalizeDictionary.GetString("Literal");
                return string.IsNullOrEmpty(Description) ? Code : Description;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A node of the expression wizard's tree: an item and the items under it.</summary>
    public class ExpressionTreeItem
    {
        public ExpressionTreeItem(ExpressionItem item)
        {
            Item = item;
        }

        public ExpressionItem Item { get; private set; }

        public ObservableCollection<ExpressionTreeItem> Children { get; } = new ObservableCollection<ExpressionTreeItem>();

        public override string ToString()
        {
            return Item?.ToString();
        }
    }

    /// <summary>The kinds of page of the expression wizard.</summary>
    public enum ExpressionWizardPageType
    {
        step,
        parameter,
        function
    }
}
