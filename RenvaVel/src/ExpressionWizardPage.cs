/*
 * Holds the data for one page of an expression wizard: its kind, name, value, description,
 * selection flag, the chosen Term and the list of candidate Terms. The parameter constructor fills
 * Terms with an optional literal placeholder followed by every context variable of the parameter's
 * type. IsValid then accepts step and parameter pages only once a Term with a Variable has been
 * chosen.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using IPSxCore;
using IPSxCore.Expression;

namespace RenvaVel
{
    /// <summary>
    /// Page in an ExpressionWizard
    /// </summary>
    public class ExpressionWizardPage
    {
        public ExpressionWizardPageType Type { get; private set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Description { get; private set; }
        public bool IsSelected { get; set; }
        public ExpressionItem Term {get; set; }

        /// <summary>
        /// Candidate items for this page; for parameter pages the literal, when one exists, comes
        /// first and the context variables follow.
        /// </summary>
        public ObservableCollection<ExpressionItem> Terms { get; private set; }

        public ExpressionWizardPage(ExpressionWizardPageType type, string name, string description)
        {
            this.Terms = new ObservableCollection<ExpressionItem>();
            this.Type = type;
            this.Name = name;
            this.Description = description;
        }

        /// <summary>
        /// Chains to the main constructor, so Terms already exists and Type is parameter before the
        /// list is filled.
        /// </summary>
        public ExpressionWizardPage(FunctionParameter parameter, string name, string description) : this(ExpressionWizardPageType.parameter, name, description)
        {
            // "Int32" is renamed "Integer" so that it hits the Integer branch and is the type name
            // passed to GetVariables, e.g. an Int32 parameter gets an IntegerVariable literal plus
            // the context's Integer variables.
            var type = parameter.Type.Equals("Int32") ? "Integer" : parameter.Type;
            this.Terms.Clear();

            // Only String, Integer, Bool and DateTime get a literal; any other type ends with
            // literal still null and offers variables only.
            Variable literal = null;

            if (type.Equals("String"))
            {
                literal = new StringVariable("<literal>");
            }
            else if (type.Equals("Integer"))
            {
                literal = new IntegerVariable("<literal>");
            }
            else if (type.Equals("Bool"))
            {
               literal = new BooleanVariable("<literal>");
            }
            else if (type.Equals("DateTime"))
            {
                literal = new DateTimeVariable("<literal>");
            }
            

            if (literal != null)
            {
                literal.IsLiteral = true;
                this.Terms.Add(new ExpressionItem(literal));
            }

            foreach (var variable in Core.Context.GetVariables(type))
                this.Terms.Add(new ExpressionItem(variable));
            
        }

        public bool IsValid()
        {
            // Pages of any type other than step or parameter are always valid; those two need a
            // Term whose Variable is set.
            return (Type != ExpressionWizardPageType.step && Type != ExpressionWizardPageType.parameter) ||
                   (this.Term != null && this.Term.Variable != null);

        }
    }
}
