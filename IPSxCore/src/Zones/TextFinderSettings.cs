/*
 * Holds bindable settings for locating a text value: regexes for the data itself, for a keyword
 * and for an ending keyword, plus the positions the data may take relative to the keyword. Write
 * and Read turn the settings into XML and back. Copy and Clone reuse that round trip through an
 * in-memory string instead of copying fields. GetCondition and GetEndingCondition turn the
 * settings into expression text, built from MatchRegex calls and edge comparisons joined with &&
 * and ||. In that text Blob names the candidate text and Blob(Keyword) names the matched keyword.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using GalaSoft.MvvmLight;
using IPSxCore.Extensions;

namespace IPSxCore.Zones
{
    public class TextFinderSettings : ViewModelBase
    {
        /// <summary>
        /// These names are inserted literally into the generated expression text. Wrapping Keyword
        /// in Blob(...) refers to the keyword's box instead of the candidate's.
        /// </summary>
        private const string Keyword = "Keyword";
        private const string Blob = "Blob";
        private string _delimiter;

        private ExtractorType _extractorType;
        private bool _isIsDataWholeWordOnly;
        private bool _isIsKeywordWholeWordOnly;

        /// <summary>
        /// Patterns the candidate text itself must match. A blank entry is ignored when conditions
        /// are generated.
        /// </summary>
        public ObservableCollectionEx<TextFinderRegexProperty> DataRegexs { get; }

        /// <summary>
        /// Patterns that the generated condition matches against Blob(Keyword).
        /// </summary>
        public ObservableCollectionEx<TextFinderRegexProperty> KeywordRegexs { get; }

        /// <summary>
        /// Matched against Blob by GetEndingCondition, using the data whole-word setting, not the
        /// keyword one.
        /// </summary>
        public ObservableCollectionEx<TextFinderRegexProperty> EndingKeywordRegexs { get; }

        /// <summary>
        /// A plain list, so adding or removing entries raises no change notification. Its entries
        /// are ORed into one condition.
        /// </summary>
        public List<TextFinderPosition> Positions { get; }

        /// <summary>
        /// True when at least one keyword pattern is non-blank.
        /// </summary>
        public bool IsKeywordRegexs => KeywordRegexs.Any(k => !string.IsNullOrEmpty(k.Regex));

        public string Delimiter
        {
            get => _delimiter;
            set
            {
                _delimiter = value;
                RaisePropertyChanged("Delimiter");
            }
        }

        public ExtractorType ExtractorType
        {
            get => _extractorType;
            set
            {
                _extractorType = value;
                RaisePropertyChanged("ExtractorType");
            }
        }

        /// <summary>
        /// Unlike Delimiter, ExtractorType and the whole-word flags, this setter and the two
        /// MaxNumberWords setters raise PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsMultiValues
        {
            get => _isMultiValues;
            set
            {
                if (_isMultiValues == value) return;

                _isMultiValues = value;
                RaisePropertyChanged("IsMultiValues");
            }
        }

        public bool IsDataWholeWordOnly
        {
            get => _isIsDataWholeWordOnly;
            set
            {
                _isIsDataWholeWordOnly = value;
                RaisePropertyChanged("IsDataWholeWordOnly");
            }
        }

        public bool IsKeywordWholeWordOnly
        {
            get => _isIsKeywordWholeWordOnly;
            set
            {
                _isIsKeywordWholeWordOnly = value;
                RaisePropertyChanged("IsKeywordWholeWordOnly");
            }
        }

        public int MaxNumberWords
        {
            get => _maxNumberWords;
            set
            {
                if (_maxNumberWords == value) return;
                _maxNumberWords = value;
                RaisePropertyChanged("MaxNumberWords");
            }
        }

        public int MaxNumberWordsKeyword
        {
            get => _maxNumberWordsKeyword;
            set
            {
                if (_maxNumberWordsKeyword == value) return;
                _maxNumberWordsKeyword = value;
                RaisePropertyChanged("MaxNumberWordsKeyword");
            }
        }

        private bool _isMultiValues;

        private int _maxNumberWords;
        private int _maxNumberWordsKeyword;

        /// <summary>
        /// Raise IsKeywordRegexs, because its value is derived from the contents of KeywordRegexs
        /// and it has no setter that would notify bindings.
        /// </summary>
        private void KeywordRegexs_ItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args) => RaisePropertyChanged("IsKeywordRegexs");

        private void KeywordRegexs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => RaisePropertyChanged("IsKeywordRegexs");

        /// <summary>
        /// The default empty pattern allows a blank row to be added. Blank entries add nothing to
        /// the generated conditions.
        /// </summary>
        public void AddKeywordRegex(string keywordRegex = "")
        {
            KeywordRegexs.Add(new TextFinderRegexProperty(TextFinderRegexType.Keyword, keywordRegex));
        }

        public void AddEndingKeywordRegex(string keywordRegex = "")
        {
            EndingKeywordRegexs.Add(new TextFinderRegexProperty(TextFinderRegexType.EndKeyword, keywordRegex));
        }

        public void AddDataRegex(string dataRegex = "")
        {
            DataRegexs.Add(new TextFinderRegexProperty(TextFinderRegexType.Data, dataRegex));
        }

        public void RemoveDataRegex(TextFinderRegexProperty textFinderRegexProperty)
        {
            if (DataRegexs.Contains(textFinderRegexProperty))
                DataRegexs.Remove(textFinderRegexProperty);
        }

        public void RemoveKeywrodRegex(TextFinderRegexProperty textFinderRegexProperty)
        {
            if (KeywordRegexs.Contains(textFinderRegexProperty))
                KeywordRegexs.Remove(textFinderRegexProperty);
        }

        public void RemoveEndingKeywordRegex(TextFinderRegexProperty textFinderRegexProperty)
        {
            if (EndingKeywordRegexs.Contains(textFinderRegexProperty))
                EndingKeywordRegexs.Remove(textFinderRegexProperty);
        }

        /// <summary>
        /// Ignores a position that is already present, so each position appears once in the ORed
        /// condition.
        /// </summary>
        public void AddPosition(TextFinderPosition position)
        {
            if (!Positions.Contains(position)) Positions.Add(position);
        }

        public void RemovePosition(TextFinderPosition position)
        {
            if (Positions.Contains(position)) Positions.Remove(position);
        }

        /// <summary>
        /// Serializes other before clearing this instance's collections, so Copy(this) still reads
        /// back its own contents. Scalar properties are overwritten only where other's XML carries
        /// a non-empty attribute, and Read leaves the rest as they were.
        /// </summary>
        public void Copy(TextFinderSettings other)
        {
            var stringBuilder = GetStringBuilder(other);
            DataRegexs.Clear();
            KeywordRegexs.Clear();
            EndingKeywordRegexs.Clear();
            Positions.Clear();
            using (var r = XmlReader.Create(new System.IO.StringReader(stringBuilder.ToString())))
            {
                // MoveToContent places the reader on the outer wrapper element, and Read descends
                // from there into the real settings element.
                r.MoveToContent();
                Read(r);
                r.Close();
            }
        }

        /// <summary>
        /// Wraps other's own TextFinderSettings element in an outer element of the same name. Read,
        /// when started on the wrapper, finds no attributes there and picks them up from the inner
        /// element.
        /// </summary>
        private StringBuilder GetStringBuilder(TextFinderSettings other)
        {
            var stringBuilder = new StringBuilder(1024);
            using (var writer = XmlWriter.Create(stringBuilder))
            {
                writer.WriteStartElement("TextFinderSettings");
                other.Write(writer);
                writer.WriteEndElement();
                writer.Close();
            }

            return stringBuilder;
        }

        public TextFinderSettings Clone()
        {
            // The new instance is filled by Read, so it receives newly constructed regex entries
            // instead of the original's objects.
            var textFindSetting = new TextFinderSettings();
            using (var r = XmlReader.Create(new System.IO.StringReader(GetStringBuilder(this).ToString())))
            {
                r.MoveToContent();
                textFindSetting.Read(r);
                r.Close();
            }

            return textFindSetting;
        }


        /// <summary>
        /// Each entry becomes an empty Regex element that carries the pattern and its type name.
        /// The type attribute, not the list the entry came from, decides which collection ReadRegex
        /// puts it back into.
        /// </summary>
        private void WriteRegex(XmlWriter xml, ObservableCollectionEx<TextFinderRegexProperty> regexs)
        {
            foreach (var keyRegex in regexs)
            {
                xml.WriteStartElement("Regex");
                xml.WriteAttributeString("data", keyRegex.Regex);
                xml.WriteAttributeString("type", keyRegex.Type.ToString());
                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// All three regex lists share one Regexs element and are told apart only by their type
        /// attributes. headerName lets a caller write the settings under another element name.
        /// </summary>
        public void Write(XmlWriter xml, string headerName = "TextFinderSettings")
        {
            xml.WriteStartElement(headerName);
            xml.WriteAttribute("isMultiValues", _isMultiValues.ToString());
            xml.WriteAttribute("isKeywordWholeWordOnly", _isIsKeywordWholeWordOnly.ToString());
            xml.WriteAttribute("isDataWholeWordOnly", _isIsDataWholeWordOnly.ToString());
            xml.WriteAttribute("multiValuesDelimiter", _delimiter);
            xml.WriteAttribute("extractortype", _extractorType);
            xml.WriteAttribute("maxNumberWords", _maxNumberWords.ToString());
            xml.WriteAttribute("maxNumberWordsKeyword", _maxNumberWordsKeyword.ToString());
            xml.WriteStartElement("Regexs");
            WriteRegex(xml, KeywordRegexs);
            WriteRegex(xml, EndingKeywordRegexs);
            WriteRegex(xml, DataRegexs);
            xml.WriteEndElement(); // Regexs
            xml.WriteStartElement("Positions");
            WritePositions(xml);
            xml.WriteEndElement(); // Positions

            xml.WriteEndElement(); // TextFinderSettings
        }

        private void WritePositions(XmlWriter xml)
        {
            foreach (var position in Positions)
            {
                xml.WriteStartElement("Position");
                xml.WriteAttributeString("value", position.ToString());
                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// Starts on the Regexs element and reads forward until the reader returns to that
        /// element's depth, which is its end tag. Nodes not named Regex are skipped. The type is
        /// compared case-insensitively: Data and Keyword go to their own lists, and any other or
        /// missing value goes to EndingKeywordRegexs.
        /// </summary>
        private void ReadRegex(XmlReader xml)
        {
            var depth = xml.Depth;
            do
            {
                if (xml.Name != "Regex")
                    continue;

                var typeStr = xml.GetAttribute("type");
                var type = typeStr?.Equals("Data", StringComparison.InvariantCultureIgnoreCase) == true ? TextFinderRegexType.Data :
                    typeStr?.Equals(Keyword, StringComparison.InvariantCultureIgnoreCase) == true ? TextFinderRegexType.Keyword : TextFinderRegexType.EndKeyword;
                var data = xml.GetAttribute("data");

                switch (type)
                {
                    case TextFinderRegexType.Data:
                        DataRegexs.Add(new TextFinderRegexProperty(type, data));
                        break;
                    case TextFinderRegexType.Keyword:
                        KeywordRegexs.Add(new TextFinderRegexProperty(type, data));
                        break;
                    default:
                        EndingKeywordRegexs.Add(new TextFinderRegexProperty(type, data));
                        break;
                }


            } while (xml.Read() && xml.Depth > depth);
        }

        /// <summary>
        /// Uses the same depth-bounded scan as ReadRegex. The end-element check skips a closing
        /// Position tag if one appears.
        /// </summary>
        private void ReadPositions(XmlReader xml)
        {
            var depth = xml.Depth;
            do
            {
                if (xml.Name != "Position" || xml.NodeType == XmlNodeType.EndElement)
                    continue;

                var data = xml.GetAttribute("value");
                var parse = Enum.TryParse<TextFinderPosition>(data, out var parsedValue);
                Positions.Add(parsedValue);

            } while (xml.Read() && xml.Depth > depth);
        }

        /// <summary>
        /// Visits the current node and all its descendants and applies settings attributes from any
        /// node that carries them. Regexs and Positions children are handed to their readers, which
        /// stop on the child's end tag so the next Read moves past it. A property whose attribute
        /// is missing or empty keeps its value. bool.Parse and int.Parse throw FormatException on
        /// malformed text.
        /// </summary>
        public void Read(XmlReader xml)
        {
            var depth = xml.Depth;
            do
            {
                var name = xml.Name;
                var readProperty = xml.GetAttribute("isMultiValues");
                if (!string.IsNullOrEmpty(readProperty)) IsMultiValues = bool.Parse(readProperty);
                readProperty = xml.GetAttribute("isKeywordWholeWordOnly");
                if (!string.IsNullOrEmpty(readProperty)) IsKeywordWholeWordOnly = bool.Parse(readProperty);
                readProperty = xml.GetAttribute("isDataWholeWordOnly");
                if (!string.IsNullOrEmpty(readProperty)) IsDataWholeWordOnly = bool.Parse(readProperty);
                readProperty = xml.GetAttribute("multiValuesDelimiter");
                if (!string.IsNullOrEmpty(readProperty)) Delimiter = readProperty;
                readProperty = xml.GetAttribute("extractortype");
                // Parsed straight into the field, so unlike the other attributes it raises no
                // PropertyChanged.
                if (!string.IsNullOrEmpty(readProperty)) Enum.TryParse<ExtractorType>(readProperty, out _extractorType);
                readProperty = xml.GetAttribute("maxNumberWords");
                // The keyword limit is read only together with maxNumberWords and falls back to it
                // when absent. For example, a maxNumberWords of 3 on its own sets both limits to
                // 3.
                if (!string.IsNullOrEmpty(readProperty))
                {
                    MaxNumberWords = int.Parse(readProperty);
                    readProperty = xml.GetAttribute("maxNumberWordsKeyword");
                    MaxNumberWordsKeyword = string.IsNullOrEmpty(readProperty) ? MaxNumberWords : int.Parse(readProperty);
                }

                if (xml.NodeType == XmlNodeType.Element)
                {
                    // Empty elements are skipped because the sub-reader would otherwise stop on
                    // the next sibling, and the outer Read call would then step past that sibling
                    // without processing it.
                    if (name.Equals("Regexs") && !xml.IsEmptyElement)
                    {
                        ReadRegex(xml);
                    }

                    if (name.Equals("Positions") && !xml.IsEmptyElement)
                    {
                        ReadPositions(xml);
                    }
                }

            } while (xml.Read() && xml.Depth > depth);
        }

        /// <summary>
        /// Joins the data group, the keyword group and the position group with &amp;&amp;, in that
        /// order. Each group is left out when it has nothing to add, so an empty configuration
        /// gives an empty string. For example, data \d+, keyword Total and position SameLineRight
        /// with no whole-word flags give (MatchRegex(Blob,"\d+")) &amp;&amp;
        /// (MatchRegex(Blob(Keyword),"Total")) &amp;&amp; ((Abs(Blob(Keyword.Bottom) - Blob.Bottom)
        /// &lt;= 7 &amp;&amp; Blob.Left &gt; Blob(Keyword.Right))).
        /// </summary>
        public string GetCondition()
        {
            string conditions = string.Empty;
            conditions = GenerateMatchRegexCondition(conditions, DataRegexs);
            conditions = GenerateMatchRegexCondition(conditions, KeywordRegexs);
            conditions = GeneratePositionConditions(conditions);
            return conditions;
        }
        /// <summary>
        /// Produces only the ending keyword group, or an empty string when no ending pattern is
        /// set.
        /// </summary>
        public string GetEndingCondition()
        {
            string conditions = string.Empty;
            conditions += GenerateMatchRegexCondition(conditions, EndingKeywordRegexs);
            return conditions;
        }

        /// <summary>
        /// Skipped when the single keyword pattern is blank or no position is selected. Otherwise
        /// the test for each position is ORed inside one parenthesized group, which is appended
        /// with &amp;&amp;.
        /// </summary>
        private string GeneratePositionConditions(string baseCondition)
        {
            if (KeywordRegexs.Count == 1 && string.IsNullOrEmpty(KeywordRegexs.FirstOrDefault()?.Regex)) return baseCondition;
            if (!Positions.Any()) return baseCondition;
            if (!string.IsNullOrEmpty(baseCondition)) baseCondition += " && ";
            baseCondition += "(";
            foreach (var position in Positions)
            {
                // The first entry gets no leading ||.
                if (Positions.IndexOf(position) > 0) baseCondition += " || ";
                baseCondition += GeneratePositionCondition(position);
            }
            baseCondition += ")";

            return baseCondition;
        }

        /// <summary>
        /// Blob.X is an edge of the candidate's box and Blob(Keyword.X) is the same edge of the
        /// keyword's box. The alignment and same-line tests allow a difference of up to 7. For
        /// example, with a keyword bottom of 100, a candidate bottom of 105 counts as the same line
        /// and 108 does not.
        /// </summary>
        private string GeneratePositionCondition(TextFinderPosition position)
        {
            string placementForLine = "7";

            switch (position)
            {
                case TextFinderPosition.Above:
                    // Above means the candidate's bottom is less than the keyword's top.
                    return $"({Blob}({Keyword}.Top) > {Blob}.Bottom)";
                case TextFinderPosition.AboveLeft:
                    return $"({Blob}({Keyword}.Top) > {Blob}.Bottom && {Blob}.Left < {Blob}({Keyword}.Left))";
                case TextFinderPosition.AboveAllignedLeft:
                    return $"({Blob}({Keyword}.Top) > {Blob}.Bottom && Abs({Blob}({Keyword}.Left) - {Blob}.Left) <= {placementForLine})";
                case TextFinderPosition.AboveAllignedRight:
                    return $"({Blob}({Keyword}.Top) > {Blob}.Bottom && Abs({Blob}({Keyword}.Right) - {Blob}.Right) <= {placementForLine})";
                case TextFinderPosition.AboveRight:
                    return $"({Blob}({Keyword}.Top) > {Blob}.Bottom && {Blob}({Keyword}.Right) < {Blob}.Right)";
                case TextFinderPosition.SameLineLeft:
                    return $"(Abs({Blob}({Keyword}.Bottom) - {Blob}.Bottom) <= {placementForLine} && {Blob}.Right < {Blob}({Keyword}.Left))";
                case TextFinderPosition.SameLineRight:
                    return $"(Abs({Blob}({Keyword}.Bottom) - {Blob}.Bottom) <= {placementForLine} && {Blob}.Left > {Blob}({Keyword}.Right))";
                case TextFinderPosition.BelowLeft:
                    return $"({Blob}.Top > {Blob}({Keyword}.Bottom) && {Blob}.Left < {Blob}({Keyword}.Left))";
                case TextFinderPosition.BelowAllignedLeft:
                    return $"({Blob}.Top > {Blob}({Keyword}.Bottom) && Abs({Blob}.Left - {Blob}({Keyword}.Left)) <= {placementForLine})";
                case TextFinderPosition.BelowAllignedRight:
                    return $"({Blob}.Top > {Blob}({Keyword}.Bottom) && Abs({Blob}.Right - {Blob}({Keyword}.Right)) <= {placementForLine})";
                case TextFinderPosition.BelowRight:
                    return $"({Blob}.Top > {Blob}({Keyword}.Bottom) && {Blob}.Right > {Blob}({Keyword}.Right))";
                case TextFinderPosition.Below:
                    return $"({Blob}.Top > {Blob}({Keyword}.Bottom))";
                // Left and Right compare only horizontal edges and place no vertical limit.
                case TextFinderPosition.Left:
                    return $"({Blob}.Left < {Blob}({Keyword}.Right))";
                case TextFinderPosition.Right:
                    return $"({Blob}.Left > {Blob}({Keyword}.Right))";
                default:
                    // Any value without a case throws.
                    throw new ArgumentOutOfRangeException(nameof(position), position, null);
            }
        }


        /// <summary>
        /// Returns baseCondition unchanged when the list is empty or every pattern is blank.
        /// Otherwise it appends one parenthesized group in which each non-blank pattern becomes a
        /// MatchRegex call, joined with ||. The data and ending lists match against Blob and get ^
        /// and $ when IsDataWholeWordOnly is set. The keyword list matches against Blob(Keyword)
        /// and follows IsKeywordWholeWordOnly. For example, data patterns a and b with the data
        /// flag set give (MatchRegex(Blob,"^a$") || MatchRegex(Blob,"^b$")).
        /// </summary>
        private string GenerateMatchRegexCondition(string baseCondition, ObservableCollectionEx<TextFinderRegexProperty> regexs)
        {
            if (regexs.Count == 0 || regexs.Count(x => string.IsNullOrEmpty(x.Regex)) == regexs.Count)
                return baseCondition;
            if (!string.IsNullOrEmpty(baseCondition)) baseCondition += " && ";
            baseCondition += "(";
            var dataPrefix = "";
            var dataSuffix = "";
            var keywordPrefix = "";
            var keywordSuffix = "";
            if (IsDataWholeWordOnly)
            {
                dataPrefix = "^";
                dataSuffix = "$";
            }
            if (IsKeywordWholeWordOnly)
            {
                keywordPrefix = "^";
                keywordSuffix = "$";
            }

            // A reference comparison decides which list was passed in.
            var isDataList = regexs == DataRegexs || regexs == EndingKeywordRegexs;

            foreach (var keyRegex in regexs)
            {
                if (!string.IsNullOrEmpty(keyRegex.Regex))
                {
                    var target = isDataList ? Blob : $"{Blob}({Keyword})";
                    // No operator is used right after the opening parenthesis, so the first
                    // pattern has no leading ||.
                    baseCondition = AddCondition(baseCondition,
                        $"MatchRegex({target},\"{(isDataList ? dataPrefix : keywordPrefix)}{keyRegex.Regex}{(isDataList ? dataSuffix : keywordSuffix)}\")",
                        baseCondition.EndsWith("(") ? "" : "||");
                }
            }

            return baseCondition += ")";
        }


        /// <summary>
        /// With no operator, the condition is appended directly to input. Otherwise input, operator
        /// and condition are joined with single spaces.
        /// </summary>
        private string AddCondition(string input, string newCondition, string operation = null)
        {

            if (string.IsNullOrEmpty(operation)) return input + newCondition;
            return $"{input} {operation} {newCondition}";
        }


    }

}
