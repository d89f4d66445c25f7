/*
 * Parses and evaluates the short formulas users type: operators, literals, variables and function
 * calls. Parse() tokenizes the text, builds a tree of Node objects with a recursive-descent
 * Parser, and caches that tree and any error until Expression changes. Evaluate() walks the tree
 * inside a Scope that pairs the context with the caller's variables, converting values loosely
 * between text, numbers, booleans and dates through the static helpers. Each subclass sets the
 * result for empty text and for failure, and converts the raw result to its type. Refactor and
 * GetBlobs reuse the tokenizer and the tree to rewrite names or collect the names of blobs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace IPSxCore.Expression
{
    /// <summary>
    /// An expression typed by a user, e.g. <c>Batch.Type + " " + Batch.Counter</c> or
    /// <c>!IsNullOrEmpty(Page.Type) &amp;&amp; Document.Count &gt; 2</c>. It reads variables from a
    /// VariableCollection (then the context's declared variables; a name set nowhere reads as
    /// null) and calls built-in functions
    /// or the context's script functions. Subclasses fix the result type.
    /// </summary>
    public abstract class ExpressionBase : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// May be null; ToString and Write then give an empty string.
        /// </summary>
        private string _expression;
        /// <summary>
        /// The tree from the last parse; null when the text is empty, does not parse, or has not
        /// been parsed since it changed.
        /// </summary>
        private Node _root;
        /// <summary>
        /// Cache flag for _root and _error; only the Expression setter clears it, so a failed parse
        /// is not retried until the text changes.
        /// </summary>
        private bool _parsed;
        private string _error;

        protected ExpressionBase() : this((string)null) { }

        protected ExpressionBase(string expression)
        {
            _expression = expression;
        }

        /// <summary>Reads the text of the element the reader stands on; the reader is left on its end tag.</summary>
        protected ExpressionBase(XmlReader xml)
        {
            // An empty element gives "" rather than null; both count as IsEmpty.
            _expression = xml.IsEmptyElement ? string.Empty : xml.ReadString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The text of the expression.</summary>
        public string Expression
        {
            get { return _expression; }
            set
            {
                // Returning early on equal text keeps the parse cache and raises no events.
                if (_expression == value) return;
                _expression = value;
                // Clearing the cache makes the next HasError, Error or Evaluate parse the new
                // text.
                _parsed = false;
                _root = null;
                OnPropertyChanged(nameof(Expression));
                // HasError is raised as well, because new text can change whether it parses.
                OnPropertyChanged(nameof(HasError));
            }
        }

        /// <summary>True when the text does not parse.</summary>
        public bool HasError
        {
            get
            {
                // Parses lazily, so reading HasError can be the first place a parse runs.
                Parse();
                return _error != null;
            }
        }

        /// <summary>The parse error message, null when the text parses.</summary>
        public string Error
        {
            get
            {
                Parse();
                return _error;
            }
        }

        /// <summary>
        /// Text of only whitespace counts as empty, so Parse leaves no tree and no error, and
        /// Evaluate returns EmptyValue.
        /// </summary>
        public bool IsEmpty => string.IsNullOrWhiteSpace(_expression);

        /// <summary>Evaluates with the application context (Core.Context).</summary>
        public object Evaluate(VariableCollection variables, bool throwOnError = true)
        {
            return Evaluate(Core.Context, variables, throwOnError);
        }

        /// <summary>
        /// Evaluates the expression. With throwOnError false a failure gives the type's fallback
        /// (false, null, 0) instead of an exception.
        /// </summary>
        public object Evaluate(IContext context, VariableCollection variables, bool throwOnError = true)
        {
            // An empty expression gives EmptyValue before any parsing, whatever throwOnError says.
            if (IsEmpty)
                return EmptyValue;
            try
            {
                Parse();
                // A parse error is raised as a FormatException so it reaches the same catch as
                // evaluation failures when throwOnError is false.
                if (_error != null)
                    throw new FormatException(_error);
                // A null variables argument becomes an empty collection, so every name is looked
                // up in the context instead.
                return ConvertResult(_root.Evaluate(new Scope(context, variables ?? new VariableCollection())));
            }
            catch (Exception e) when (!throwOnError)
            {
                // When throwOnError is true the filter does not match and the original exception
                // reaches the caller unchanged.
                Log.TraceWarning("Expression '" + _expression + "': " + e.Message);
                return ErrorValue;
            }
        }

        /// <summary>Result of an empty expression.</summary>
        protected abstract object EmptyValue { get; }

        /// <summary>Result of a failed evaluation when errors are not thrown.</summary>
        protected abstract object ErrorValue { get; }

        /// <summary>
        /// May throw (e.g. ToInteger on "abc"); Evaluate then handles it like any other failure.
        /// </summary>
        protected abstract object ConvertResult(object value);

        /// <summary>
        /// Renames the variable oldValue to newValue (also as the prefix "oldValue.") and counts
        /// one reference on every variable of the context the expression names.
        /// </summary>
        public void Refactor(string oldValue, string newValue)
        {
            // Works on tokens rather than the tree, so it only needs the text to tokenize, not to
            // parse.
            if (IsEmpty) return;
            var tokens = Tokenize(_expression, out string error);
            if (tokens == null) return;
            var text = new StringBuilder();
            int last = 0;
            bool renamed = false;
            foreach (var token in tokens)
            {
                // Only identifier tokens are touched; word operators, strings and numbers are
                // copied as they are. Function names are identifiers too, so they are renamed and
                // counted the same way.
                if (token.Kind != TokenKind.Identifier) continue;
                string name = token.Text;
                if (!string.IsNullOrEmpty(oldValue) && newValue != null)
                {
                    // Case-insensitive: with oldValue "Batch" and newValue "Lot", "batch.Type + 1"
                    // becomes "Lot.Type + 1".
                    if (name.Equals(oldValue, StringComparison.InvariantCultureIgnoreCase))
                        name = newValue;
                    else if (name.StartsWith(oldValue + ".", StringComparison.InvariantCultureIgnoreCase))
                        name = newValue + name.Substring(oldValue.Length);
                }
                if (name != token.Text)
                {
                    // Copies the untouched text since the last replacement, then the new name. A
                    // token's Start and Length include the brackets of a bracketed name, so its
                    // brackets are replaced as well.
                    text.Append(_expression, last, token.Start - last).Append(NeedsBrackets(name) ? "[" + name + "]" : name);
                    last = token.Start + token.Length;
                    renamed = true;
                }
                // Runs for every identifier occurrence, renamed or not, so each call adds one
                // reference per use; a null oldValue makes the method only count.
                var variable = Core.Context?.FindVariable(name);
                if (variable != null) variable.ReferenceCount++;
            }
            if (renamed)
            {
                text.Append(_expression, last, _expression.Length - last);
                // Going through the setter clears the parse cache and raises the change events.
                Expression = text.ToString();
            }
        }

        /// <summary>
        /// Adds to blobs the names of the blobs the expression reads through Blob(...), e.g.
        /// "Keyword" for Blob(Keyword.Top); names already listed are not repeated.
        /// </summary>
        public void GetBlobs(ref List<string> blobs)
        {
            // An empty or unparsable expression returns here and leaves blobs untouched, even when
            // it is null.
            Parse();
            if (_root == null) return;
            var found = blobs ?? (blobs = new List<string>());
            _root.Visit(node =>
            {
                // Visit reaches nested calls too, e.g. the Blob inside
                // IsNullOrEmpty(Blob(Keyword.Top)).
                if (node.Operator != Operators.Function || !node.Name.Equals("Blob", StringComparison.InvariantCultureIgnoreCase))
                    return;
                foreach (var argument in node.Children)
                {
                    // Arguments that are literals or other expressions are skipped.
                    if (argument.Operator != Operators.Variable) continue;
                    int dot = argument.Name.LastIndexOf('.');
                    // The text before the last dot is kept: "A.B.C" gives "A.B", and a name
                    // without a dot is taken whole.
                    string name = dot > 0 ? argument.Name.Substring(0, dot) : argument.Name;
                    if (!found.Contains(name)) found.Add(name);
                }
            });
        }

        /// <summary>Writes the expression as the text of an element named name.</summary>
        public void Write(XmlWriter xml, string name)
        {
            // Null is written as an empty element, which the XmlReader constructor reads back as
            // "".
            xml.WriteElementString(name, _expression ?? string.Empty);
        }

        public object Clone()
        {
            // MemberwiseClone copies the text and the parse cache and shares the same tree; the
            // tree is only replaced, never changed, after parsing, so sharing it is harmless.
            var clone = (ExpressionBase)MemberwiseClone();
            // Only the clone's event field is cleared, so listeners of the original are not told
            // about changes to the copy.
            clone.PropertyChanged = null;
            return clone;
        }

        public override string ToString() => _expression ?? string.Empty;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Parses the text (once per change); HasError and Error tell the result.</summary>
        public void Parse()
        {
            if (_parsed) return;
            // Set before the work so that a failure is also cached.
            _parsed = true;
            _error = null;
            _root = null;
            if (IsEmpty) return;
            try
            {
                var tokens = Tokenize(_expression, out string error);
                // The tokenizer reports its errors through the out parameter; the parser reports
                // its errors by throwing FormatException.
                if (tokens == null)
                {
                    _error = error;
                    return;
                }
                var parser = new Parser(tokens);
                _root = parser.ParseAll();
            }
            catch (FormatException e)
            {
                _error = e.Message;
            }
        }

        /// <summary>
        /// A name with a space or symbol must be bracketed to tokenize again as one identifier:
        /// "Doc Type" becomes "[Doc Type]", while "Batch.Type" needs no brackets.
        /// </summary>
        private static bool NeedsBrackets(string name)
        {
            foreach (char c in name)
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '.') return true;
            return false;
        }

        #region Values

        /// <summary>
        /// Text is tried as a bool, then as a number, then by length: "False" and "0" are false,
        /// "abc" and "  " are true, and "" is false.
        /// </summary>
        internal static bool ToBoolean(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case string s:
                    if (bool.TryParse(s.Trim(), out bool parsed)) return parsed;
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d != 0;
                    return s.Length > 0;
                case IConvertible c: return c.ToDouble(CultureInfo.InvariantCulture) != 0;
                default: return true;
            }
        }

        /// <summary>
        /// Doubles use the invariant culture (2.5 becomes "2.5"); other formattable values such as
        /// int, decimal and DateTime use the current culture.
        /// </summary>
        internal static string ToText(object value)
        {
            switch (value)
            {
                case null: return string.Empty;
                case string s: return s;
                case double d: return d.ToString(CultureInfo.InvariantCulture);
                case bool b: return b ? "True" : "False";
                case IFormattable f: return f.ToString(null, CultureInfo.CurrentCulture);
                default: return value.ToString();
            }
        }

        /// <summary>
        /// Only the listed types and parsable strings count as numbers; bool, byte and ulong do
        /// not. Strings are tried in the invariant culture first: "1,5" fails there and becomes 1.5
        /// only under a culture that uses a decimal comma.
        /// </summary>
        internal static bool TryNumber(object value, out double number)
        {
            switch (value)
            {
                case int i: number = i; return true;
                case long l: number = l; return true;
                case double d: number = d; return true;
                case float f: number = f; return true;
                case decimal m: number = (double)m; return true;
                case uint u: number = u; return true;
                case short sh: number = sh; return true;
                case string s:
                    return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                        || double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out number);
                default: number = 0; return false;
            }
        }

        internal static object ToInteger(object value)
        {
            if (value is DateTime dt) return (int)dt.Ticks;
            // Math.Round rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
            if (TryNumber(value, out double d)) return (int)Math.Round(d);
            if (value is bool b) return b ? 1 : 0;
            throw new FormatException("'" + ToText(value) + "' is not an integer");
        }

        internal static object ToDouble(object value)
        {
            // Returns a boxed double, which callers unbox with (double).
            if (TryNumber(value, out double d)) return d;
            if (value is bool b) return b ? 1.0 : 0.0;
            throw new FormatException("'" + ToText(value) + "' is not a number");
        }

        internal static DateTime ToDateTime(object value)
        {
            if (value is DateTime dt) return dt;
            string s = ToText(value);
            // The current culture comes first, so an ambiguous date such as "03/04/2020" follows
            // the local order; null becomes "" and throws.
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt)) return dt;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return dt;
            throw new FormatException("'" + s + "' is not a date");
        }

        /// <summary>
        /// A date on either side compares as dates; when both sides read as numbers (numeric
        /// strings included) they compare numerically, so "10" &gt; "9" is true; otherwise they
        /// compare as current-culture text.
        /// </summary>
        private static int Compare(object left, object right)
        {
            if (left is DateTime || right is DateTime)
                return ToDateTime(left).CompareTo(ToDateTime(right));
            if (TryNumber(left, out double l) && TryNumber(right, out double r))
                return l.CompareTo(r);
            return string.Compare(ToText(left), ToText(right), StringComparison.CurrentCulture);
        }

        private static bool AreEqual(object left, object right)
        {
            // Null equals null and "" only: null == "" is true, while null == 0 is false because 0
            // gives "0".
            if (left == null || right == null)
                return string.IsNullOrEmpty(left as string ?? left?.ToString()) && string.IsNullOrEmpty(right as string ?? right?.ToString());
            // A bool on either side compares truthiness: "yes" == true is true.
            if (left is bool || right is bool)
                return ToBoolean(left) == ToBoolean(right);
            // Two strings never compare as numbers, so "1.0" == "1" is false, while 1 == "1.0" is
            // true.
            if (!(left is string && right is string) && TryNumber(left, out double l) && TryNumber(right, out double r))
                return l == r;
            if (left is DateTime || right is DateTime)
                return ToDateTime(left) == ToDateTime(right);
            return string.Equals(ToText(left), ToText(right), StringComparison.CurrentCulture);
        }

        #endregion

        #region Tokenizer

        private enum TokenKind { Number, String, Identifier, Operator, End }

        private class Token
        {
            public TokenKind Kind;
            public string Text;
            public object Value;
            public int Start;
            public int Length;
            public override string ToString() => Text;
        }

        /// <summary>
        /// Longer symbols come first because Array.Find takes the first match; otherwise "&lt;="
        /// would be read as "&lt;" followed by an unknown "=". A lone "=" is not listed and is
        /// rejected.
        /// </summary>
        private static readonly string[] Symbols = { "&&", "||", "==", "!=", "<=", ">=", "^=", "<", ">", "+", "-", "*", "/", "%", "!", "(", ")", ",", "?", ":" };

        /// <summary>
        /// Read as operators only when they follow an operand (see Tokenize); elsewhere they are
        /// ordinary identifiers.
        /// </summary>
        private static readonly string[] WordOperators = { "Contains", "StartsWith", "EndsWith", "Match" };

        /// <summary>
        /// Returns null and sets error on the first bad character; on success the list always ends
        /// with an End token, so the parser can read Current without running off the end.
        /// </summary>
        private static List<Token> Tokenize(string text, out string error)
        {
            error = null;
            var tokens = new List<Token>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int start = i;
                if (c == '"' || c == '\'')
                {
                    // Text up to the closing quote, taken as is (paths keep their backslashes); a
                    // doubled quote stands for one quote.
                    var sb = new StringBuilder();
                    i++;
                    while (true)
                    {
                        // No escape sequences exist, so an unclosed quote is reported as missing
                        // rather than escaped: 'it''s' gives it's, and "C:\temp" keeps its
                        // backslash.
                        if (i >= text.Length) { error = "Missing closing quote at " + start; return null; }
                        if (text[i] == c)
                        {
                            if (i + 1 < text.Length && text[i + 1] == c) { sb.Append(c); i += 2; continue; }
                            i++;
                            break;
                        }
                        sb.Append(text[i++]);
                    }
                    tokens.Add(new Token { Kind = TokenKind.String, Text = sb.ToString(), Value = sb.ToString(), Start = start, Length = i - start });
                }
                else if (char.IsDigit(c))
                {
                    while (i < text.Length && (char.IsDigit(text[i]) || (text[i] == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))) i++;
                    string number = text.Substring(start, i - start);
                    // A dot makes a double; whole numbers beyond int range, e.g. 3000000000, also
                    // become doubles. "1.2.3" is read as one token and fails in double.Parse, and
                    // Parse reports that FormatException as a parse error. A leading minus is not
                    // part of the number; ParseUnary handles it.
                    object value = number.Contains(".") ? (object)double.Parse(number, CultureInfo.InvariantCulture)
                        : int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? (object)n : double.Parse(number, CultureInfo.InvariantCulture);
                    tokens.Add(new Token { Kind = TokenKind.Number, Text = number, Value = value, Start = start, Length = i - start });
                }
                else if (c == '[')
                {
                    // Brackets do not nest: the first ']' ends the name, and the token text holds
                    // the name without its brackets.
                    int end = text.IndexOf(']', i);
                    if (end < 0) { error = "Missing ']' at " + start; return null; }
                    i = end + 1;
                    tokens.Add(new Token { Kind = TokenKind.Identifier, Text = text.Substring(start + 1, end - start - 1), Start = start, Length = i - start });
                }
                else if (char.IsLetter(c) || c == '_' || c == '$')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '$' || (text[i] == '.' && i + 1 < text.Length && (char.IsLetterOrDigit(text[i + 1]) || text[i + 1] == '_')))) i++;
                    string word = text.Substring(start, i - start);
                    // "Name Contains 'x'" makes Contains an operator, because the token before it
                    // is an operand; at the start, or after an operator such as "(", it stays an
                    // identifier, so Contains(x) parses as a function call.
                    var kind = Array.Exists(WordOperators, w => w.Equals(word, StringComparison.InvariantCultureIgnoreCase))
                        && tokens.Count > 0 && (tokens[tokens.Count - 1].Kind != TokenKind.Operator || tokens[tokens.Count - 1].Text == ")")
                        ? TokenKind.Operator : TokenKind.Identifier;
                    tokens.Add(new Token { Kind = kind, Text = word, Start = start, Length = i - start });
                }
                else
                {
                    // Compares in place at position i, without copying a substring for each
                    // candidate.
                    string symbol = Array.Find(Symbols, s => string.CompareOrdinal(text, i, s, 0, s.Length) == 0);
                    if (symbol == null) { error = "Unexpected '" + c + "' at " + start; return null; }
                    i += symbol.Length;
                    tokens.Add(new Token { Kind = TokenKind.Operator, Text = symbol, Start = start, Length = symbol.Length });
                }
            }
            tokens.Add(new Token { Kind = TokenKind.End, Text = "", Start = text.Length });
            return tokens;
        }

        #endregion

        #region Parser

        /// <summary>
        /// Recursive descent, one method per precedence level, from loosest to tightest: ternary,
        /// ||, &amp;&amp;, ==/!=, relational and word operators, +/-, * / %, unary, primary. Each
        /// binary level loops, so its operators group to the left: a - b - c is (a - b) - c.
        /// </summary>
        private class Parser
        {
            private readonly List<Token> _tokens;
            private int _position;

            public Parser(List<Token> tokens) { _tokens = tokens; }

            private Token Current => _tokens[_position];

            /// <summary>
            /// Matches only operator tokens and ignores case, so "contains" after an operand
            /// matches "Contains".
            /// </summary>
            private bool Is(string op) => Current.Kind == TokenKind.Operator && Current.Text.Equals(op, StringComparison.InvariantCultureIgnoreCase);

            private void Expect(string op)
            {
                if (!Is(op)) throw new FormatException("'" + op + "' expected at " + Current.Start);
                _position++;
            }

            public Node ParseAll()
            {
                var node = ParseTernary();
                // Rejects leftovers: "1 2" fails with "Unexpected '2' at 2".
                if (Current.Kind != TokenKind.End)
                    throw new FormatException("Unexpected '" + Current.Text + "' at " + Current.Start);
                return node;
            }

            private Node ParseTernary()
            {
                var condition = ParseOr();
                if (!Is("?")) return condition;
                _position++;
                // Recursion makes the operator group to the right: a ? b : c ? d : e is a ? b : (c
                // ? d : e).
                var whenTrue = ParseTernary();
                Expect(":");
                var whenFalse = ParseTernary();
                return new Node(Operators.Ternary, condition, whenTrue, whenFalse);
            }

            private Node ParseOr()
            {
                var node = ParseAnd();
                while (Is("||")) { _position++; node = new Node(Operators.Or, node, ParseAnd()); }
                return node;
            }

            private Node ParseAnd()
            {
                var node = ParseEquality();
                while (Is("&&")) { _position++; node = new Node(Operators.And, node, ParseEquality()); }
                return node;
            }

            private Node ParseEquality()
            {
                var node = ParseRelational();
                while (true)
                {
                    if (Is("==")) { _position++; node = new Node(Operators.EqualsTo, node, ParseRelational()); }
                    else if (Is("!=")) { _position++; node = new Node(Operators.NotEqualsTo, node, ParseRelational()); }
                    else return node;
                }
            }

            private Node ParseRelational()
            {
                var node = ParseAdditive();
                while (true)
                {
                    Operators op;
                    bool negate = false;
                    if (Is("<")) op = Operators.LessThan;
                    else if (Is(">")) op = Operators.GreaterThan;
                    else if (Is("<=")) op = Operators.LessThanOrEqualsTo;
                    else if (Is(">=")) op = Operators.GreaterThanOrEqualsTo;
                    else if (Is("^=") || Is("Match")) op = Operators.Match;
                    else if (Is("Contains")) op = Operators.Contains;
                    else if (Is("StartsWith")) op = Operators.StartsWith;
                    else if (Is("EndsWith")) op = Operators.EndsWith;
                    else if (Is("!") && _tokens[_position + 1].Kind == TokenKind.Operator && Array.Exists(WordOperators, w => w.Equals(_tokens[_position + 1].Text, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        _position++;
                        negate = true;
                        continue;
                    }
                    else return node;
                    _position++;
                    node = new Node(op, node, ParseAdditive());
                    if (negate) node = new Node(Operators.IsFalse, node);
                }
            }

            private Node ParseAdditive()
            {
                var node = ParseMultiplicative();
                while (true)
                {
                    if (Is("+")) { _position++; node = new Node(Operators.Add, node, ParseMultiplicative()); }
                    else if (Is("-")) { _position++; node = new Node(Operators.Substract, node, ParseMultiplicative()); }
                    else return node;
                }
            }

            private Node ParseMultiplicative()
            {
                var node = ParseUnary();
                while (true)
                {
                    if (Is("*")) { _position++; node = new Node(Operators.Multiply, node, ParseUnary()); }
                    else if (Is("/")) { _position++; node = new Node(Operators.Divide, node, ParseUnary()); }
                    else if (Is("%")) { _position++; node = new Node(Operators.Modulo, node, ParseUnary()); }
                    else return node;
                }
            }

            private Node ParseUnary()
            {
                // Unary operators nest and bind tighter than *: "-2 * 3" negates 2 first.
                if (Is("!")) { _position++; return new Node(Operators.IsFalse, ParseUnary()); }
                if (Is("-")) { _position++; return new Node(Operators.Negate, ParseUnary()); }
                return ParsePrimary();
            }

            private Node ParsePrimary()
            {
                var token = Current;
                switch (token.Kind)
                {
                    case TokenKind.Number:
                    case TokenKind.String:
                        _position++;
                        return new Node(Operators.Literal) { Value = token.Value };
                    case TokenKind.Identifier:
                        _position++;
                        // An identifier followed by "(" is a call, so IsNullOrEmpty(Page.Type)
                        // becomes a Function node with one argument and never a variable read.
                        if (Is("("))
                        {
                            _position++;
                            var call = new Node(Operators.Function) { Name = token.Text };
                            if (!Is(")"))
                            {
                                do call.Children.Add(ParseTernary());
                                while (Is(",") && ++_position > 0);
                            }
                            Expect(")");
                            return call;
                        }
                        // The keywords are matched on the token text, so they ignore case, and a
                        // bracketed [true] reads as the literal too.
                        if (token.Text.Equals("true", StringComparison.InvariantCultureIgnoreCase)) return new Node(Operators.Literal) { Value = true };
                        if (token.Text.Equals("false", StringComparison.InvariantCultureIgnoreCase)) return new Node(Operators.Literal) { Value = false };
                        if (token.Text.Equals("null", StringComparison.InvariantCultureIgnoreCase)) return new Node(Operators.Literal) { Value = null };
                        return new Node(Operators.Variable) { Name = token.Text };
                    default:
                        if (Is("("))
                        {
                            _position++;
                            // Parentheses only group; they leave no node of their own.
                            var inner = ParseTernary();
                            Expect(")");
                            return inner;
                        }
                        // The function form of the conditional: ?(condition, then, else).
                        if (Is("?"))
                        {
                            _position++;
                            Expect("(");
                            var condition = ParseTernary();
                            Expect(",");
                            var whenTrue = ParseTernary();
                            Expect(",");
                            var whenFalse = ParseTernary();
                            Expect(")");
                            return new Node(Operators.Ternary, condition, whenTrue, whenFalse);
                        }
                        throw new FormatException(token.Kind == TokenKind.End ? "Unexpected end of expression" : "Unexpected '" + token.Text + "' at " + token.Start);
                }
            }
        }

        #endregion

        #region Evaluation

        /// <summary>
        /// Holds the context and variables for one Evaluate call; Context can be null, and the
        /// lookups below allow for that.
        /// </summary>
        private class Scope
        {
            public Scope(IContext context, VariableCollection variables)
            {
                Context = context;
                Variables = variables;
            }

            public IContext Context { get; }
            public VariableCollection Variables { get; }
        }

        /// <summary>
        /// Literal uses Value, Variable uses Name, Function uses Name and any number of Children;
        /// other operators have one child (IsFalse, Negate), two, or three (Ternary).
        /// </summary>
        private class Node
        {
            public Node(Operators op, params Node[] children)
            {
                Operator = op;
                Children = new List<Node>(children);
            }

            public Operators Operator { get; }
            public List<Node> Children { get; }
            public object Value { get; set; }
            public string Name { get; set; }

            /// <summary>
            /// Pre-order: a node is handed to action before its children.
            /// </summary>
            public void Visit(Action<Node> action)
            {
                action(this);
                foreach (var child in Children) child.Visit(action);
            }

            public object Evaluate(Scope scope)
            {
                // The operators handled here need fewer than two children or evaluate them lazily:
                // And and Or short-circuit, and Ternary evaluates only the branch it picks.
                switch (Operator)
                {
                    case Operators.Literal:
                        return Value;
                    case Operators.Variable:
                        return ReadVariable(scope, Name);
                    case Operators.Function:
                        return Call(scope);
                    case Operators.IsFalse:
                        return !ToBoolean(Children[0].Evaluate(scope));
                    case Operators.Negate:
                        {
                            object v = Children[0].Evaluate(scope);
                            // An int stays an int; anything else becomes a double, so -'3' gives
                            // -3.0.
                            if (v is int i) return -i;
                            return -(double)ToDouble(v);
                        }
                    case Operators.And:
                        return ToBoolean(Children[0].Evaluate(scope)) && ToBoolean(Children[1].Evaluate(scope));
                    case Operators.Or:
                        return ToBoolean(Children[0].Evaluate(scope)) || ToBoolean(Children[1].Evaluate(scope));
                    case Operators.Ternary:
                        return ToBoolean(Children[0].Evaluate(scope)) ? Children[1].Evaluate(scope) : Children[2].Evaluate(scope);
                }

                // Both operands of the remaining binary operators are evaluated, left first.
                object left = Children[0].Evaluate(scope);
                object right = Children[1].Evaluate(scope);
                switch (Operator)
                {
                    case Operators.EqualsTo: return AreEqual(left, right);
                    case Operators.NotEqualsTo: return !AreEqual(left, right);
                    case Operators.LessThan: return Compare(left, right) < 0;
                    case Operators.GreaterThan: return Compare(left, right) > 0;
                    case Operators.LessThanOrEqualsTo: return Compare(left, right) <= 0;
                    case Operators.GreaterThanOrEqualsTo: return Compare(left, right) >= 0;
                    // Contains, StartsWith and EndsWith compare text ignoring case in the current
                    // culture.
                    case Operators.Contains: return ToText(left).IndexOf(ToText(right), StringComparison.CurrentCultureIgnoreCase) >= 0;
                    case Operators.StartsWith: return ToText(left).StartsWith(ToText(right), StringComparison.CurrentCultureIgnoreCase);
                    case Operators.EndsWith: return ToText(left).EndsWith(ToText(right), StringComparison.CurrentCultureIgnoreCase);
                    // The right side is the pattern; the test is unanchored and case-sensitive,
                    // and an invalid pattern throws ArgumentException.
                    case Operators.Match: return Regex.IsMatch(ToText(left), ToText(right));
                    case Operators.Add:
                        // Text or null on either side concatenates: 1 + "2" gives "12", and null +
                        // 5 gives "5".
                        if (left is string || right is string || left == null || right == null)
                            return ToText(left) + ToText(right);
                        // A date plus a number adds days: a date + 1.5 is a day and twelve hours
                        // later.
                        if (left is DateTime date && TryNumber(right, out double days)) return date.AddDays(days);
                        return Arithmetic(left, right, (a, b) => a + b, (a, b) => a + b);
                    case Operators.Substract:
                        // A date minus a date gives the difference in days as a double.
                        if (left is DateTime d1 && right is DateTime d2) return (d1 - d2).TotalDays;
                        if (left is DateTime d3 && TryNumber(right, out double n)) return d3.AddDays(-n);
                        return Arithmetic(left, right, (a, b) => a - b, (a, b) => a - b);
                    case Operators.Multiply: return Arithmetic(left, right, (a, b) => a * b, (a, b) => a * b);
                    case Operators.Divide:
                        {
                            // Division always yields a double, so 7 / 2 is 3.5. A zero divisor
                            // throws instead of giving infinity.
                            double divisor = (double)ToDouble(right);
                            if (divisor == 0) throw new DivideByZeroException();
                            return (double)ToDouble(left) / divisor;
                        }
                    // Integer modulo by zero throws DivideByZeroException; the double path gives
                    // NaN.
                    case Operators.Modulo: return Arithmetic(left, right, (a, b) => a % b, (a, b) => a % b);
                }
                throw new InvalidOperationException(Operator.ToString());
            }

            /// <summary>
            /// Uses integer arithmetic only when both sides are ints or whole-valued numeric
            /// strings within int range: "4" * 2 gives 8, "4.5" * 2 gives 9.0, and a long or
            /// decimal operand always goes the double way.
            /// </summary>
            private static object Arithmetic(object left, object right, Func<int, int, int> integer, Func<double, double, double> real)
            {
                if (!TryNumber(left, out double l) || !TryNumber(right, out double r))
                    throw new FormatException("'" + ToText(left) + "' and '" + ToText(right) + "' are not numbers");
                if ((left is int || left is string && l == Math.Floor(l)) && (right is int || right is string && r == Math.Floor(r))
                    && Math.Abs(l) <= int.MaxValue && Math.Abs(r) <= int.MaxValue)
                    return integer((int)l, (int)r);
                return real(l, r);
            }

            /// <summary>
            /// The call's variables come first and so hide context variables of the same name. A
            /// context variable with a Function is invoked with no arguments; otherwise its Value
            /// is read.
            /// </summary>
            private static object ReadVariable(Scope scope, string name)
            {
                if (scope.Variables.TryGetValue(name, out object value))
                    return value;
                var variable = scope.Context?.FindVariable(name);
                if (variable != null)
                {
                    if (variable.Function != null)
                        return variable.Function.Invoke(new List<object>());
                    return variable.Value;
                }
                // A variable nobody set reads as null, like an empty field.
                return null;
            }

            private object Call(Scope scope)
            {
                // All arguments are evaluated, left to right, before the function is chosen; none
                // of these functions short-circuit.
                var args = new List<object>();
                foreach (var child in Children)
                    args.Add(child.Evaluate(scope));
                object first = args.Count > 0 ? args[0] : null;
                // The "Function." prefix is optional: Function.Abs(x) and Abs(x) are the same
                // call.
                string name = Name.StartsWith("Function.", StringComparison.InvariantCultureIgnoreCase) ? Name.Substring(9) : Name;
                // Built-in names are matched ignoring case and take precedence over context
                // functions of the same name.
                switch (name.ToLowerInvariant())
                {
                    case "isnullorempty": return first == null || ToText(first).Length == 0;
                    case "abs":
                        // Like Negate, an int stays an int and anything else becomes a double.
                        if (first is int n) return Math.Abs(n);
                        return Math.Abs((double)ToDouble(first));
                    case "istrue": return ToBoolean(first);
                    case "isfalse": return !ToBoolean(first);
                    case "string": return ToText(first);
                    case "integer": return ToInteger(first);
                    case "double": return ToDouble(first);
                    case "datetime": return ToDateTime(first);
                    // date gives midnight of the day; time gives a TimeSpan, the time of day.
                    case "date": return ToDateTime(first).Date;
                    case "time": return ToDateTime(first).TimeOfDay;
                }
                // Every other name, Blob included, goes to the context with the prefix stripped;
                // the error message still shows the name as written.
                if (scope.Context != null && scope.Context.Evaluate(name, args, out object value))
                    return value;
                throw new MissingMethodException("Unknown function '" + Name + "'");
            }
        }

        #endregion
    }

    /// <summary>An expression whose result is a bool; an empty condition is true.</summary>
    public class BooleanExpression : ExpressionBase
    {
        public BooleanExpression() { }
        public BooleanExpression(string expression) : base(expression) { }
        public BooleanExpression(XmlReader xml) : base(xml) { }

        /// <summary>
        /// An empty condition passes, while a failed one does not.
        /// </summary>
        protected override object EmptyValue => true;
        protected override object ErrorValue => false;
        protected override object ConvertResult(object value) => ToBoolean(value);
    }

    /// <summary>An expression whose result is a string; an empty expression gives "".</summary>
    public class StringExpression : ExpressionBase
    {
        public StringExpression() { }
        public StringExpression(string expression) : base(expression) { }
        public StringExpression(XmlReader xml) : base(xml) { }

        protected override object EmptyValue => string.Empty;
        /// <summary>
        /// On failure, null rather than "" lets a caller tell it apart from an empty result.
        /// </summary>
        protected override object ErrorValue => null;
        /// <summary>
        /// Dates follow the current culture here, like other formattable values in ToText.
        /// </summary>
        protected override object ConvertResult(object value) => value is DateTime d ? d.ToString(CultureInfo.CurrentCulture) : ToText(value);
    }

    /// <summary>
    /// An expression whose result is an int, rounded as in ToInteger (2.5 gives 2); both empty and
    /// failed expressions give 0.
    /// </summary>
    public class IntegerExpression : ExpressionBase
    {
        public IntegerExpression() { }
        public IntegerExpression(string expression) : base(expression) { }
        public IntegerExpression(XmlReader xml) : base(xml) { }

        protected override object EmptyValue => 0;
        protected override object ErrorValue => 0;
        protected override object ConvertResult(object value) => ToInteger(value);
    }

    /// <summary>
    /// An expression whose result is a double; numeric strings are read as in TryNumber, and both
    /// empty and failed expressions give 0.0.
    /// </summary>
    public class DoubleExpression : ExpressionBase
    {
        public DoubleExpression() { }
        public DoubleExpression(string expression) : base(expression) { }
        public DoubleExpression(XmlReader xml) : base(xml) { }

        protected override object EmptyValue => 0.0;
        protected override object ErrorValue => 0.0;
        protected override object ConvertResult(object value) => ToDouble(value);
    }
}
