/*
 * Models one zone of a page: its kind byte, its rectangle in 1/100 inch, its OCR, barcode and
 * text-finder settings, and what the last read found. A read goes through RefreshStatusDuringRead,
 * which clears old results, keeps the page and calls GetValue. GetValue converts the rectangle to
 * page pixels, then either takes the intersecting barcodes through Update or gathers the
 * intersecting words line by line, keeping the lowest confidence and the box around them. One
 * static cancellation source, shared by all zones, lets TryCancelGetValue stop text gathering, and
 * ClearGetValueCancellationTokenSource installs a fresh one. Zones persist as a "zone" XML element
 * written by Write and read by Read, and Clone round-trips through that same XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Media;
using System.Xml;
using IDRSNET;
using IdrsZone;
using IdrsPage;
using IdrsRect;
using IPSxCore.Expression;
using IPSxCore.Extensions;
using IPSxCore.Zones;

namespace IPSxCore
{
    /// <summary>
    /// A zone of a page to read: its kind (the index of ZoneNames: text, graphic, table, barcode,
    /// hand print, patch...), its rectangle in 1/100 inch (or anywhere on the page), how it is
    /// read, and what the last read found (value, detected rectangle, barcode, patch,
    /// orientation, confidence).
    /// </summary>
    public class Zone : HierarchicalData, IDisposable
    {
        /// <summary>
        /// Values of Type tested by IsText, IsPatch, IsBarcodeOrPatch and IsCheckMark; hand print
        /// counts as text, and both check mark kinds count as check marks.
        /// </summary>
        private const byte TextType = 0;
        private const byte BarcodeType = 3;
        private const byte HandPrintType = 4;
        private const byte PatchType = 5;
        private const byte CheckMarkType = 8;
        private const byte CheckMarkGroupType = 9;

        /// <summary>
        /// Shared by every zone and checked by GetValue between text lines; while it is null,
        /// GetValue never stops early.
        /// </summary>
        private static CancellationTokenSource _getValueCancellation;

        private IpsRect _boundingRect = new IpsRect();
        private string _value;
        private bool _isRead;
        private bool _isDeleted;
        private bool _isReading;
        /// <summary>
        /// Set by RefreshStatusDuringRead; GetValue reads from the page only while this is set, and
        /// ClearValue and Dispose drop it.
        /// </summary>
        private CPage _page;

        /// <summary>
        /// The zone the user draws to try reading settings before adding a zone.
        /// </summary>
        public static Zone Temporary { get; set; }

        public Zone()
        {
            DisplayName = string.Empty;
        }

        /// <summary>
        /// With a null reader the zone keeps the defaults of the parameterless constructor; Parent
        /// is assigned after Read, only when one is given.
        /// </summary>
        public Zone(XmlReader xml, IHierarchicalData parent = null) : this()
        {
            if (xml != null)
                Read(xml);
            if (parent != null)
                Parent = parent;
        }

        #region Kind

        public byte Type { get; set; }

        public string TypeName => ZoneNames.GetName(Type);

        public bool IsText => Type == TextType || Type == HandPrintType;

        public bool IsPatch => Type == PatchType;

        public bool IsBarcodeOrPatch => Type == BarcodeType || Type == PatchType;

        public bool IsCheckMark => Type == CheckMarkType || Type == CheckMarkGroupType;

        /// <summary>
        /// The value is searched by keywords and patterns instead of being read at a place.
        /// </summary>
        public bool IsTextFinder => TextFinderSettings != null && (TextFinderSettings.IsKeywordRegexs || TextFinderSettings.DataRegexs.Any(r => !string.IsNullOrEmpty(r.Regex)));

        public OcrSettings OcrSettings { get; set; } = new OcrSettings();

        public BcrSettings BcrSettings { get; set; } = new BcrSettings();

        public TextFinderSettings TextFinderSettings { get; set; }

        /// <summary>
        /// Condition over other zones the value must meet.
        /// </summary>
        public BooleanExpression CombinedCondition { get; set; }

        /// <summary>
        /// How many expressions of the project read the zone's variable.
        /// </summary>
        public int ReferenceCount { get; set; }

        /// <summary>
        /// Does nothing when the zone has no condition.
        /// </summary>
        public void EvaluateCombinedCondition() => CombinedCondition?.Parse();

        #endregion

        #region Place

        /// <summary>
        /// The rectangle in 1/100 inch.
        /// </summary>
        public IpsRect BoundingRect
        {
            get => _boundingRect;
            set
            {
                // Null is replaced by an empty rectangle, so Left, Width and the XML writer never
                // meet a null rectangle.
                _boundingRect = value ?? new IpsRect();
                OnPropertyChanged(nameof(BoundingRect));
            }
        }

        public bool IsAnywhere { get; set; }

        public int Left => _boundingRect.Left;
        public int Top => _boundingRect.Top;
        public int Right => _boundingRect.Right;
        public int Bottom => _boundingRect.Bottom;
        /// <summary>
        /// Same unit as BoundingRect: Left 100 and Right 350 give 250, that is 2.5 inches.
        /// </summary>
        public int Width => _boundingRect.Right - _boundingRect.Left;
        public int Height => _boundingRect.Bottom - _boundingRect.Top;

        public bool ContainPoint(int x, int y, int offset) => _boundingRect.Contains(x, y, offset);

        /// <summary>
        /// Gives -1 when the zone has no parent or the parent has no children list.
        /// </summary>
        public int Index => Parent?.Children?.IndexOf(this) ?? -1;

        #endregion

        #region State

        /// <summary>
        /// Drawn by the user (false: found by the page analysis).
        /// </summary>
        public bool IsDefined { get; set; } = true;

        public bool IsTemporary { get; set; }

        public bool IsDeleted => _isDeleted;

        /// <summary>
        /// Nothing in this class clears the flag again.
        /// </summary>
        public void MarkAsDeleted()
        {
            _isDeleted = true;
            OnPropertyChanged(nameof(IsDeleted));
        }

        public bool IsHidden { get; set; }

        public bool IsEditing { get; set; }

        public bool IsRefreshing { get; private set; }

        /// <summary>
        /// Being read in the background.
        /// </summary>
        public bool IsReading
        {
            get => _isReading;
            set
            {
                // Unchanged values raise no notification.
                if (_isReading == value) return;
                _isReading = value;
                OnPropertyChanged(nameof(IsReading));
            }
        }

        public bool IsRead() => _isRead;

        public override bool IsMovable => true;

        #endregion

        #region Results

        /// <summary>
        /// Mirrors _isRead, which the Value setter sets even when the value assigned is null.
        /// </summary>
        public bool HasValue => _isRead;

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                _isRead = true;
                OnPropertyChanged(nameof(Value));
            }
        }

        public IpsRect DetectedRect { get; private set; }

        public IpsRect DetectedKeyword { get; private set; }

        public IDRSNET.BarcodeType DetectedBarcode { get; private set; }

        public IdrsPatch.Patch DetectedPatch { get; private set; }

        public int DetectedOrientation { get; private set; }

        public int Confidence { get; private set; } = 100;

        /// <summary>
        /// Variables the read found beside the value.
        /// </summary>
        public VariableCollection Variables { get; } = new VariableCollection();

        /// <summary>
        /// Returns the zone to the unread state: confidence back to 100, patch to Type_None, and
        /// without a page GetValue returns the stored value, now null. Only Value is notified.
        /// </summary>
        public void ClearValue()
        {
            _value = null;
            _isRead = false;
            _page = null;
            DetectedRect = null;
            DetectedKeyword = null;
            DetectedBarcode = default(IDRSNET.BarcodeType);
            DetectedPatch = IdrsPatch.Patch.Type_None;
            DetectedOrientation = 0;
            Confidence = 100;
            Variables.Clear();
            OnPropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Takes the barcode found in the zone (the first one the settings accept).
        /// </summary>
        public void Update(List<CBarcode> barcodes)
        {
            // Takes the first barcode the settings accept (any, when there are no settings); if
            // none matches it still falls back to the first barcode, so any non-empty list yields
            // one. A null or empty list leaves the results unchanged.
            var barcode = barcodes?.FirstOrDefault(b => BcrSettings == null || BcrSettings.IsMatching(b)) ?? barcodes?.FirstOrDefault();
            if (barcode == null)
                return;
            // Value is assigned last, so listeners of Value already see the detected type,
            // orientation, confidence and rectangle.
            DetectedBarcode = barcode.BarcodeType;
            DetectedOrientation = (int)barcode.Orientation;
            Confidence = (int)barcode.Confidence;
            DetectedRect = barcode.BoundingBox.ToIps();
            Value = barcode.Value;
        }

        /// <summary>
        /// The page was read: what lies in the zone is taken from it. A zone the page has nothing
        /// in stays unread (no value).
        /// </summary>
        public void RefreshStatusDuringRead(CPage page)
        {
            // Results of the previous page are cleared first; with a null page nothing is read.
            ClearValue();
            _page = page;
            if (page != null)
                GetValue(Variables);
            // The zone counts as read only if something was located: Update sets DetectedRect for
            // barcodes, the text path sets it to the box around the words, and a page with nothing
            // in the zone leaves it null.
            _isRead = DetectedRect != null;
            RefreshStatus();
        }

        public void RefreshStatus()
        {
            // Set while the three notifications run so handlers can tell a refresh from a real
            // change; the finally resets it even if a handler throws.
            IsRefreshing = true;
            try
            {
                OnPropertyChanged("Status");
                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(IsReading));
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        public static void TryCancelGetValue()
        {
            try
            {
                // A source already disposed by ClearGetValueCancellationTokenSource throws here;
                // that exception is swallowed so cancelling never fails for that reason.
                _getValueCancellation?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public static void ClearGetValueCancellationTokenSource()
        {
            // A new source also undoes an earlier Cancel, so a new round of reads starts
            // uncancelled.
            _getValueCancellation?.Dispose();
            _getValueCancellation = new CancellationTokenSource();
        }

        /// <summary>
        /// The value of the zone from the read page: the barcode or patch found in it, or the text
        /// of the words inside its rectangle, line by line.
        /// </summary>
        public string GetValue(VariableCollection variables)
        {
            // Without a page the value last stored is returned unchanged.
            var page = _page;
            if (page == null)
                return _value;
            var resolution = (int)page.Resolution;
            // An anywhere zone gets a null area, which lets every barcode and word match;
            // otherwise the rectangle is turned into pixels to match the page's pixel boxes.
            var area = IsAnywhere ? null : ToPixels(_boundingRect, resolution);
            if (IsBarcodeOrPatch)
            {
                var barcodes = page.PageContent.Metadata.Barcodes
                    .Where(b => area == null || area.Intersect(b.BoundingBox.ToIps()))
                    .ToList();
                if (barcodes.Count == 0)
                    return null;
                Update(barcodes);
                // The patch kind is parsed from the first intersecting barcode, not necessarily
                // the one Update chose; text that does not parse leaves DetectedPatch as it was.
                if (IsPatch && Enum.TryParse(barcodes[0].Value, out IdrsPatch.Patch patch))
                    DetectedPatch = patch;
                return _value;
            }
            var text = new StringBuilder();
            var confidence = 100;
            IpsRect found = null;
            // Zones are walked in page order and lines within paragraphs; a word is kept whole if
            // any of its characters' boxes meets the area.
            foreach (var zone in page.PageContent.GetZonesInOrder().OfType<CPageZoneText>())
                foreach (var line in zone.ParagraphsGroups.SelectMany(g => g.Paragraphs).SelectMany(p => p.TextLines))
                {
                    var words = line.Words
                        .Where(w => area == null || w.TextElements.Any(e => area.Intersect(e.BoundingPolygon.BoundingBox.ToIps())))
                        .ToList();
                    if (words.Count == 0)
                        continue;
                    // Checked only for lines that have kept words; returning null here leaves
                    // Confidence and DetectedRect untouched.
                    if (_getValueCancellation != null && _getValueCancellation.IsCancellationRequested)
                        return null;
                    // Lines are joined by a newline, words by a space and characters of a word
                    // with nothing: lines "Total 12" and "EUR" give "Total 12", newline, "EUR".
                    if (text.Length > 0)
                        text.AppendLine();
                    text.Append(string.Join(" ", words.Select(w => string.Concat(w.TextElements.Select(e => e.TextValue)))));
                    foreach (var element in words.SelectMany(w => w.TextElements))
                    {
                        // The lowest confidence of any kept character, starting from 100; no words
                        // leaves 100.
                        confidence = Math.Min(confidence, (int)element.OcrConfidence);
                        var box = element.BoundingPolygon.BoundingBox.ToIps();
                        // Union of the character boxes; IpsRect takes top, left, bottom, right.
                        // Found (10,20,30,40) and box (5,25,35,38) give (5,20,35,40).
                        found = found == null ? box : new IpsRect(Math.Min(found.Top, box.Top), Math.Min(found.Left, box.Left), Math.Max(found.Bottom, box.Bottom), Math.Max(found.Right, box.Right));
                    }
                }
            Confidence = confidence;
            DetectedRect = found;
            return text.ToString();
        }

        private static IpsRect ToPixels(IpsRect rect, int resolution)
        {
            if (resolution <= 0)
                return rect;
            // Centi-inches times dots per inch over 100: Left 150 at 300 dpi gives 450 pixels,
            // truncated by integer division. A resolution of zero or less returns the rectangle
            // unchanged.
            return new IpsRect(rect.Top * resolution / 100, rect.Left * resolution / 100, rect.Bottom * resolution / 100, rect.Right * resolution / 100);
        }

        #endregion

        #region Creation

        public static Zone CreateFrom(CPageZone pageZone, int resolution, string name)
        {
            if (pageZone == null)
                return null;
            // The analysis box is in pixels and is converted so it matches the 1/100 inch unit of
            // BoundingRect; IsDefined false marks it as found by the analysis.
            var rect = pageZone.BoundingPolygon.BoundingBox.ToIps();
            rect.ConvertToCentiInch(resolution);
            return new Zone { DisplayName = name, Type = (byte)pageZone.ZoneType, BoundingRect = rect, IsDefined = false };
        }

        public static Zone CreateFrom(CBarcode barcode, int resolution, string name)
        {
            if (barcode == null)
                return null;
            var rect = barcode.BoundingBox.ToIps();
            rect.ConvertToCentiInch(resolution);
            var zone = new Zone { DisplayName = name, Type = BarcodeType, BoundingRect = rect, IsDefined = false };
            // The barcode settings are seeded with the symbology that was detected.
            zone.BcrSettings = new BcrSettings(barcode.BarcodeType);
            return zone;
        }

        /// <summary>
        /// The zone found by the analysis becomes one of the project's zones.
        /// </summary>
        public void AddToProject()
        {
            IsTemporary = false;
            IsDefined = true;
        }

        /// <summary>
        /// Names the zone by the first free default name of its collection.
        /// </summary>
        public void GenerateName()
        {
            if (Parent is ZoneCollection zones)
                DisplayName = zones.GetDefaultName();
        }

        /// <summary>
        /// Names the zone <paramref name="prefix"/> with the first number no other child of
        /// <paramref name="parent"/> has.
        /// </summary>
        public void GenerateName(string prefix, IHierarchicalData parent)
        {
            // Names compare case-insensitively and the zone itself is left out, so it can keep its
            // own number; with Zone1 and zone2 taken, prefix "Zone" gives Zone3. With no parent
            // the name is the prefix followed by 1.
            var names = new HashSet<string>(
                (parent?.Children?.OfType<IHierarchicalData>() ?? Enumerable.Empty<IHierarchicalData>())
                    .Where(d => d != this).Select(d => d.DisplayName ?? string.Empty),
                StringComparer.InvariantCultureIgnoreCase);
            for (var i = 1; ; i++)
            {
                var name = prefix + i;
                if (names.Contains(name))
                    continue;
                DisplayName = name;
                return;
            }
        }

        public void CopyCheckmarkSettings(Zone other)
        {
            // Copies only the OCR settings, and only between two distinct zones of the check mark
            // kinds.
            if (other == null || other == this || !IsCheckMark || !other.IsCheckMark)
                return;
            OcrSettings.Copy(other.OcrSettings);
        }

        /// <summary>
        /// Puts the zone (its XML) on the clipboard.
        /// </summary>
        public void CopyToClipBoard()
        {
            // Order -1 writes no order attribute.
            var text = new StringBuilder();
            using (var xml = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                Write(xml, -1, true);
            System.Windows.Clipboard.SetText(text.ToString());
        }

        public override object Clone()
        {
            // The copy holds only what Write persists: Value, detected results, Variables and
            // Parent are not carried over, and BcrSettings only for barcode or patch zones.
            // MoveToContent puts the reader on the zone element before Read.
            var text = new StringBuilder();
            using (var xml = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                Write(xml, -1, true);
            using (var reader = XmlReader.Create(new System.IO.StringReader(text.ToString())))
            {
                reader.MoveToContent();
                return new Zone(reader);
            }
        }

        public void Dispose()
        {
            // Only the page reference is dropped.
            _page = null;
        }

        #endregion

        #region XML

        private void Read(XmlReader xml)
        {
            // The type attribute is accepted as a name ZoneNames knows or as a number; if neither
            // parses, Type keeps its default.
            DisplayName = xml.GetAttribute("name") ?? string.Empty;
            if (ZoneNames.TryParse(xml.GetAttribute("type"), out var type) || byte.TryParse(xml.GetAttribute("type"), out type))
                Type = type;
            var rect = xml.GetAttribute("rect");
            if (!string.IsNullOrEmpty(rect))
            {
                // The attribute holds left,top,right,bottom and IpsRect takes
                // top,left,bottom,right, hence the reordering. A count other than four is ignored,
                // while a non-number makes int.Parse throw.
                var values = rect.Split(',').Select(v => int.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                if (values.Length == 4)
                    _boundingRect = new IpsRect(values[1], values[0], values[3], values[2]);
            }
            IsAnywhere = bool.TryParse(xml.GetAttribute("anywhere"), out var anywhere) && anywhere;
            // defined is true when missing or unparseable; anywhere and hidden default to false.
            IsDefined = !bool.TryParse(xml.GetAttribute("defined"), out var defined) || defined;
            IsHidden = bool.TryParse(xml.GetAttribute("hidden"), out var hidden) && hidden;
            var condition = xml.GetAttribute("condition");
            if (!string.IsNullOrEmpty(condition))
                CombinedCondition = new BooleanExpression(condition);
            // Child elements are read until the depth falls back to the zone element's own depth;
            // unknown children are skipped.
            if (xml.IsEmptyElement)
                return;
            var depth = xml.Depth;
            while (xml.Read() && xml.Depth > depth)
            {
                if (xml.NodeType != XmlNodeType.Element)
                    continue;
                switch (xml.Name)
                {
                    case "Ocr":
                        // Each settings object is replaced by a new one filled from its child
                        // element.
                        OcrSettings = new OcrSettings();
                        OcrSettings.Read(xml);
                        break;
                    case "Bcr":
                        BcrSettings = new BcrSettings();
                        BcrSettings.Read(xml);
                        break;
                    case "TextFinderSettings":
                        TextFinderSettings = new TextFinderSettings();
                        TextFinderSettings.Read(xml);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the zone element: its kind, name, rectangle (left,top,right,bottom), state, then
        /// its reading settings.
        /// </summary>
        public void Write(XmlWriter xml, int order, bool isTemporary)
        {
            xml.WriteStartElement("zone");
            xml.WriteAttributeString("name", DisplayName ?? string.Empty);
            xml.WriteAttributeString("type", Type.ToString(CultureInfo.InvariantCulture));
            // Order is written only when it is zero or more.
            if (order >= 0)
                xml.WriteAttributeString("order", order.ToString(CultureInfo.InvariantCulture));
            // Same left,top,right,bottom order that Read expects.
            xml.WriteAttributeString("rect", string.Join(",", new[] { _boundingRect.Left, _boundingRect.Top, _boundingRect.Right, _boundingRect.Bottom }.Select(v => v.ToString(CultureInfo.InvariantCulture))));
            if (IsAnywhere)
                xml.WriteAttributeString("anywhere", bool.TrueString);
            if (!IsDefined)
                xml.WriteAttributeString("defined", bool.FalseString);
            if (IsHidden)
                xml.WriteAttributeString("hidden", bool.TrueString);
            if (!string.IsNullOrEmpty(CombinedCondition?.Expression))
                xml.WriteAttributeString("condition", CombinedCondition.Expression);
            if (OcrSettings != null)
            {
                xml.WriteStartElement("Ocr");
                OcrSettings.Write(xml);
                xml.WriteEndElement();
            }
            // Written only for barcode and patch zones, so other kinds get default barcode
            // settings when read back.
            if (BcrSettings != null && IsBarcodeOrPatch)
            {
                xml.WriteStartElement("Bcr");
                BcrSettings.Write(xml);
                xml.WriteEndElement();
            }
            // TextFinderSettings writes its own element when it is set.
            TextFinderSettings?.Write(xml);
            xml.WriteEndElement();
        }

        #endregion
    }
}
