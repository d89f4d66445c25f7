/*
 * Checks the core expression engine on the kinds of expressions the application builds: string
 * concatenation, Boolean conditions with functions, negation and comparisons, error handling,
 * variable renaming, quoted paths and case-insensitive lookup. Each expression is evaluated
 * against a VariableCollection, with null as the first argument.
 */
using IPSxCore;
using IPSxCore.Expression;
using Xunit;

namespace Core.Tests
{
    public class ExpressionTests
    {
        // The default naming expression of a batch definition (SydaDor BatchDefinition).
        [Fact]
        public void BatchNamingExpressionJoinsTypeAndCounter()
        {
            var variables = new VariableCollection { ["Batch.Type"] = "Invoices", ["Batch.Counter"] = 12 };

            // Batch.Counter is an int, and + with strings turns it into text, giving "Invoices", a
            // space and "12".
            var name = new StringExpression("Batch.Type + \" \" + Batch.Counter").Evaluate(null, variables);

            Assert.Equal("Invoices 12", name);
        }

        // The document split condition the project builds (SydaDor Project.Flows).
        [Fact]
        public void SplitConditionCombinesFunctionNegationAndComparison()
        {
            var condition = new BooleanExpression("IsNullOrEmpty(DocumentTypePreview) && (Document.Count >= 3) && !Buffering");
            // DocumentTypePreview is not set at first, yet the condition holds, so IsNullOrEmpty
            // treats a missing variable as empty. Setting it afterwards makes the whole condition
            // false.
            var variables = new VariableCollection { ["Document.Count"] = 3, ["Buffering"] = false };

            Assert.True((bool)condition.Evaluate(null, variables));
            variables["DocumentTypePreview"] = "Invoice";
            Assert.False((bool)condition.Evaluate(null, variables));
        }

        [Fact]
        public void EmptyConditionPassesAndBrokenOneFailsWithoutThrowing()
        {
            // With false as the third argument, Evaluate reports through its result: an empty
            // condition gives true and a broken one false. The default call on the broken one
            // throws FormatException.
            Assert.True((bool)new BooleanExpression().Evaluate(null, new VariableCollection(), false));

            var broken = new BooleanExpression("Page.Count > ");
            Assert.True(broken.HasError);
            Assert.False((bool)broken.Evaluate(null, new VariableCollection(), false));
            Assert.Throws<System.FormatException>(() => broken.Evaluate(null, new VariableCollection()));
        }

        [Fact]
        public void RefactorRenamesTheVariableAndItsMembers()
        {
            var expression = new StringExpression("Vendor.Name + \"-\" + Vendor + \" Vendor\"");

            // Only the variable and its dotted members change; the word Vendor inside the string
            // literal stays as it is.
            expression.Refactor("Vendor", "Supplier");

            Assert.Equal("Supplier.Name + \"-\" + Supplier + \" Vendor\"", expression.Expression);
        }

        // The console wraps the input folder in quotes to make a file path expression (IPSxRibbon/OtherVersion).
        [Fact]
        public void QuotedFolderKeepsItsBackslashes()
        {
            var path = new StringExpression("\"" + @"C:\scans\in\" + "\"").Evaluate(null, new VariableCollection());

            Assert.Equal(@"C:\scans\in\", path);
        }

        [Fact]
        public void VariablesAreReadWithoutRegardToCase()
        {
            var variables = new VariableCollection { ["image.front"] = true };

            Assert.True((bool)new BooleanExpression("Image.Front").Evaluate(null, variables));
        }
    }
}
