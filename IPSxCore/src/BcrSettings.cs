/*
 * Holds the options for one barcode recognition pass: the accepted barcode types, patchcode
 * options, length and height limits, scan directions and a work depth. Setters raise a change
 * notification only when the value differs. Threshold always notifies. Patch always replaces the
 * type list with a single PATCHCODE entry. GetContext turns these settings into an IDRSNET
 * CBarcodeContext. Write emits only non-default values as XML attributes and then the child types.
 * Read applies what it reads through SetAttribute, so the attribute names in Write and
 * SetAttribute must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using IDRSNET;
using IPSxCore.Barcodes;
using IdrsPatch;

namespace IPSxCore {
	public sealed class BcrSettings : RecognitionSettings {
		/// <summary>
		/// Shared by the field initializer, IsDefaultAdvanced and SetDefault, so changing it moves
		/// all three together.
		/// </summary>
		const int DefaultMinLength = 1;

		private int _threshold;
		public int Threshold {
			get {
				return _threshold;
			}
			// Unlike the other setters, this one notifies even when the value is unchanged; Write
			// emits it only when it is positive.
			set {
				_threshold = value;
				OnPropertyChanged(nameof(Threshold));
			}
		}

		private List<AdvancedBarcodeType> _types;
		/// <summary>
		/// Created on first access, so callers never get null; an empty list means no type
		/// restriction, as IsMatching and IsDefault treat it.
		/// </summary>
		public List<AdvancedBarcodeType> Types { get => _types ?? (_types = new List<AdvancedBarcodeType>()); }
		
		/// <summary>
		/// Copies the list while holding a lock on it, so the returned list can be enumerated or
		/// changed without touching Types.
		/// </summary>
		public List<AdvancedBarcodeType> GetTypes() {
			List<AdvancedBarcodeType> ret = new List<AdvancedBarcodeType>();
			lock (_types){
				ret.AddRange(_types);
			}
			
			return ret;
		}
		#region Advanced Properties
		private Patch _patch = Patch.Type_Auto;
		private Location _patchLocation = Location.Any;

		/// <summary>
		/// 0x0f sets the low four bits; IsDefaultAdvanced, SetDefault and Write all treat this
		/// value as the default.
		/// </summary>
		private byte _directions = 0x0f;
		private bool _partialDetection = false;
		private int _minLength = DefaultMinLength;

		/// <summary>
		/// The same 1000000 default is repeated in IsDefaultAdvanced, SetDefault and Write, so all
		/// four must change together.
		/// </summary>
		private int _maxLength = 1000000;

		private int _minHeight = 0;
		private int _maxHeight = 0;
		private bool _slantedDetection = false;
		private int _workDepth = 100;

		#endregion
		public BcrSettings() {
			SetDefault();
		}
		/// <summary>
		/// Unlike the parameterless constructor, this skips SetDefault, so every other option keeps
		/// its field initializer: for example, Patch stays Type_Auto here but is Type_None after
		/// SetDefault.
		/// </summary>
		public BcrSettings(BarcodeType barcodeType) {
			SetType(barcodeType);
		}
		public void SetType(BarcodeType barcodeType) {
			Types.Clear();
			// FirstOrDefault yields null when no known entry has this BarcodeType, and that null
			// is still added.
			Types.Add(AdvancedBarcodeTypes.Types.FirstOrDefault(t => t.BarcodeType == barcodeType));
		}
		public override bool Equals(object obj) {
			return Equals(this, obj as BcrSettings);
		}
		/// <summary>
		/// Only the first type's Id is mixed with PatchLocation: with types [QR, EAN_13] the hash
		/// comes from QR alone, and an empty list falls back to PatchLocation.
		/// </summary>
		public override int GetHashCode() {
			if (Types.Count < 1)
				return (int)PatchLocation;
			return (int)Types[0].Id ^ (int)PatchLocation;
		}
		/// <summary>
		/// Type lists match when every type on either side appears on the other with the same Id and
		/// Engine; the check ignores duplicates. Threshold is not compared.
		/// </summary>
		public static bool Equals(BcrSettings left, BcrSettings right) {
			// Checking TrueForAll in both directions makes the comparison order-insensitive, so
			// [A, B] equals [B, A]. A null on either side gives false unless the first comparison
			// already matched.
			return left == right
				   || !ReferenceEquals(left, null)
				   && !ReferenceEquals(right, null)
				   && left.Types.TrueForAll(l => right.Types.Any(r => r.Id == l.Id && r.Engine == l.Engine))
				   && right.Types.TrueForAll(r => left.Types.Any(l => l.Id == r.Id && l.Engine == r.Engine))
				   && left.IsDetectingOrientation == right.IsDetectingOrientation
				   && left._patch == right._patch
				   && left._patchLocation == right._patchLocation
				   && left._directions == right._directions
				   && left._partialDetection == right._partialDetection
				   && left._minLength == right._minLength
				   && left._maxLength == right._maxLength
				   && left._minHeight == right._minHeight
				   && left._maxHeight == right._maxHeight
				   && left._slantedDetection == right._slantedDetection
				   && left._workDepth == right._workDepth;
		}

		/// <summary>
		/// Covers the group that GetContext tests before sending length limits; when this returns
		/// false, MinLength and MaxLength go to the engine.
		/// </summary>
		public bool IsDefaultAdvanced() {
			return Directions == 0x0f
				   && !PartialDetection
				   && MinLength == DefaultMinLength
				   && MaxLength == 1000000;
		}

		/// <summary>
		/// Patch, PatchLocation and Threshold are not checked, so an object with only a patch
		/// location or threshold set still counts as default.
		/// </summary>
		public bool IsDefault() {
			return Types.Count < 1
				   && !IsPatch
				   && !IsDetectingOrientation
				   && IsDefaultAdvanced()
				   && MinHeight == 0
				   && MaxHeight == 0
				   && !SlantedDetection
				   && WorkDepth == 100;
		}
		
		/// <summary>
		/// Notifies about Primary without changing anything, for use after Types was edited
		/// directly, because List&lt;T&gt; raises no notifications itself.
		/// </summary>
		public void Refresh() {
			OnPropertyChanged(nameof(Primary));
		}

		/// <summary>
		/// Returns the primary type (the default type).
		/// </summary>
		public AdvancedBarcodeType Primary {
			get {
				return Types.Count > 0 ? Types[0] : null;
			}
			// Replaces the whole list with this one value and sends no change notification.
			set {
				Types.Clear();
				Types.Add(value);
			}
		}
		/// <summary>
		/// Each IsMatching overload returns true for an empty list, meaning any type is accepted;
		/// otherwise it looks for one entry with the given key.
		/// </summary>
		public bool IsMatching(int idrsType) {
			return Types.Count < 1 || Types.Any(type => type.Id == idrsType);
		}

		public bool IsMatching(Symbology symbology) {
			return Types.Count < 1 || Types.Any(type => type.Symbology == symbology);
		}
		/// <summary>
		/// 
		/// Returns the status from types 
		/// <list type="bullet">
		/// <item>
		/// <description>true - if the types list is empty (aka: no limitation) </description>
		/// </item> 
		/// <item>
		/// <description>true - if the type Id matches with <paramref name="barcodeType"/> </description>
		/// </item> 
		/// </list>
		/// 
		/// 
		/// </summary>
		/// <param name="barcodeType"> type to be tested to a matching</param>
		public bool IsMatching(BarcodeType barcodeType) {
			return Types.Count < 1 || Types.Any(type => type.BarcodeType == barcodeType);
		}
		/// <summary>
		/// Returns the status from types
		/// <list type="bullet">
		/// <item>
		/// <description>false - if <paramref name="barcodeZone"/> passed is <see langword="null"/></description>
		/// </item>
		/// <item>
		/// <description>The result from <see cref="IsMatching(BarcodeType)"/> </description>
		/// </item> 
		/// </list>
		/// </summary>
		public bool IsMatching(CBarcode barcodeZone) {
			return !(barcodeZone is null) && IsMatching(barcodeZone.BarcodeType);
		}
		public bool IsPatch {
			// Only the first entry decides, so a PATCHCODE listed second does not make this true.
			get => Types.Count > 0 && Types[0].BarcodeType == BarcodeType.BARCODE_TYPE_PATCHCODE;
		}
		/// <summary>
		/// Gets or sets patch type.
		/// </summary>
		public Patch Patch {
			get {
				return _patch;
			}
			set {
				if (value != _patch) {
					_patch = value;
					OnPropertyChanged(nameof(Patch));
				}

				// Runs even when the value is unchanged, so any assignment to Patch leaves exactly
				// one PATCHCODE entry and drops every other type.
				Types.Clear();
				Types.Add(new AdvancedBarcodeType(SymbologyGroup.None, "PATCHCODE", BarcodeType.BARCODE_TYPE_PATCHCODE));
			}
		}

		/// <summary>
		/// Gets or sets patch location.
		/// </summary>
		public Location PatchLocation {
			get {
				return _patchLocation;
			}
			set {
				if (value == _patchLocation)
					return;

				_patchLocation = value;
				OnPropertyChanged(nameof(PatchLocation));
			}
		}
		/// <summary>
		/// Gets or sets barcode directions.
		/// </summary>
		public byte Directions {
			get {
				return _directions;
			}
			set {
				if (value == _directions)
					return;

				_directions = value;
				OnPropertyChanged(nameof(Directions));
			}
		}
		/// <summary>
		/// Gets or sets detection mode.
		/// </summary>
		public bool PartialDetection {
			get {
				return _partialDetection;
			}
			set {
				if (value == _partialDetection)
					return;

				_partialDetection = value;
				OnPropertyChanged(nameof(PartialDetection));
			}
		}
		/// <summary>
		/// Gets or sets minimum barcode length (for patchcodes read strips).
		/// </summary>
		public int MinLength {
			get {
				return _minLength;
			}
			set {
				if (value == _minLength)
					return;

				_minLength = value;
				OnPropertyChanged(nameof(MinLength));
			}
		}
		/// <summary>
		/// Gets or sets maximum barcode length (for patchcodes read strips).
		/// </summary>
		public int MaxLength {
			get {
				return _maxLength;
			}
			set {
				if (value == _maxLength)
					return;

				_maxLength = value;
				OnPropertyChanged(nameof(MaxLength));
			}
		}
		/// <summary>
		/// Gets or sets minimum strip height (reserved for future extension).
		/// </summary>
		public int MinHeight {
			get {
				return _minHeight;
			}
			set {
				if (value == _minHeight)
					return;

				_minHeight = value;
				OnPropertyChanged(nameof(MinHeight));
			}
		}
		/// <summary>
		/// Gets or sets maximum strip height (reserved for future extension).
		/// </summary>
		public int MaxHeight {
			get {
				return _maxHeight;
			}
			set {
				if (value == _maxHeight)
					return;

				_maxHeight = value;
				OnPropertyChanged(nameof(MaxHeight));
			}
		}
		/// <summary>
		/// Gets or sets slanted detection (slanted patchcodes detection and reading).
		/// </summary>
		public bool SlantedDetection {
			get {
				return _slantedDetection;
			}
			set {
				if (value == _slantedDetection)
					return;

				_slantedDetection = value;
				OnPropertyChanged(nameof(SlantedDetection));
			}
		}

		/// <summary>
		/// Gets or sets workdepth (patchcodes minimum void width).
		/// </summary>
		public int WorkDepth {
			get {
				return _workDepth;
			}
			set {
				if (value == _workDepth)
					return;

				_workDepth = value;
				OnPropertyChanged(nameof(WorkDepth));
			}
		}

		/// <summary>
		/// Buckets WorkDepth by upper bounds: 45 is under 60, so it gives Workdepth_60, and 100 or
		/// more gives Workdepth_150. The setter stores the lower bound of each bucket; for example,
		/// Workdepth_60 sets 20, which reads back as Workdepth_60 again.
		/// </summary>
		public Workdepth IdrsWorkdepth {
			get {
				if (_workDepth < 10)
					return Workdepth.Workdepth_10;
				if (_workDepth < 20)
					return Workdepth.Workdepth_20;
				if (_workDepth < 60)
					return Workdepth.Workdepth_60;
				return _workDepth < 100 ? Workdepth.Workdepth_100 : Workdepth.Workdepth_150;
			}
			set {
				switch (value) {
				case Workdepth.Workdepth_10:
					WorkDepth = 0;
					break;
				case Workdepth.Workdepth_20:
					WorkDepth = 10;
					break;
				case Workdepth.Workdepth_60:
					WorkDepth = 20;
					break;
				case Workdepth.Workdepth_100:
					WorkDepth = 60;
					break;
				default:
					WorkDepth = 100;
					break;
				}
			}
		}
		/// <summary>
		/// Returns a new <seealso cref="CBarcodeContext"/> based on this Instance or the passed <paramref name="barcodeType"/> and/or <paramref name="directions"/>
		/// </summary>
		/// <param name="barcodeType">The override for Types within this instance <seealso cref="Types"/> </param>
		/// <param name="directions">A bitmask for the final scan directions</param>
		/// <returns>New <seealso cref="CBarcodeContext"/> as configured in this instance of <seealso cref="BcrSettings"/> unless passed a <paramref name="barcodeType"/> to override Types, and a mask for directions</returns>
		public CBarcodeContext GetContext(BarcodeType barcodeType = 0, byte directions = 0) {
			// Keeps only the requested direction bits that Directions also allows; for example,
			// 0x03 & 0x0f gives 0x03.
			directions &= Directions;

			List<BarcodeType> types = new List<BarcodeType>();
			// A zero barcodeType means no override. A patch setup collapses to the single
			// PATCHCODE type; otherwise every configured type is passed on in list order.
			if (barcodeType == 0) {
				if (IsPatch)
					types.Add(BarcodeType.BARCODE_TYPE_PATCHCODE);
				else
					types.AddRange(Types.Select(type => type.BarcodeType));
			}
			else
				types.Add(barcodeType);

			CBarcodeContext ctx;

			// The engine context takes a CIDRSObjArray for several types, a single value for one
			// type, and its default constructor for an empty list.
			if (types.Count > 1) {
				CIDRSObjArray<BarcodeType> tmp = new CIDRSObjArray<BarcodeType>();
				foreach (BarcodeType t in types) { tmp.Add(t); }

				ctx = new CBarcodeContext(tmp);
			}
			else if (types.Count > 0)
				ctx = new CBarcodeContext(types[0]);
			else
				ctx = new CBarcodeContext();

			// Heights are always passed, with 0 as the default for both.
			ctx.MinimumPixelsHeight = (uint)MinHeight;
			ctx.MaximumPixelsHeight = (uint)MaxHeight;

			// Length limits are sent only when some advanced option differs from its default. For
			// example, changing only Directions to 0x01 also sends MinLength 1 and MaxLength
			// 1000000.
			if (!IsDefaultAdvanced()) {
				ctx.MinimumSymbolsLength = (uint)MinLength;
				ctx.MaximumSymbolsLength = (uint)MaxLength;
			}

			return ctx;
		}

		/// <summary>
		/// The base attributes come first, and every attribute here must be written before the
		/// child type elements at the end, because XmlWriter cannot add attributes once element
		/// content has started.
		/// </summary>
		public override void Write(XmlWriter xml) {
			base.Write(xml);

			// Type_Auto is left out here, and SetAttribute ignores it on reading as well.
			if ((int)Patch != 0 && Patch != Patch.Type_Auto)
				xml.WriteAttributeString("patch", Patch.ToString());

			if (PatchLocation != Location.Any)
				xml.WriteAttributeString("patchLocation", PatchLocation.ToString());

			if (Directions != 0x0f)
				xml.WriteAttributeString("directions", Directions.ToString());

			if (PartialDetection)
				xml.WriteAttributeString("partial", PartialDetection.ToString());

			if (MinLength != 0)
				xml.WriteAttributeString("minLength", MinLength.ToString());

			if (MaxLength != 1000000)
				xml.WriteAttributeString("maxLength", MaxLength.ToString());

			if (MinHeight != 0)
				xml.WriteAttributeString("minHeight", MinHeight.ToString());

			if (MaxHeight != 0)
				xml.WriteAttributeString("maxHeight", MaxHeight.ToString());

			if (Threshold > 0)
				xml.WriteAttributeString("threshold", Threshold.ToString());

			if (SlantedDetection)
				xml.WriteAttributeString("slantedDetection", SlantedDetection.ToString());

			if (WorkDepth != 0x64)
				xml.WriteAttributeString("workDepth", WorkDepth.ToString());

			if (IsDetectingOrientation)
				xml.WriteAttributeString("isDetectingOrientation", bool.TrueString);


			// Null entries, such as one added by SetType for an unknown type, are skipped.
			foreach (AdvancedBarcodeType type in Types) type?.Write(xml);
		}

		public override void SetAttribute(string name, string value) {
			// Each barCodeTypes attribute appends one type without clearing the list; an
			// unrecognised name appends the lookup result for BARCODE_TYPE_NONE.
			if (name.Equals("barCodeTypes", StringComparison.InvariantCultureIgnoreCase)) {
				if (value == "AUSTRALIANPOST")
					Types.Add(AdvancedBarcodeTypes.Find(Symbology.AustralianPost));
				else if (value == "EAN_8")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_EAN_8));
				else if (value == "EAN_13")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_EAN_13));
				else if (value == "MSI")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_MSI_PLESSEY));
				else if (value == "MSIPH")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_MSI_PLESSEY_PH));
				else if (value == "UPCA")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_UPCA));
				else if (value == "UPCE")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_UPCE));
				else if (value == "CODABAR")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_CODABAR));
				else if (value == "I2OF5")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_2OF5));
				else if (value == "CODE_39")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_CODE39));
				else if (value == "CODE_39_EXT")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_CODE39_EXT));
				else if (value == "CODE_39_HIBC")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_CODE39_HIBC));
				else if (value == "CODE_93")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_CODE93));
				else if (value == "CODE_128")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_CODE128));
				else if (value == "POSTNET")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_POSTNET));
				else if (value == "PATCHCODE")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_PATCHCODE));
				else if (value == "UCC128")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_UCC128));
				else if (value == "QR_CODE")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_QR_CODE));
				else if (value == "DATAMATRIX")
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_DATAMATRIX));
				else
					Types.Add(AdvancedBarcodeTypes.Find(BarcodeType.BARCODE_TYPE_NONE));

			}
			else if (name.Equals("fastMode", StringComparison.InvariantCultureIgnoreCase)) {
				// The attribute's value is ignored: its presence alone replaces the type list with
				// the QR entry for the ZXing engine.
				Primary = AdvancedBarcodeTypes.Find(Symbology.QR, Engine.ZXing);
			}
			else if (name.Equals("patch", StringComparison.InvariantCultureIgnoreCase)) {
				// Unparseable values are ignored. A parsed Type_Auto is skipped too, so it cannot
				// replace the type list through the Patch setter.
				if (Enum.TryParse(value, out Patch patch)) {
					if (patch != Patch.Type_Auto)
						Patch = patch;
				}
			}
			else if (name.Equals("patchLocation", StringComparison.InvariantCultureIgnoreCase)) {
				if (Enum.TryParse(value, out Location loc))
					PatchLocation = loc;
			}
			else if (name.Equals("directions", StringComparison.InvariantCultureIgnoreCase)) {
				// byte.Parse throws on non-numeric text or values outside 0 to 255, and the Parse
				// calls below throw likewise for their own types.
				Directions = byte.Parse(value);
			}
			else if (name.Equals("partial", StringComparison.InvariantCultureIgnoreCase)) {
				PartialDetection = bool.Parse(value);
			}
			else if (name.Equals("minLength", StringComparison.InvariantCultureIgnoreCase)) {
				MinLength = int.Parse(value);
			}
			else if (name.Equals("maxLength", StringComparison.InvariantCultureIgnoreCase)) {
				MaxLength = int.Parse(value);
			}
			else if (name.Equals("MinHeight", StringComparison.InvariantCultureIgnoreCase)) {
				MinHeight = int.Parse(value);
			}
			else if (name.Equals("maxHeight", StringComparison.InvariantCultureIgnoreCase)) {
				MaxHeight = int.Parse(value);
			}
			else if (name.Equals("threshold", StringComparison.InvariantCultureIgnoreCase)) {
				Threshold = int.Parse(value);
			}
			else if (name.Equals("slantedDetection", StringComparison.InvariantCultureIgnoreCase)) {
				SlantedDetection = bool.Parse(value);
			}
			else if (name.Equals("workDepth", StringComparison.InvariantCultureIgnoreCase)) {
				// Parsed as a byte, so only 0 to 255 is accepted, although WorkDepth is an int.
				WorkDepth = byte.Parse(value);
			}
			else if (name.Equals("isDetectingOrientation", StringComparison.InvariantCultureIgnoreCase)) {
				IsDetectingOrientation = bool.Parse(value);
			}
			else
				base.SetAttribute(name, value);
		}

		public override void SetDefault() {
			base.SetDefault();
			Patch = Patch.Type_None;

			// Setting Patch just above inserted a PATCHCODE type, so this Clear is needed to end
			// with an empty, unrestricted list.
			Types.Clear();

			PatchLocation = Location.Any;
			Directions = 0x0f;
			PartialDetection = false;

			MinLength = DefaultMinLength;
			MaxLength = 1000000;
			MinHeight = 0;
			MaxHeight = 0;
			SlantedDetection = false;
			WorkDepth = 100;
		}

		/// <summary>
		/// Reads from the current node until the reader returns to the starting depth or runs out.
		/// Elements named type add an entry unless one with the same Id and Engine is already
		/// present. Any other element has its attributes applied one by one through SetAttribute.
		/// Existing types are kept, not cleared.
		/// </summary>
		public override void Read(XmlReader xml) {
			int depth = xml.Depth;
			do {
				if (xml.NodeType == XmlNodeType.Element) {
					if (string.Equals(xml.Name, "type", StringComparison.InvariantCultureIgnoreCase)) {
						AdvancedBarcodeType newType = new AdvancedBarcodeType(xml);
						// Adds the entry returned by AdvancedBarcodeTypes.Find for that Id and
						// Engine, not the parsed object itself.
						if (!Types.Any(t => t.Id == newType.Id && t.Engine == newType.Engine))
							Types.Add(AdvancedBarcodeTypes.Find(newType.Id, newType.Engine));
					}
					else
						xml.MoveToFirstAttribute();
				}

				if (xml.NodeType == XmlNodeType.Attribute) {
					do {
						SetAttribute(xml.Name, xml.Value);
					} while (xml.MoveToNextAttribute());
				}
			} while (xml.Read() && xml.Depth > depth);
		}
	}
}
