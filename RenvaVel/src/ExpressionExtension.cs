/*
 * Builds the ready-made expression list that the expression editors insert at the caret: fixed
 * function and operator snippets, plus entries read from the variables of Core.Context. Groups are
 * appended in a fixed order (functions, variables, operators, lookups, scripts), and each is
 * skipped when its flag is false. The three context groups are also skipped when there is no
 * context.
 */
using System.Collections.ObjectModel;
using System.Linq;
using IPSxCore;

namespace RenvaVel
{
    public static class ExpressionExtension
    {
        /// <summary>
        /// Adds the general samples of the expression editors to samples (a new list when null)
        /// and returns it: the built-in functions, the variables of the current context, the
        /// operators, the value lists (Lookup) and the script functions, each group when asked.
        /// </summary>
        public static ObservableCollection<ExpressionSample> AddExpressions(this ObservableCollection<ExpressionSample> samples,
            bool includeFunctions = true, bool includeVariables = true, bool includeOperators = true,
            bool includeLookups = true, bool includeScripts = true)
        {
            // A null argument gets a fresh collection, so the result is never null. A given
            // collection is appended to, not cleared, so calling twice adds every sample twice.
            if (samples == null)
                samples = new ObservableCollection<ExpressionSample>();

            if (includeFunctions)
            {
                // "Field" in these snippets is a placeholder that the user replaces with a real
                // field name after inserting it.
                samples.Add(new ExpressionSample(LocalizeDictionary.GetString("IsNullOrEmptyExpr"), "IsNullOrEmpty(Field)"));
                samples.Add(new ExpressionSample(LocalizeDictionary.GetString("ContainsExpr"), "Contains(Field, \"abc\")"));
                samples.Add(new ExpressionSample(LocalizeDictionary.GetString("MatchingExpr"), "Match(Field, \"[0-9]+\")"));
                samples.Add(new ExpressionSample("String", "String(Field)"));
                samples.Add(new ExpressionSample("Integer", "Integer(Field)"));
                samples.Add(new ExpressionSample("Double", "Double(Field)"));
                samples.Add(new ExpressionSample("DateTime", "DateTime(Field)"));
                samples.Add(new ExpressionSample("Date", "Date(Field)"));
                samples.Add(new ExpressionSample("Time", "Time(Field)"));
                samples.Add(new ExpressionSample("Abs", "Abs(Field)"));
            }

            // The context is read once, so all three context groups come from the same context.
            // When it is null, only the fixed groups are added.
            var context = Core.Context;
            if (includeVariables && context != null)
            {
                // Only plain variables are listed here. Those with a Function are left for the
                // script group below. A null description becomes empty, so ExpressionSample shows
                // the bare full name.
                foreach (var variable in context.GetVariables().Where(v => !v.IsHidden && v.Function == null))
                    samples.Add(new ExpressionSample(variable.Description ?? string.Empty, variable.FullName));
            }

            if (includeOperators)
            {
                samples.Add(new ExpressionSample(LocalizeDictionary.GetString("EqualsExpr"), "Field == \"abc\""));
                samples.Add(new ExpressionSample(LocalizeDictionary.GetString("NotEqualsExpr"), "Field != \"abc\""));
                samples.Add(new ExpressionSample(LocalizeDictionary.GetString("LessThanExpr"), "Integer(Field) < 0"));
                samples.Add(new ExpressionSample(LocalizeDictionary.GetString("GreaterThanExpr"), "Integer(Field) > 0"));
                samples.Add(new ExpressionSample(LocalizeDictionary.GetString("And"), "Field1 == \"a\" && Field2 == \"b\""));
                samples.Add(new ExpressionSample(LocalizeDictionary.GetString("Or"), "Field1 == \"a\" || Field2 == \"b\""));
            }

            if (includeLookups && context != null)
            {
                foreach (var variable in context.GetVariables("Lookup"))
                    samples.Add(new ExpressionSample(variable.Description ?? string.Empty, variable.FullName));
            }

            if (includeScripts && context != null)
            {
                // The sample writes a call with the parameter names as placeholders. For example,
                // full name "S.Sum" with parameters a and b gives "S.Sum(a, b)", and no parameters
                // gives "S.Sum()".
                foreach (var variable in context.GetVariables().Where(v => v.Function != null))
                    samples.Add(new ExpressionSample(variable.Function.FullComment ?? string.Empty,
                        variable.FullName + "(" + string.Join(", ", variable.Function.Parameters.Select(p => p.Name)) + ")"));
            }

            return samples;
        }
    }
}
