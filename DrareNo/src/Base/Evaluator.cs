/*
 * Evaluates one expression text into a string, or gives the text back unchanged when it does not
 * parse. Evaluate builds an ExpressionReader over the text, reads one expression, requires the end
 * of the text, then formats the value. The reader moves a single position forward through the
 * text, and each FormatException it throws is caught in Evaluate. Values come from literals, from
 * the shared Variables dictionary and from the fields given per call. "+" adds when both sides are
 * numeric and concatenates otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DrareNo.Base
{
    /// <summary>
    /// Evaluates the expressions of rule attributes and fields: string literals ("..." or
    /// '...'), numbers, variables by name (name, type, extension, counter...), fields["label"],
    /// parentheses and "+" (sum of two numbers, else concatenation). Text that is no such
    /// expression, or names an unknown variable, stands for itself, so a plain path
    /// ("/data/out") can be written as it is.
    /// </summary>
    public class Evaluator
    {
        /// <summary>
        /// Names are matched case-insensitively, so "Type" finds "type"; values keep their own
        /// type, and only numeric ones add under "+".
        /// </summary>
        public Dictionary<string, object> Variables { get; set; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string Evaluate(string expression, Dictionary<string, string> fields)
        {
            // Null and empty are handed back as they are, so null stays null.
            if (string.IsNullOrEmpty(expression))
                return expression;
            try
            {
                var parser = new ExpressionReader(expression, this, fields);
                var value = parser.ReadExpression();
                // Text after a complete expression makes the whole input literal: with variable a
                // set, "a b" reads a, then Peek finds 'b', so "a b" is returned.
                parser.ExpectEnd();
                return Format(value);
            }
            catch (FormatException)
            {
                // This also covers double.Parse failures such as "1.2.3", and any text that starts
                // with another character, such as "/data/out".
                return expression;
            }
        }

        private static string Format(object value)
        {
            if (value == null)
                return "";
            // Invariant formatting keeps the output independent of culture: 1.5 gives "1.5" and
            // 3.0 gives "3".
            if (value is double d)
                return d.ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static bool IsNumber(object value)
        {
            // Only these boxed types count as numeric; a string "3", such as an option value,
            // concatenates instead.
            return value is int || value is long || value is double || value is float || value is decimal || value is short;
        }

        /// <summary>
        /// Recursive-descent reader over one expression; FormatException when the text is no
        /// expression.
        /// </summary>
        private class ExpressionReader
        {
            private readonly string _text;
            private readonly Evaluator _evaluator;
            private readonly Dictionary<string, string> _fields;
            private int _position;

            public ExpressionReader(string text, Evaluator evaluator, Dictionary<string, string> fields)
            {
                _text = text;
                _evaluator = evaluator;
                // Without fields, every fields[...] lookup yields "".
                _fields = fields ?? new Dictionary<string, string>();
            }

            public object ReadExpression()
            {
                var value = ReadTerm();
                // Terms combine left to right: "1 + 2 + 'x'" gives 3 and then "3x", while "'x' + 1
                // + 2" gives "x1" and then "x12".
                while (Peek() == '+')
                {
                    _position++;
                    var right = ReadTerm();
                    if (IsNumber(value) && IsNumber(right))
                        value = Convert.ToDouble(value, CultureInfo.InvariantCulture) + Convert.ToDouble(right, CultureInfo.InvariantCulture);
                    else
                        value = Format(value) + Format(right);
                }
                return value;
            }

            public void ExpectEnd()
            {
                if (Peek() != '\0')
                    throw new FormatException();
            }

            private char Peek()
            {
                // Peek consumes whitespace by advancing the position, and it returns '\0' at the
                // end, which ExpectEnd and the loops above treat as the end.
                while (_position < _text.Length && char.IsWhiteSpace(_text[_position]))
                    _position++;
                return _position < _text.Length ? _text[_position] : '\0';
            }

            private object ReadTerm()
            {
                var c = Peek();
                if (c == '"' || c == '\'')
                    return ReadString(c);
                if (c == '(')
                {
                    _position++;
                    var value = ReadExpression();
                    if (Peek() != ')')
                        throw new FormatException();
                    _position++;
                    return value;
                }
                if (char.IsDigit(c))
                {
                    var start = _position;
                    // Digits and dots are taken greedily, and every literal becomes a double, so
                    // "2" reads as 2.0.
                    while (_position < _text.Length && (char.IsDigit(_text[_position]) || _text[_position] == '.'))
                        _position++;
                    return double.Parse(_text.Substring(start, _position - start), CultureInfo.InvariantCulture);
                }
                if (char.IsLetter(c) || c == '_')
                {
                    var start = _position;
                    while (_position < _text.Length && (char.IsLetterOrDigit(_text[_position]) || _text[_position] == '_'))
                        _position++;
                    var name = _text.Substring(start, _position - start);
                    // "fields" counts as the lookup only when '[' follows; otherwise it is looked
                    // up as an ordinary variable. The key may be any expression, formatted to
                    // text.
                    if (name.Equals("fields", StringComparison.OrdinalIgnoreCase) && Peek() == '[')
                    {
                        _position++;
                        var key = Format(ReadExpression());
                        if (Peek() != ']')
                            throw new FormatException();
                        _position++;
                        return _fields.TryGetValue(key, out var field) ? field : "";
                    }
                    if (_evaluator.Variables.TryGetValue(name, out var variable))
                        return variable;
                    // An unknown name makes the whole input stand for itself.
                    throw new FormatException();
                }
                throw new FormatException();
            }

            private string ReadString(char quote)
            {
                var result = new StringBuilder();
                _position++;
                while (_position < _text.Length)
                {
                    var c = _text[_position++];
                    if (c == quote)
                        return result.ToString();
                    // After a backslash, n, t and r give control characters and any other
                    // character is kept, so \" gives a quote and \\ gives a backslash.
                    if (c == '\\' && _position < _text.Length)
                    {
                        var next = _text[_position++];
                        result.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next == 'r' ? '\r' : next);
                    }
                    else
                        result.Append(c);
                }
                // A literal without its closing quote makes the whole input literal.
                throw new FormatException();
            }
        }
    }
}
