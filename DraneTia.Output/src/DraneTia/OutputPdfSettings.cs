/*
 * Holds the PDF output options (type, version, fonts, bookmarks, JPEG 2000, passwords,
 * permissions, signing certificate and metadata) and turns them into a CPdfOutputParameters object
 * for the rendering library. Settings arrive in three ways: as name/value pairs through SetOption,
 * as XML attributes through Read, or through bound properties. Write saves them as attributes that
 * Read accepts. UpdateOutputParameters rebuilds pdfOutputParameters from the current state, and
 * GetOutputParameters hands out whatever was last built or assigned. Setting PdfTypeEx runs
 * Refresh, which resets and then locks some sub-settings for that type, so the nested settings
 * objects must exist before the type is set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using IPSxCore;
using IPSxCore.Extensions;
using IDRSNET;
using WPFLocalizeExtension.Engine;

namespace DraneTia
{
	/// <summary>
	/// Extends OutputSettings with PDF-specific options. EmbedFont and UseJpeg2000 pair a user
	/// value with an IsEnabled flag and a forced value, and the getter returns the forced value
	/// while the option is locked.
	/// </summary>
	public class OutputPdfSettings : OutputSettings
	{
		// encryption
		#region public alias field  definition
		public string Output { get; private set; }
		/// <summary>
		/// Used only when OpenPasswordEnabled is true, the string is non-empty and the version is
		/// not PDF/A.
		/// </summary>
		public string OpenPassword { get; set; }
		public bool OpenPasswordEnabled { get; set; }
		/// <summary>
		/// Passed to SetRestrictions together with the permission settings; like the open password,
		/// it is skipped for PDF/A versions.
		/// </summary>
		public string EditPassword { get; set; }
		public bool EditPasswordEnabled { get; set; }
		/// <summary>
		/// Index into PrintingAllowedValues: 1 maps to low-resolution printing, 2 to
		/// high-resolution printing, and 0 or any other value to no printing.
		/// </summary>
		public int PrintingAllowed { get; set; }
		/// <summary>
		/// Index into ChangesAllowedValues, 0 to 4; values outside that range map to no changes
		/// allowed in UpdateOutputParameters.
		/// </summary>
		public int ChangesAllowed { get; set; }
		public bool EnableCopy { get; set; }
		public bool EnableText { get; set; }
		/// <summary>
		/// Uppercase hex of the issuer name's raw bytes, as built by GetIssuer; hexString decodes
		/// it back to bytes.
		/// </summary>
		public string CertificateIssuer { get; set; }
		/// <summary>
		/// Serial number with its two-character groups reversed by GetSerial, then decoded to bytes
		/// by hexString.
		/// </summary>
		public string CertificateSerial { get; set; }
		#endregion

		#region protected field definition
		/// <summary>
		/// Used by the constructor, and by SetOption when the version value is empty or not
		/// recognised.
		/// </summary>
		private const CPdfOutputParameters.ePdfVersion defaultPdfVersion = CPdfOutputParameters.ePdfVersion.ePdfVersion14;
		private eBookmarksMode bookmarksMode;
		private bool bookHeadFootFilePathIsEnabled = true;
		private bool embedFont;
		private bool embedFontIsEnabled = true;
		private CPdfImageCompressionParameters.eJpeg2000CompressionMode j2kCompressionMode = CPdfImageCompressionParameters.eJpeg2000CompressionMode.eJpeg2000CompressionMode_QualityFactor;
		/// <summary>
		/// Rebuilt from scratch by each UpdateOutputParameters call, created lazily by
		/// PdfOutputParameters when still null, and shared by reference between a clone and its
		/// source.
		/// </summary>
		private CPdfOutputParameters pdfOutputParameters;
		private PdfTypeEx pdfTypeEx;
		private ObservableCollection<string> _printingAllowedValues;
		private ObservableCollection<string> _changesAllowedValues;
		/// <summary>
		/// Each JPEG 2000 compression mode has its own stored value; J2kCompressionValue reads and
		/// writes whichever slot the current mode selects.
		/// </summary>
		private int j2kQualityFactor;
		private int j2kCompressionRatio;
		private int j2kTargetFileSize;
		/// <summary>
		/// Default Embed Font value if not editable (forced by disabling visa enabled property or because not visible)
		/// </summary>
		private bool embedFontForcedValue = false;
		private bool useHeaderFooter;
		private bool useJpeg2000 = false;
		private bool useJpeg2000IsEnabled = true;
		/// <summary>
		/// Returned by UseJpeg2000 in place of the user's stored choice while useJpeg2000IsEnabled
		/// is false.
		/// </summary>
		private bool useJpeg2000ForcedValue = false;
		#endregion

		/// <summary>
		/// The nested settings objects are created before PdfTypeEx is assigned, because its setter
		/// runs Refresh, which writes to OutputCommonSettings and OutputIhqcSettings and would fail
		/// on null objects.
		/// </summary>
		internal OutputPdfSettings() : base(OutputPdfFactory.Instance)
		{
			IhqcSettingsIsEnabled = false;
			OutputImageSettings = new OutputImageSettings();
            OutputCommonSettings = new OutputCommonSettings((CommonSettingsUse.IncludeGraphics | CommonSettingsUse.RetainColorMode | CommonSettingsUse.JpegQualityFactor),
                null, true);
			OutputIhqcSettings = new OutputIhqcSettings(IhqcType.Pdf);
			OutputMetaDatasSettings = new OutputMetaDatasSettings();
			// Defaults for the three JPEG 2000 slots are set on the fields directly, so no change
			// notification fires for them.
			j2kCompressionRatio = 50;
			j2kTargetFileSize = 32000;
			j2kQualityFactor = 122;
			Version = defaultPdfVersion;
			BookHeadFootFilePath = "";
			BookmarksMode = eBookmarksMode.eBookmarksModeNone;
			EmbedFont = false;
			UseHeaderFooter = false;
			UseJpeg2000 = false;
			J2kCompressionMode = CPdfImageCompressionParameters.eJpeg2000CompressionMode.eJpeg2000CompressionMode_QualityFactor;
			// Assigning the first entry of PdfTypeEx.All runs Refresh, which may lock EmbedFont or
			// change the include-graphics filter for that type.
			PdfTypeEx = PdfTypeEx.All.First();
			IconString = "pdf";
		}

		#region creating certificate info

		/// <summary>
		/// Hex digit characters indexed by nibble value, used by GetIssuer.
		/// </summary>
		static string[] hex = new string[]{
			"0","1","2","3","4","5","6","7","8","9","A","B","C","D","E","F"
		};

		/// <summary>
		/// Converts each byte to two uppercase hex digits, high nibble first. For bytes 0x3F and
		/// 0x0A the result is "3F0A"; an empty array gives an empty string.
		/// </summary>
		private string GetIssuer(byte[] rawData)
		{
			string result = "";
			foreach (byte b in rawData)
			{
				result += hex[b >> 4];
				result += hex[b & 0x0f];
			}
			return result;
		}

		/// <summary>
		/// Reverses the order of two-character groups, working from the end of the string, so
		/// "0A1B2C" becomes "2C1B0A". With an odd length, the single leading character ends up
		/// last: "ABCDE" becomes "DEBCA".
		/// </summary>
		private string GetSerial(string input)
		{
			string result = "";

			while (input.Length > 2)
			{
				result += input.Substring(input.Length - 2);
				input = input.Substring(0, input.Length - 2);
			}
			return result + input;
		}

		/// <summary>
		/// The index is a position in the current user's personal certificate collection, and a
		/// negative index clears both certificate fields.
		/// </summary>
		public void SetCertificate(int index)
		{
			if (index < 0)
			{
				CertificateIssuer = null;
				CertificateSerial = null;
				return;
			}

			// OpenExistingOnly makes Open fail instead of creating the store when it does not
			// exist.
			X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
			store.Open(OpenFlags.OpenExistingOnly);

			X509Certificate2Collection collection = store.Certificates;

			// An index past the end leaves the stored issuer and serial unchanged.
			if (index < collection.Count)
			{
				X509Certificate2 certificate = collection[index];
				// An exception while reading the certificate is swallowed; if it happens after the
				// issuer is set, the serial keeps its old value.
				try
				{
					CertificateIssuer = GetIssuer(certificate.IssuerName.RawData);
					CertificateSerial = GetSerial(certificate.SerialNumber);
				}
				catch
				{ }
			}
			store.Close();
		}

		/// <summary>
		/// Fills the list with a localized "None" entry followed by certificate names, and returns
		/// the list position to select. A return of 0 means no certificate matched the stored
		/// issuer and serial.
		/// </summary>
		public int GetCertificates(ref ObservableCollection<string> certificates)
		{
			int selected = 0;

			certificates.Add(LocalizeDictionary.GetString("None"));

			X509Store store = new X509Store("MY", StoreLocation.CurrentUser);
			store.Open(OpenFlags.OpenExistingOnly);
			X509Certificate2Collection collection = store.Certificates;

			for (int i = 0; i < collection.Count; ++i)
			{
				X509Certificate2 certificate = collection[i];

				try
				{
					// Only certificates with a non-empty simple name are listed and compared.
					string name = certificate.GetNameInfo(X509NameType.SimpleName, false);

					if (!string.IsNullOrEmpty(name))
					{
						certificates.Add(name);

						string issuer = GetIssuer(certificate.IssuerName.RawData);
						string serial = GetSerial(certificate.SerialNumber);

						// Compares the freshly built hex strings with the stored ones
						// case-insensitively; when CertificateIssuer is null, the match is false.
						if (issuer.Equals(CertificateIssuer,
							StringComparison.InvariantCultureIgnoreCase)
							&& serial.Equals(CertificateSerial,
							StringComparison.InvariantCultureIgnoreCase))
							selected = i + 1; // because None insert at 0
					}
				}
				catch { }
			}
			// The selection is returned after the loop, so when several certificates match, the
			// last one wins.
			store.Close();
			return selected;
		}
		#endregion
		#region binding value

		/// <summary>
		/// Built once on first access from localized strings; the item order lines up with the
		/// values 0, 1 and 2 that UpdateOutputParameters maps to printing permissions.
		/// </summary>
		public ObservableCollection<string> PrintingAllowedValues
		{
			get
			{
				return _printingAllowedValues ??
					(_printingAllowedValues = new ObservableCollection<string>()
						{
							LocalizeDictionary.GetString("PrintingAllowed0"),
							LocalizeDictionary.GetString("PrintingAllowed1"),
							LocalizeDictionary.GetString("PrintingAllowed2")
						});
			}
		}

		/// <summary>
		/// Built once on first access; positions 0 to 4 line up with the ChangesAllowed values
		/// mapped in UpdateOutputParameters.
		/// </summary>
		public ObservableCollection<string> ChangesAllowedValues
		{
			get
			{
				return _changesAllowedValues ??
					(_changesAllowedValues = new ObservableCollection<string>()
						{
							LocalizeDictionary.GetString("ChangesAllowed0"),
							LocalizeDictionary.GetString("ChangesAllowed1"),
							LocalizeDictionary.GetString("ChangesAllowed2"),
							LocalizeDictionary.GetString("ChangesAllowed3"),
							LocalizeDictionary.GetString("ChangesAllowed4")
						});
			}
		}
		#endregion

		#region common settings part

		/// <summary>
		/// Copies the simplified JPEG quality into the common settings as an attribute string;
		/// Write below copies the common value back the other way.
		/// </summary>
		public void Read(OutputCommonSimplifiedSettings settings)
		{
			OutputCommonSettings.SetAttribute("Jpeg", settings.JpegQuality.ToString());
		}

		public void Write(OutputCommonSimplifiedSettings settings)
		{
			settings.JpegQuality = OutputCommonSettings.JpegQualityFactor;
		}
		#endregion
		#region Method's part

		/// <summary>
		/// Order matters inside the initializer. J2kCompressionMode must come before
		/// J2kCompressionValue, or the value lands in the wrong mode's slot. PdfTypeEx comes before
		/// the cloned common settings: its setter runs Refresh, which sets the type's embed-font
		/// filter and iHQC flag, while the clone's retain-colour mode and include-graphics filter
		/// come from the source. pdfOutputParameters is shared by reference, not copied.
		/// </summary>
		public override object Clone()
		{
			// DeepClone of our settings here
			OutputPdfSettings outputPdf = new OutputPdfSettings
			{
				Version = Version
				, ImageOnly = ImageOnly
				, BookmarksMode = BookmarksMode
				, EmbedFont = EmbedFont
				, UseHeaderFooter = UseHeaderFooter
				, OutputImageSettings = (OutputImageSettings)OutputImageSettings.Clone()
				, OutputIhqcSettings = (OutputIhqcSettings)OutputIhqcSettings.Clone()
				, OutputMetaDatasSettings = (OutputMetaDatasSettings)OutputMetaDatasSettings.Clone()
				, UseJpeg2000 = UseJpeg2000
				, J2kCompressionMode = J2kCompressionMode
				, J2kCompressionValue = J2kCompressionValue
				, pdfOutputParameters = pdfOutputParameters
				, PdfTypeEx = PdfTypeEx
				, OutputCommonSettings = (OutputCommonSettings)OutputCommonSettings.Clone()
				, Output = Output,
			};

			outputPdf.CopyBase(this);

			return outputPdf;
		}

		/// <summary>
		/// Names are matched case-insensitively through ToLower. "type" gives the type code,
		/// "version" gives the enum member name, and anything else gives null.
		/// </summary>
		public override string GetOption(string name)
		{
			switch (name.ToLower())
			{
				case "type":
					return PdfTypeEx.Code;

				case "version":
					return Version.ToString();

				default:
					return null;
			}
		}

		/// <summary>
		/// Names starting with "metadatas." go to the metadata settings with that 10-character
		/// prefix removed. Names not listed below fall through to the base class. Among the cases
		/// handled here, only "output" sets the result to true.
		/// </summary>
		public override bool SetOption(string name, string value)
		{
			bool result = false;

			// Forwarding to Metadatas settings
			if (name.StartsWith("metadatas.", StringComparison.InvariantCultureIgnoreCase))
				return OutputMetaDatasSettings.SetOption(name.Substring(10), value);

			// standard options
			switch (name.ToLower())
			{
				case "output":
					Output = value;
					result = true;
					break;

				case "external":
					External = value;
					break;

				case "promptforsettings":
					{
						bool promptForSettings;

						// PromptForSettings stays unchanged when the value is empty or is not a
						// parsable boolean.
						if (OutputCommonSettings != null && !String.IsNullOrEmpty(value) && Boolean.TryParse(value, out promptForSettings))
							OutputCommonSettings.PromptForSettings = promptForSettings;
					}
					break;

				case "jpegqualityfactor":
					if (OutputCommonSettings != null)
						OutputCommonSettings.SetAttribute("jpegQualityFactor", value);
					break;

				case "type":
					if (!string.IsNullOrEmpty(value))
					{
						// An unknown type code is ignored, so the current type and the locks
						// Refresh set for it stay in place.
						var typeEx = PdfTypeEx.All.FirstOrDefault(x => 
										x.Code.Equals(value, StringComparison.InvariantCultureIgnoreCase));
						if (typeEx != null)
							PdfTypeEx = typeEx;
					}
					break;

				case "version":
					// Starts from the default, so an empty or unrecognised non-numeric value
					// resets Version instead of leaving it as it was. For example, "PDF_1_6" gives
					// ePdfVersion16, while "3" is cast straight to the enum value 3.
					var pdfVersion = defaultPdfVersion;
					if (!string.IsNullOrEmpty(value))
					{
						if (value == "PDF_1_4")
							pdfVersion = CPdfOutputParameters.ePdfVersion.ePdfVersion14;
						else if (value == "PDF_1_4_PDF_A_a")
							pdfVersion = CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_a;
						else if (value == "PDF_1_4_PDF_A_b")
							pdfVersion = CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_b;
						else if (value == "PDF_1_5")
							pdfVersion = CPdfOutputParameters.ePdfVersion.ePdfVersion15;
						else if (value == "PDF_1_6")
							pdfVersion = CPdfOutputParameters.ePdfVersion.ePdfVersion16;
						else if (value == "PDF_1_7")
							pdfVersion = CPdfOutputParameters.ePdfVersion.ePdfVersion17;
						else if (int.TryParse(value, out var pdf))
							pdfVersion = (CPdfOutputParameters.ePdfVersion)pdf;
					}
					Version = pdfVersion;
					break;

				case "imageonly":
					if (!string.IsNullOrEmpty(value))
					{
						// A value that does not parse leaves imageOnly false, so "yes" turns
						// ImageOnly off; the other boolean options below behave the same way.
						Boolean.TryParse(value, out var imageOnly);
						ImageOnly = imageOnly;
					}
					break;

				case "certificateissuer":
					CertificateIssuer = value;
					break;

				case "certificateserial":
					CertificateSerial = value;
					break;

				case "openpassword":
					OpenPassword = value;
					break;

				case "openpasswordenabled":
					if (!string.IsNullOrEmpty(value))
					{
						Boolean.TryParse(value, out var openPasswordEnabled);
						OpenPasswordEnabled = openPasswordEnabled;
					}
					break;

				case "editpassword":
					EditPassword = value;
					break;

				case "editpasswordenabled":
					if (!string.IsNullOrEmpty(value))
					{
						Boolean.TryParse(value, out var editPasswordEnabled);
						EditPasswordEnabled = editPasswordEnabled;
					}
					break;

				case "enablecopy":
					if (!string.IsNullOrEmpty(value))
					{
						Boolean.TryParse(value, out var enableCopy);
						EnableCopy = enableCopy;
					}
					break;

				case "enabletext":
					if (!string.IsNullOrEmpty(value))
					{
						Boolean.TryParse(value, out var enableText);
						EnableText = enableText;
					}
					break;

				case "printingallowed":
					if (!string.IsNullOrEmpty(value))
					{
						// A non-numeric value parses to 0, which maps to no printing allowed.
						int.TryParse(value, out var printingAllowed);
						PrintingAllowed = printingAllowed;
					}
					break;

				case "changesallowed":
					if (!string.IsNullOrEmpty(value))
					{
						// A non-numeric value likewise becomes 0, which maps to no changes
						// allowed.
						int.TryParse(value, out var changesAllowed);
						ChangesAllowed = changesAllowed;
					}
					break;

				default:
					// Any name not matched above is handed to the base class, which also decides
					// the return value.
					return base.SetOption(name, value);
			}

			return result;
		}

		/// <summary>
		/// Loads settings from the attributes of the current XML element, looked up
		/// case-insensitively. A missing or unparsable attribute mostly leaves the current value
		/// alone. The method ends by rebuilding the output parameters and clearing IsModified.
		/// </summary>
		public override void Read(XmlReader xml)
		{
			// If it's missing,IsDisabled property is from base class
			string value = xml.GetAttribute("isDisabled");
			if (!String.IsNullOrEmpty(value) && Boolean.TryParse(value, out var isDisabled))
				IsDisabled = isDisabled;

			// Kept as a local so that the Ihqc sub-settings are read further down only when this
			// element itself names an Ihqc type.
			PdfTypeEx pdfTypeEx = null;

			value = xml.GetAttribute("type", StringComparison.InvariantCultureIgnoreCase);
			if (!String.IsNullOrEmpty(value)) {
				pdfTypeEx = PdfTypeEx.All.FirstOrDefault(x => 
					x.Code.Equals(value, StringComparison.InvariantCultureIgnoreCase));
			}

			if (pdfTypeEx != null)
				PdfTypeEx = pdfTypeEx;

			value = xml.GetAttribute("version", StringComparison.InvariantCultureIgnoreCase);
			if (!string.IsNullOrEmpty(value))
			{
				// The two PDF/A 1.4 names are mapped by hand. Other values go through
				// Enum.TryParse, which accepts the enum member names that Write emits, so a
				// written version reads back.
				switch (value)
				{
					case "PDF_1_4_PDF_A_a":
						Version = CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_a;
						break;
					case "PDF_1_4_PDF_A_b":
						Version = CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_b;
						break;
					default:
						if (Enum.TryParse(value, out CPdfOutputParameters.ePdfVersion ver))
						{
							Version = ver;
						}
						break;
				}
			}

			// The language attributes are read only when the SystemVariables check returns false.
			if (!SystemVariables.IRISmart())
			{
				value = xml.GetAttribute("language", StringComparison.InvariantCultureIgnoreCase);
				if (!string.IsNullOrEmpty(value) && int.TryParse(value, out var language))
				{
					PrimaryLanguage = language;
				}

				// "primaryLanguage" is read after "language", so it wins when both are present.
				value = xml.GetAttribute("primaryLanguage", StringComparison.InvariantCultureIgnoreCase);
				if (!string.IsNullOrEmpty(value) && int.TryParse(value, out var primaryLanguage))
				{
					PrimaryLanguage = primaryLanguage;
				}

				value = xml.GetAttribute("secondaryLanguage", StringComparison.InvariantCultureIgnoreCase);
				if (!string.IsNullOrEmpty(value) && int.TryParse(value, out var secondaryLanguage))
				{
					SecondaryLanguage = secondaryLanguage;
				}

				value = xml.GetAttribute("thirdLanguage", StringComparison.InvariantCultureIgnoreCase);
				if (!string.IsNullOrEmpty(value) && int.TryParse(value, out var thirdLanguage))
				{
					ThirdLanguage = thirdLanguage;
				}

				value = xml.GetAttribute("fourthLanguage", StringComparison.InvariantCultureIgnoreCase);
				if (!string.IsNullOrEmpty(value) && int.TryParse(value, out var fourthLanguage))
				{
					FourthLanguage = fourthLanguage;
				}
			}

			value = xml.GetAttribute("bookmarksMode", StringComparison.InvariantCultureIgnoreCase);
			if (!string.IsNullOrEmpty(value))
			{
				var bookmarksMode = eBookmarksMode.eBookmarksModeNone;
				if (BookmarksModeEx.Parse(value, ref bookmarksMode))
				{
					BookmarksMode = bookmarksMode;
				}
			}

			value = xml.GetAttribute("embedFont", StringComparison.InvariantCultureIgnoreCase);
			if (!string.IsNullOrEmpty(value) && Boolean.TryParse(value, out var embedFont))
				EmbedFont = embedFont;

			value = xml.GetAttribute("imageOnly", StringComparison.InvariantCultureIgnoreCase);
			if (!string.IsNullOrEmpty(value) && Boolean.TryParse(value, out var imageOnly))
				ImageOnly = imageOnly;

			// Assigned without a presence check, unlike the flags. Write emits this attribute only
			// while the password is enabled.
			OpenPassword = xml.GetAttribute("openPassword", StringComparison.InvariantCultureIgnoreCase);

			value = xml.GetAttribute("openPasswordEnabled", StringComparison.InvariantCultureIgnoreCase);
			if (!string.IsNullOrEmpty(value) && Boolean.TryParse(value, out var openPasswordEnabled))
				OpenPasswordEnabled = openPasswordEnabled;

			EditPassword = xml.GetAttribute("editPassword", StringComparison.InvariantCultureIgnoreCase);

			value = xml.GetAttribute("editPasswordEnabled", StringComparison.InvariantCultureIgnoreCase);
			if (!string.IsNullOrEmpty(value) && Boolean.TryParse(value, out var editPasswordEnabled))
				EditPasswordEnabled = editPasswordEnabled;

			value = xml.GetAttribute("printingAllowed", StringComparison.InvariantCultureIgnoreCase);
			if (!string.IsNullOrEmpty(value) && int.TryParse(value, out var printingAllowed))
				PrintingAllowed = printingAllowed;

			value = xml.GetAttribute("changesAllowed", StringComparison.InvariantCultureIgnoreCase);
			if (!string.IsNullOrEmpty(value) && int.TryParse(value, out var changesAllowed))
				ChangesAllowed = changesAllowed;

			value = xml.GetAttribute("enableCopy", StringComparison.InvariantCultureIgnoreCase);
			if (!string.IsNullOrEmpty(value) && Boolean.TryParse(value, out var enableCopy))
				EnableCopy = enableCopy;

			value = xml.GetAttribute("enableText", StringComparison.InvariantCultureIgnoreCase);
			if (!string.IsNullOrEmpty(value) && Boolean.TryParse(value, out var enableText))
				EnableText = enableText;

			// Both certificate values are assigned directly from the lookup, whether or not the
			// attributes are present.
			CertificateIssuer = xml.GetAttribute("certificateIssuer", StringComparison.InvariantCultureIgnoreCase);
			CertificateSerial = xml.GetAttribute("certificateSerial", StringComparison.InvariantCultureIgnoreCase);
			value = xml.GetAttribute("useHeaderFooter", StringComparison.InvariantCultureIgnoreCase);
			if (!String.IsNullOrEmpty(value) && Boolean.TryParse(value, out var useHeaderFooter))
				UseHeaderFooter = useHeaderFooter;

			value = xml.GetAttribute("bookHeadFootFilePath", StringComparison.InvariantCultureIgnoreCase);
			if (!String.IsNullOrEmpty(value))
				BookHeadFootFilePath = value;

			value = xml.GetAttribute("useJpeg2000", StringComparison.InvariantCultureIgnoreCase);
			if (!String.IsNullOrEmpty(value) && Boolean.TryParse(value, out var useJpeg2000))
				UseJpeg2000 = useJpeg2000;

			// The compression attributes are read only when UseJpeg2000 is on, and that already
			// reflects any lock set by SetUseJpeg2000Filter.
			if (UseJpeg2000)
			{
				// The mode is applied before the value, because J2kCompressionValue stores into
				// the current mode's slot. Write emits these names as "j2KCompressionMode" and
				// "j2KCompressionValue", and the case-insensitive lookup matches them.
				value = xml.GetAttribute("j2kCompressionMode", StringComparison.InvariantCultureIgnoreCase);
				CPdfImageCompressionParameters.eJpeg2000CompressionMode j2kCompressionMode = CPdfImageCompressionParameters.eJpeg2000CompressionMode.eJpeg2000CompressionMode_QualityFactor;
				if (Jpeg2000CompressionModeEx.Parse(value, ref j2kCompressionMode))
				{
					J2kCompressionMode = j2kCompressionMode;
				}

				value = xml.GetAttribute("j2kCompressionValue", StringComparison.InvariantCultureIgnoreCase);
				if (!String.IsNullOrEmpty(value) && int.TryParse(value, out var j2kCompressionValue))
					J2kCompressionValue = j2kCompressionValue;
			}

			if (pdfTypeEx != null && pdfTypeEx.Type == CPdfOutputParameters.ePdfType.ePdfIhqc)
				OutputIhqcSettings.Read(xml);

			OutputImageSettings.Read(xml);
			OutputCommonSettings.Read(xml);
			OutputMetaDatasSettings.Read(xml);

			// Rebuilds pdfOutputParameters so that GetOutputParameters reflects what was just
			// read.
			UpdateOutputParameters();

			// Remove modified flag
			IsModified = false;
		}

		/// <summary>
		/// Decodes a string of hex digit pairs into bytes, the reverse of GetIssuer; the result has
		/// Length/2 bytes. Each even-position digit is multiplied by 16 and added to the next
		/// digit, so "3F" gives 3*16 + 15 = 63. A character that is not a hex digit counts as 0.
		/// </summary>
		private byte[] hexString(string input)
		{
			byte[] result = new byte[input.Length / 2];

			for (int i = 0; i < input.Length; i++)
			{
				int value;
				if (input[i] == 'a' || input[i] == 'A')
				{
					value = 0xa;
				}
				else if (input[i] == 'b' || input[i] == 'B')
				{
					value = 0xb;
				}
				else if (input[i] == 'c' || input[i] == 'C')
				{
					value = 0xc;
				}
				else if (input[i] == 'd' || input[i] == 'D')
				{
					value = 0xd;
				}
				else if (input[i] == 'e' || input[i] == 'E')
				{
					value = 0xe;
				}
				else if (input[i] == 'f' || input[i] == 'F')
				{
					value = 0xf;
				}
				else
					int.TryParse(input.Substring(i, 1), out value);

				if ((i & 1) == 0) // even position
					value *= 16;

				// The array starts zeroed, so adding the high and low parts into the same byte
				// composes them.
				result[i >> 1] += (byte)value;
			}
			return result;
		}

		/// <summary>
		/// Returns the object last built by UpdateOutputParameters or assigned through
		/// PdfOutputParameters; it is null if neither has happened.
		/// </summary>
		public override CDocumentOutputParameters GetOutputParameters()
		{
			return pdfOutputParameters;
		}

		/// <summary>
		/// Rebuilds the library parameter object from every current setting, discarding anything
		/// set earlier on the previous object. It also rewrites StoreImage and ImageOnly and, for
		/// PDF/A, locks UseJpeg2000 to false.
		/// </summary>
		public void UpdateOutputParameters()
		{
			// For codes starting with "image", StoreImage follows whether "fast" appears in the
			// code, and ImageOnly is true unless "text" appears. A code containing both words
			// gives StoreImage true and ImageOnly false.
			if (PdfTypeEx.Code.StartsWith("image"))
			{
				StoreImage = PdfTypeEx.Code.Contains("fast", StringComparison.InvariantCultureIgnoreCase);
				ImageOnly = !PdfTypeEx.Code.Contains("text", StringComparison.InvariantCultureIgnoreCase);
			}
			else if (PdfTypeEx.Type != CPdfOutputParameters.ePdfType.ePdfIhqc)
			{
				// Ihqc types keep their ImageOnly value; all other types clear both flags.
				StoreImage = ImageOnly = false;
			}
			else
			{
				StoreImage = false;
			}

			if (PdfA)
			{
				// Locks JPEG 2000 off for all four PDF/A versions, so UseJpeg2000 reads false
				// below.
				SetUseJpeg2000Filter(true, false);
			}

			pdfOutputParameters = new CPdfOutputParameters(PdfTypeEx.Type, Version)
			{
				BookmarksMode = BookmarksMode,
				WritingMode = CPdfOutputParameters.ePdfWritingMode.ePdfWritingMode_NoOptimization,
			};

			// EmbedFont already returns the forced value when the type has locked it.
			// Image-plus-text types embed fonts under any PDF/A version regardless, and so does
			// PDF/A with a type code starting with "text".
			var embedFont = EmbedFont;
			if (PdfTypeEx.Type == CPdfOutputParameters.ePdfType.ePdfImgText ||
					PdfTypeEx.Type == CPdfOutputParameters.ePdfType.ePdfImgTextCIS)
			{
				if (pdfOutputParameters.PdfVersion == CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_b ||
						pdfOutputParameters.PdfVersion == CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_a ||
						pdfOutputParameters.PdfVersion == CPdfOutputParameters.ePdfVersion.ePdfVersion17_PdfA ||
						pdfOutputParameters.PdfVersion == CPdfOutputParameters.ePdfVersion.ePdfVersion16_PdfA)
				{
					embedFont = true;
				}
			}
			pdfOutputParameters.EmbedFonts = embedFont ||
				PdfA && PdfTypeEx.Code.StartsWith("text");

			// common metadatas settings
			pdfOutputParameters.SetMetadata(eMetadataType.eMetadataType_Title, OutputMetaDatasSettings.Title);
			pdfOutputParameters.SetMetadata(eMetadataType.eMetadataType_Author, OutputMetaDatasSettings.Author);
			pdfOutputParameters.SetMetadata(eMetadataType.eMetadataType_Subject, OutputMetaDatasSettings.Subject);
			pdfOutputParameters.SetMetadata(eMetadataType.eMetadataType_Creator, OutputMetaDatasSettings.Creator);
			pdfOutputParameters.SetMetadata(eMetadataType.eMetadataType_Company, OutputMetaDatasSettings.Company);
			pdfOutputParameters.SetMetadata(eMetadataType.eMetadataType_Manager, OutputMetaDatasSettings.Manager);
			pdfOutputParameters.SetMetadata(eMetadataType.eMetadataType_Comment, OutputMetaDatasSettings.Comment);
			pdfOutputParameters.SetMetadata(eMetadataType.eMetadataType_Category, OutputMetaDatasSettings.Category);
			pdfOutputParameters.SetMetadata(eMetadataType.eMetadataType_Keywords, OutputMetaDatasSettings.Keywords);
			pdfOutputParameters.SetMetadata(eMetadataType.eMetadataType_Producer, OutputMetaDatasSettings.Producer);
			pdfOutputParameters.SetMetadata(eMetadataType.eMetadataType_Description, OutputMetaDatasSettings.Description);

			// The header/footer file path is passed only when it is in use, the same condition
			// Write uses to save it.
			if (UseHeaderFooter || BookmarksMode == eBookmarksMode.eBookmarksModeLayoutOCR)
			{
				pdfOutputParameters.SetBookHeadFootFilePath(BookHeadFootFilePath);
			}

			var prm = new CPdfImageCompressionParameters();

			// PDF/A does not support Jpeg2000
			bool prmUseJpeg2000 = UseJpeg2000;
			if (pdfOutputParameters.PdfVersion == CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_a ||
					pdfOutputParameters.PdfVersion == CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_b)
			{
				prmUseJpeg2000 = false;
			}
			prm.UseJpeg2000 = prmUseJpeg2000;

			// With JPEG 2000, the mode and its slot value are passed; otherwise the common JPEG
			// quality factor is used.
			if (prmUseJpeg2000)
			{
				prm.SetJpeg2000CompressionParameters(J2kCompressionMode, (uint)J2kCompressionValue);
			}
			else
			{
				prm.QualityFactor = OutputCommonSettings.JpegQualityFactor;
			}

			bool IncludeGraphics = OutputCommonSettings.IncludeGraphics;
			pdfOutputParameters.IncludeGraphics = IncludeGraphics;
			pdfOutputParameters.SetImageCompressionParameters(prm);

			pdfOutputParameters.OutputImageType = (ColorMode)OutputImageSettings.OutputImageType.Id;
			pdfOutputParameters.OutputImageResolution = OutputImageSettings.Resolution;
			pdfOutputParameters.RetainColorMode = OutputCommonSettings.RetainColorMode;

			CEncryptionParameters encryption = null;

			// The open and edit passwords share one 128-bit encryption object, and either password
			// creates it only outside PDF/A.
			if (OpenPasswordEnabled && !string.IsNullOrEmpty(OpenPassword) && !PdfA)
			{
				encryption = new CEncryptionParameters(CEncryptionParameters.eEncryptionLevel.ePdfEncryptionLevel128Bit);
				encryption.DocumentOpenPassword = OpenPassword;
			}

			if (EditPasswordEnabled && !string.IsNullOrEmpty(EditPassword) && !PdfA)
			{
				if (encryption == null)
					encryption = new CEncryptionParameters(CEncryptionParameters.eEncryptionLevel.ePdfEncryptionLevel128Bit);

				// Both permissions start at their most restrictive values. For example,
				// PrintingAllowed 2 and ChangesAllowed 3 give high-resolution printing and changes
				// except form fields and annotations.
				var printingAllowed = CEncryptionParameters.ePrintingAllowed.eNoPrintingAllowed;
				if (PrintingAllowed == 1)
					printingAllowed = CEncryptionParameters.ePrintingAllowed.eLowResolutionPrintingAllowed;
				if (PrintingAllowed == 2)
					printingAllowed = CEncryptionParameters.ePrintingAllowed.eHighResolutionPrintingAllowed;

				var changesAllowed = CEncryptionParameters.eChangesAllowed.eNoChangesAllowed;
				if (ChangesAllowed == 1)
					changesAllowed = CEncryptionParameters.eChangesAllowed.eChangesExceptAnnotationAllowed;
				if (ChangesAllowed == 2)
					changesAllowed = CEncryptionParameters.eChangesAllowed.eChangesExceptFormFieldAllowed;
				if (ChangesAllowed == 3)
					changesAllowed = CEncryptionParameters.eChangesAllowed.eChangesExceptFormFieldAndAnnotationAllowed;
				if (ChangesAllowed == 4)
					changesAllowed = CEncryptionParameters.eChangesAllowed.eAllChangesAllowed;

				encryption.SetRestrictions(EditPassword, printingAllowed, changesAllowed, EnableCopy, EnableText);
			}

			// When no password applies, an explicit no-encryption object is set instead, so every
			// rebuild sets some encryption parameters.
			if (encryption != null)
			{
				pdfOutputParameters.SetEncryptionParameters(encryption);
			}
			else
			{
				pdfOutputParameters.SetEncryptionParameters(new CEncryptionParameters(CEncryptionParameters.eEncryptionLevel.ePdfEncryptionLevelNone));
			}

			// Both strings are needed. The issuer decodes back to its raw name bytes, and the
			// serial to the reversed group order that GetSerial produced.
			if (!string.IsNullOrEmpty(CertificateIssuer) && !string.IsNullOrEmpty(CertificateSerial))
			{
				CCertificationParameters certification = new CCertificationParameters();
				byte[] issuer = hexString(CertificateIssuer);
				byte[] serial = hexString(CertificateSerial);

				certification.SetCertificationParameters(issuer, serial);
				pdfOutputParameters.SetCertificationParameters(certification);
			}

			if (PdfTypeEx.Type == CPdfOutputParameters.ePdfType.ePdfIhqc)
			{
				// ihqc pdf PDF/A : JBIG2 is not permitted
				if ((pdfOutputParameters.PdfVersion == CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_b
								|| pdfOutputParameters.PdfVersion == CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_a))
				{
					// This lowers the compression level stored in OutputIhqcSettings itself, so
					// the change stays after the version is switched back.
					OutputIhqcSettings.CompressionLevel = CIhqcParameters.eCompressionLevel.eCompressionLevelNoJBig2;
				}

				OutputIhqcSettings.UpdateOutputParameters();
				// PdfOutputParameters returns the object just built above, because the field is
				// not null at this point.
				PdfOutputParameters.SetIhqcParameters((CPdfIhqcParameters)OutputIhqcSettings.Parameters);
			}
		}

		/// <summary>
		/// Writes the settings as attributes on the current element in a form that Read accepts,
		/// with Version written as its enum member name.
		/// </summary>
		public override void Write(XmlWriter xml)
		{
			xml.WriteAttributeString("version", Version.ToString());
			xml.WriteAttributeString("type", PdfTypeEx.Code);
			xml.WriteAttributeString("primaryLanguage", PrimaryLanguage.ToString());
			xml.WriteAttributeString("secondaryLanguage", SecondaryLanguage.ToString());
			xml.WriteAttributeString("thirdLanguage", ThirdLanguage.ToString());
			xml.WriteAttributeString("fourthLanguage", FourthLanguage.ToString());
			xml.WriteAttributeString("bookmarksMode", BookmarksModeEx.ToString(BookmarksMode));
			xml.WriteAttributeString("embedFont", EmbedFont.ToString());
			xml.WriteAttributeString("useHeaderFooter", UseHeaderFooter.ToString());

			// imageOnly is omitted when false, so reading an element without it keeps whatever
			// ImageOnly value is current.
			if (ImageOnly)
				xml.WriteAttributeString("imageOnly", ImageOnly.ToString());

			// Each password is written only while it is enabled, but its enabled flag is always
			// written.
			if (OpenPasswordEnabled)
				xml.WriteAttributeString("openPassword", OpenPassword);
			xml.WriteAttributeString("openPasswordEnabled", OpenPasswordEnabled.ToString());

			if (EditPasswordEnabled)
				xml.WriteAttributeString("editPassword", EditPassword);
			xml.WriteAttributeString("editPasswordEnabled", EditPasswordEnabled.ToString());

			xml.WriteAttributeString("printingAllowed", PrintingAllowed.ToString());
			xml.WriteAttributeString("changesAllowed", ChangesAllowed.ToString());
			xml.WriteAttributeString("enableCopy", EnableCopy.ToString());
			xml.WriteAttributeString("enableText", EnableText.ToString());

			if (!string.IsNullOrEmpty(CertificateIssuer))
				xml.WriteAttributeString("certificateIssuer", CertificateIssuer);
			if (!string.IsNullOrEmpty(CertificateSerial))
				xml.WriteAttributeString("certificateSerial", CertificateSerial);

			// Uses the field bookmarksMode, which holds the same value the BookmarksMode property
			// returns.
			if (UseHeaderFooter || bookmarksMode == eBookmarksMode.eBookmarksModeLayoutOCR)
			{
				xml.WriteAttributeString("bookHeadFootFilePath", BookHeadFootFilePath);
			}

			// Ihqc types save their sub-settings instead of the JPEG 2000 attributes; Read reads
			// Ihqc settings only when the type attribute names an Ihqc type.
			if (PdfTypeEx.Type == CPdfOutputParameters.ePdfType.ePdfIhqc)
			{
				OutputIhqcSettings.Write(xml);
			}
			else
			{
				xml.WriteAttributeString("useJpeg2000", UseJpeg2000.ToString());

				if (UseJpeg2000)
				{
					xml.WriteAttributeString("j2KCompressionMode", Jpeg2000CompressionModeEx.ToString(J2kCompressionMode));
					xml.WriteAttributeString("j2KCompressionValue", J2kCompressionValue.ToString());
				}
			}

			// extended settings=
			OutputImageSettings.Write(xml);
			OutputCommonSettings.Write(xml);
			OutputMetaDatasSettings.Write(xml);
		}

		/// <summary>
		/// Writes a one-page bookmark configuration whose only bookmark text is the document name.
		/// It does this only in layout-OCR bookmarks mode, and does nothing when either argument is
		/// empty.
		/// </summary>
		public override void CreateBookmarkConfig(string configXmlFile, string docName)
		{
			if (string.IsNullOrEmpty(configXmlFile) ||
					string.IsNullOrEmpty(docName))
				return;
			if (BookmarksMode != eBookmarksMode.eBookmarksModeLayoutOCR)
				return;

			System.IO.StreamWriter file = null;
			bool removeFile = false;
			try
			{
				file = System.IO.File.CreateText(configXmlFile);

				file.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				file.WriteLine("<DOCUMENT top_margin=\"100\" left_margin=\"100\" right_margin=\"100\" bott_margin=\"100\" >");
				file.WriteLine("<PAGE num=\"0\">");
				file.WriteLine("<BOOKMARKS>");
				file.WriteLine("<R x=\"0\" y=\"0\" w=\"0\" h=\"0\"/>");
				// Escape replaces XML special characters, so a name like "A&B" becomes "A&amp;B".
				file.WriteLine("<TEXT>" + System.Security.SecurityElement.Escape(docName) + "</TEXT>");
				file.WriteLine("</BOOKMARKS>");
				file.WriteLine("</PAGE>");
				file.WriteLine("</DOCUMENT>");
			}
			catch (Exception ex)
			{
				// A partly written file is marked for deletion, and the exception is rethrown
				// after logging.
				removeFile = true;
				Log.TraceException(ex, "CreateBookmarkConfig file");
				throw;
			}
			finally
			{
				// The writer is flushed and closed before the delete, so the file is no longer
				// held open.
				if (file != null)
					file.Flush();
				if (file != null)
					file.Close();
				if (removeFile)
					FileIO.TryDelete(configXmlFile);
			}
		}
		#endregion

		#region Getter/Setter
		/// <summary>
		/// Reads or writes one of three stored values depending on J2kCompressionMode. With the
		/// mode set to ratio, setting 30 stores j2kCompressionRatio = 30; switching to quality
		/// factor then reads its own slot, initially 122. Target size and any other mode share the
		/// target-size slot.
		/// </summary>
		public int J2kCompressionValue
		{
			get
			{
				switch (J2kCompressionMode)
				{
					case CPdfImageCompressionParameters.eJpeg2000CompressionMode.eJpeg2000CompressionMode_QualityFactor:
						return j2kQualityFactor;
					case CPdfImageCompressionParameters.eJpeg2000CompressionMode.eJpeg2000CompressionMode_Ratio:
						return j2kCompressionRatio;
					default:
						return j2kTargetFileSize;
				}
			}
			set
			{
				switch (J2kCompressionMode)
				{
					case CPdfImageCompressionParameters.eJpeg2000CompressionMode.eJpeg2000CompressionMode_QualityFactor:
						j2kQualityFactor = value;
						break;
					case CPdfImageCompressionParameters.eJpeg2000CompressionMode.eJpeg2000CompressionMode_Ratio:
						j2kCompressionRatio = value;
						break;
					default:
						j2kTargetFileSize = value;
						break;
				}

				OnPropertyChanged("J2kCompressionValue");
			}
		}

		#region XmlSettings part

		public eBookmarksMode BookmarksMode
		{
			get { return bookmarksMode; }
			set
			{
				bookmarksMode = value;
				OnPropertyChanged("BookmarksMode");
			}
		}

		/// <summary>
		/// Also recomputes whether the header/footer path is editable: it is editable when this
		/// flag is on or when the bookmarks mode is layout OCR at the moment this setter runs.
		/// </summary>
		public bool UseHeaderFooter
		{
			get { return useHeaderFooter; }
			set
			{
				useHeaderFooter = value;
				bookHeadFootFilePathIsEnabled = bookmarksMode == eBookmarksMode.eBookmarksModeLayoutOCR || useHeaderFooter;
				OnPropertyChanged("UseHeaderFooter");
				OnPropertyChanged("BookHeadFootFilePathIsEnabled");
			}
		}

		public bool BookHeadFootFilePathIsEnabled
		{
			get { return bookHeadFootFilePathIsEnabled; }
		}

		public string BookHeadFootFilePath { get; set; }

		/// <summary>
		/// Returns the forced value while the option is locked. The setter always stores the user's
		/// choice, which comes back once the lock is lifted.
		/// </summary>
		public bool EmbedFont
		{
			get
			{
				return EmbedFontIsEnabled ? embedFont : embedFontForcedValue;
			}
			set
			{
				embedFont = value;
				OnPropertyChanged("EmbedFont");
			}
		}

		public bool EmbedFontIsEnabled
		{
			get { return embedFontIsEnabled; }
		}

		/// <summary>
		/// Locks or unlocks EmbedFont. The forced value is updated only when locking, and unlocking
		/// keeps the stored user value.
		/// </summary>
		public void SetEmbedFontFilter(bool isReadOnly, bool forcedValue = false)
		{
			embedFontIsEnabled = !isReadOnly;

			if (isReadOnly)
				embedFontForcedValue = forcedValue;

			OnPropertyChanged("EmbedFont");
			OnPropertyChanged("EmbedFontIsEnabled");
		}

		#region J2K field related

		public Visibility J2kRatioLabelVisibility { get; set; }

		public Visibility J2kRatioPanelVisibility { get; set; }

		public Visibility J2kQualityFactorLabelVisibility { get; set; }

		public Visibility J2kQualityFactorPanelVisibility { get; set; }

		public Visibility J2kTargetSizeLabelVisibility { get; set; }

		public Visibility J2kTargetSizeVisibility { get; set; }

		/// <summary>
		/// Shows only the label and panel pair for the chosen mode and collapses the other four; an
		/// unknown mode leaves all six collapsed. It also raises J2kCompressionValue because the
		/// getter now reads a different slot.
		/// </summary>
		public CPdfImageCompressionParameters.eJpeg2000CompressionMode J2kCompressionMode
		{
			get
			{
				return j2kCompressionMode;
			}
			set
			{
				j2kCompressionMode = value;
				J2kRatioLabelVisibility = J2kRatioPanelVisibility =
				J2kQualityFactorLabelVisibility = J2kQualityFactorPanelVisibility =
				J2kTargetSizeLabelVisibility = J2kTargetSizeVisibility = Visibility.Collapsed;

				switch (j2kCompressionMode)
				{
					case CPdfImageCompressionParameters.eJpeg2000CompressionMode.eJpeg2000CompressionMode_Ratio:
						J2kRatioPanelVisibility = J2kRatioLabelVisibility = Visibility.Visible;
						break;
					case CPdfImageCompressionParameters.eJpeg2000CompressionMode.eJpeg2000CompressionMode_QualityFactor:
						J2kQualityFactorPanelVisibility = J2kQualityFactorLabelVisibility = Visibility.Visible;
						break;
					case CPdfImageCompressionParameters.eJpeg2000CompressionMode.eJpeg2000CompressionMode_TargetSize:
						J2kTargetSizeVisibility = J2kTargetSizeLabelVisibility = Visibility.Visible;
						break;
					default:
						break;
				}

				OnPropertyChanged("J2kRatioLabelVisibility");
				OnPropertyChanged("J2kRatioPanelVisibility");
				OnPropertyChanged("J2kQualityFactorLabelVisibility");
				OnPropertyChanged("J2kQualityFactorPanelVisibility");
				OnPropertyChanged("J2kTargetSizeLabelVisibility");
				OnPropertyChanged("J2kTargetSizeVisibility");
				OnPropertyChanged("J2kCompressionMode");
				OnPropertyChanged("J2kCompressionValue");
			}
		}
		#endregion

		/// <summary>
		/// Contains specifics IHQC settings
		/// </summary>
		public OutputIhqcSettings OutputIhqcSettings { get; set; }

		/// <summary>
		/// Contains specifics IMAGE settings
		/// </summary>
		public OutputImageSettings OutputImageSettings { get; set; }

		/// <summary>    
		/// Contains specifics COMMON settings
		/// </summary>
		public OutputCommonSettings OutputCommonSettings { get; set; }

		/// <summary>    
		/// Contains specifics META DATAS settings
		/// </summary>
		public OutputMetaDatasSettings OutputMetaDatasSettings { get; set; }

		public CPdfOutputParameters.ePdfVersion Version { get; set; }

		/// <summary>
		/// True for the four PDF/A versions. UpdateOutputParameters uses it for the JPEG 2000 lock,
		/// forced font embedding and skipping encryption.
		/// </summary>
		public bool PdfA
		{
			get
			{
				return ((this.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_a)
					|| (this.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion14_PdfA_b)
					|| (this.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion17_PdfA)
					|| (this.Version == CPdfOutputParameters.ePdfVersion.ePdfVersion16_PdfA));
			}
		}

		/// <summary>
		/// Lazily creates a parameter object holding only the type, version and writing mode; the
		/// next UpdateOutputParameters call replaces it.
		/// </summary>
		public CPdfOutputParameters PdfOutputParameters
		{
			get
			{
				return pdfOutputParameters ?? (pdfOutputParameters = new CPdfOutputParameters(PdfTypeEx.Type, Version)
					{
						WritingMode = CPdfOutputParameters.ePdfWritingMode.ePdfWritingMode_NoOptimization,
					});
			}
			// Used to update OutputParameter from UI
			set { pdfOutputParameters = value; }
		}

		/// <summary>
		/// Setting the type runs Refresh, which resets and re-applies the embed-font,
		/// include-graphics, retain-colour and Ihqc state, and then notifies the bindings.
		/// Assigning null still runs the reset part.
		/// </summary>
		public PdfTypeEx PdfTypeEx
		{
			get => pdfTypeEx;
			set
			{
				pdfTypeEx = value;
				Refresh();
				OnPropertyChanged("PdfTypeEx");
				OnPropertyChanged("PdfA");
				OnPropertyChanged("PdfAIsEnabled");
			}
		}

		/// <summary>
		/// Resets first so that locks from a previous type do not carry over, then applies the new
		/// type's locks. Image-only and Ihqc lock EmbedFont to false, and Ihqc also enables its
		/// settings. Image-plus-text changes the include-graphics filter, and CIS retains all
		/// colours. RetainColorMode is overwritten on every type change.
		/// </summary>
		private void Refresh()
		{
			// Restore values before processing
			SetEmbedFontFilter(false);
			OutputCommonSettings.SetIncludeGraphicsFilter(true, true);
			OutputCommonSettings.RetainColorMode = eRetainColorMode.eRetainColorDefault;
			OutputIhqcSettings.IhqcIsEnabled = false;

			if (PdfTypeEx == null)
				return;

			switch (PdfTypeEx.Type)
			{
				case CPdfOutputParameters.ePdfType.ePdfImgOnly:
					SetEmbedFontFilter(true);
					break;

				case CPdfOutputParameters.ePdfType.ePdfIhqc:
					SetEmbedFontFilter(true);
					OutputIhqcSettings.IhqcIsEnabled = true;
					break;

				case CPdfOutputParameters.ePdfType.ePdfImgText:
					OutputCommonSettings.SetIncludeGraphicsFilter(false, false);
					break;

				case CPdfOutputParameters.ePdfType.ePdfImgTextCIS:
					OutputCommonSettings.RetainColorMode = eRetainColorMode.eRetainColorAll;
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Derived from the type code in UpdateOutputParameters and not saved to XML.
		/// </summary>
		public bool StoreImage { get; set; }

		/// <summary>
		/// Follows the same pattern as EmbedFont: a locked read returns the forced value, and the
		/// stored choice survives the lock.
		/// </summary>
		public bool UseJpeg2000
		{
			get
			{
				return UseJpeg2000IsEnabled ? useJpeg2000 : useJpeg2000ForcedValue;
			}

			set
			{
				useJpeg2000 = value;
				OnPropertyChanged("UseJpeg2000");
			}
		}

		public bool UseJpeg2000IsEnabled
		{
			get { return useJpeg2000IsEnabled; }
		}

		/// <summary>
		/// Called by UpdateOutputParameters for PDF/A versions to lock JPEG 2000 off.
		/// </summary>
		public void SetUseJpeg2000Filter(bool isReadOnly, bool forcedValue = false)
		{
			useJpeg2000IsEnabled = !isReadOnly;

			if (isReadOnly)
				useJpeg2000ForcedValue = forcedValue;

			OnPropertyChanged("UseJpeg2000");
			OnPropertyChanged("UseJpeg2000IsEnabled");
		}

		/// <summary>
		/// Getter-only, so only the constructor can set it, and it sets it to false.
		/// </summary>
		public bool IhqcSettingsIsEnabled { get; }
		#endregion
		#endregion
	}
}
