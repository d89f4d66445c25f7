using System;
using System.Collections.Generic;
using System.Text;

namespace DrareNo.Base
{
    /// <summary>
    /// Templates and table rows. A template is text with expressions in braces
    /// ("Batch {fields[\"Batch.Name\"]} done"); "{{" and "}}" stand for braces. Table cells
    /// come as fields "&lt;label&gt;#&lt;row&gt;".
    /// </summary>
    public static class Parser
    {
        public static string Evaluate(string template, Evaluator evaluator, Dictionary<string, string> fields)
        {
            if (string.IsNullOrEmpty(template))
                return template;
            var result = new StringBuilder();
            for (var i = 0; i < template.Length; i++)
            {
                var c = template[i];
                if (c == '{' && i + 1 < template.Length && template[i + 1] == '{' || c == '}' && i + 1 < template.Length && template[i + 1] == '}')
                {
                    result.Append(c);
                    i++;
                    continue;
                }
                if (c != '{')
                {
                    result.Append(c);
                    continue;
                }
                var end = FindEnd(template, i + 1);
                if (end < 0)
                {
                    result.Append(template.Substring(i));
                    break;
                }
                result.Append(evaluator.Evaluate(template.Substring(i + 1, end - i - 1), fields));
                i = end;
            }
            return result.ToString();
        }

        /// <summary>
        /// Position of the brace closing an expression, skipping braces inside string literals.
        /// </summary>
        public static int FindEnd(string template, int start)
        {
            char quote = '\0';
            for (var i = start; i < template.Length; i++)
            {
                var c = template[i];
                if (quote != '\0')
                {
                    if (c == '\\')
                        i++;
                    else if (c == quote)
                        quote = '\0';
                }
                else if (c == '"' || c == '\'')
                    quote = c;
                else if (c == '}')
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Groups the fields "&lt;label&gt;#&lt;row&gt;" by row: row number to the fields of that
        /// row under their labels without "#&lt;row&gt;". For "Invoice.Lines.Amount#2" row 2 holds
        /// "Invoice.Lines.Amount".
        /// </summary>
        public static Dictionary<int, Dictionary<string, string>> GetLineItems(Dictionary<string, string> fields)
        {
            var result = new Dictionary<int, Dictionary<string, string>>();
            foreach (var field in fields)
            {
                var index = field.Key.LastIndexOf('#');
                if (index < 0 || !int.TryParse(field.Key.Substring(index + 1), out var row))
                    continue;
                if (!result.TryGetValue(row, out var items))
                    result[row] = items = new Dictionary<string, string>();
                items[field.Key.Substring(0, index)] = field.Value;
            }
            return result;
        }
    }
}
