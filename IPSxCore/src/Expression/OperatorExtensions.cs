/*
 * Turns each value of the Operators enum into a short display token: comparison, logical and
 * arithmetic operators become C-style symbols, while the others become their names. Values with no
 * case here yield null.
 */
using System;

namespace IPSxCore.Expression
{
    public static class OperatorExtensions
    {
        /// <summary>
        /// Returns a fixed string per value, so it can be called any number of times. Callers must
        /// handle a null result for any value the switch does not list.
        /// </summary>
        public static string AsString(this Operators _operator)
        {
            switch (_operator)
            {
                case Operators.Literal:
                    return "Literal";
                case Operators.Variable:
                    return "Variable";
                case Operators.IsTrue:
                    return "IsTrue";
                // IsFalse gives the negation symbol "!" rather than its name, unlike IsTrue above,
                // which gives its name.
                case Operators.IsFalse:
                    return "!";
                case Operators.IsNullOrEmpty:
                    return "IsNullOrEmpty";
                case Operators.String:
                    return "String";
                case Operators.Double:
                    return "Double";
                case Operators.Integer:
                    return "Integer";
                case Operators.DateTime:
                    return "DateTime";
                case Operators.Date:
                    return "Date";
                case Operators.Time:
                    return "Time";
                case Operators.EqualsTo:
                    return "==";
                case Operators.NotEqualsTo:
                    return "!=";
                case Operators.And:
                    return "&&";
                case Operators.Or:
                    return "||";
                case Operators.LessThan:
                    return "<";
                case Operators.GreaterThan:
                    return ">";
                case Operators.LessThanOrEqualsTo:
                    return "<=";
                case Operators.GreaterThanOrEqualsTo:
                    return ">=";
                case Operators.Add:
                    return "+";
                case Operators.Substract:
                    return "-";
                case Operators.Multiply:
                    return "*";
                case Operators.Divide:
                    return "/";
                case Operators.Modulo:
                    return "%";
                // Concat shares "+" with Add, so the returned text alone cannot tell string
                // joining from numeric addition.
                case Operators.Concat:
                    return "+";
                case Operators.StartsWith:
                    return "StartsWith";
                case Operators.EndsWith:
                    return "EndsWith";
                case Operators.Contains:
                    return "Contains";
                // Ternary maps only to "?", the first half of its condition ? a : b form.
                case Operators.Ternary:
                    return "?";
                case Operators.Match:
                    return "^=";
                // Reached by any enum value without a case here, including integers cast to
                // Operators.
                default:
                    return null;
            }
        }
    }
}
