/*
 * Holds lookup tables that map document-size, column-mode and layout enum values to the text used
 * in settings. Each Parse accepts either the internal name or the display text, ignoring case. If
 * neither matches, it falls back to the enum's own parsing. ToString returns the internal name,
 * which is the form the settings Write methods store.
 */
using System;
using System.Collections.Generic;
using IDRSNET;

namespace DraneTia
{
	public class DocumentSize
	{
		/// <summary>
		/// A fixed list of sizes, each in portrait and landscape. The default constructor relies on
		/// index 2 being A4.
		/// </summary>
		private static DocumentSize[] all = new DocumentSize[]
		{
			new DocumentSize("A3", eDocumentSize.DocumentSizeA3),
			new DocumentSize("A3 Landscape", eDocumentSize.DocumentSizeA3Landscape),
			new DocumentSize("A4", eDocumentSize.DocumentSizeA4),
			new DocumentSize("A4 Landscape", eDocumentSize.DocumentSizeA4Landscape),
			new DocumentSize("A5", eDocumentSize.DocumentSizeA5),
			new DocumentSize("A5 Landscape", eDocumentSize.DocumentSizeA5Landscape),
			new DocumentSize("A6", eDocumentSize.DocumentSizeA6),
			new DocumentSize("A6 Landscape", eDocumentSize.DocumentSizeA6Landscape),
			new DocumentSize("B4", eDocumentSize.DocumentSizeB4),
			new DocumentSize("B4 Landscape", eDocumentSize.DocumentSizeB4Landscape),
			new DocumentSize("B5", eDocumentSize.DocumentSizeB5),
			new DocumentSize("B5 Landscape", eDocumentSize.DocumentSizeB5Landscape),
			new DocumentSize("Executive", eDocumentSize.DocumentSizeExecutive),
			new DocumentSize("Executive Landscape", eDocumentSize.DocumentSizeExecutiveLandscape),
			new DocumentSize("Legal", eDocumentSize.DocumentSizeLegal),
			new DocumentSize("Legal Landscape", eDocumentSize.DocumentSizeLegalLandscape),
			new DocumentSize("Letter", eDocumentSize.DocumentSizeLetter),
			new DocumentSize("Letter Landscape", eDocumentSize.DocumentSizeLetterLandscape),
			new DocumentSize("Tabloid", eDocumentSize.DocumentSizeTabloid),
			new DocumentSize("Tabloid Landscape", eDocumentSize.DocumentSizeTabloidLandscape)
		};

		public static IEnumerable<DocumentSize> All
		{
			get
			{
				return DraneTia.DocumentSize.all;
			}
		}

		public string Name
		{
			get;
			private set;
		}

		public eDocumentSize Id
		{
			get;
			private set;
		}

		/// <summary>
		/// Copies entry 2 of the table, A4, as the default size.
		/// </summary>
		public DocumentSize()
		{
			this.Name = DraneTia.DocumentSize.all[2].Name;
			this.Id = DraneTia.DocumentSize.all[2].Id;
		}

		public DocumentSize(string name, eDocumentSize id)
		{
			this.Name = name;
			this.Id = id;
		}

		public override string ToString()
		{
			return this.Name;
		}
	}

	public class ColumnModeEx
	{
		/// <summary>
		/// Row i must match enum value i: ToString indexes by the enum's integer value, and Parse
		/// casts the matching row index back.
		/// </summary>
		private static readonly string[,] All = new string[,]
		{
			{
				"ColumnIgnore",
				"Ignore"
			},
			{
				"ColumnUse",
				"Use column mode"
			},
			{
				"ColumnUseInsertColumnBreaks",
				"Use column mode and insert column breaks"
			}
		};

		public static string ToString(eColumnMode value)
		{
			// A value outside 0–2 throws IndexOutOfRangeException.
			return DraneTia.ColumnModeEx.All[(int)value, 0];
		}

		public static bool Parse(string text, ref eColumnMode value)
		{
			if (text == null)
			{
				return false;
			}
			int length = DraneTia.ColumnModeEx.All.GetLength(0);
			for (int i = 0; i < length; i++)
			{
				// Compares against both columns, so "ColumnUse" and "use column mode" both give
				// (eColumnMode)1.
				if (string.Equals(text, DraneTia.ColumnModeEx.All[i, 0], StringComparison.InvariantCultureIgnoreCase) || string.Equals(text, DraneTia.ColumnModeEx.All[i, 1], StringComparison.InvariantCultureIgnoreCase))
				{
					value = (eColumnMode)i;
					return true;
				}
			}
			// Enum.TryParse also accepts enum member names and numeric text. On failure it
			// overwrites value with the enum's zero value, so callers should use value only when
			// true is returned.
			return Enum.TryParse<eColumnMode>(text, true, out value);
		}
	}

	public class LayoutTypeEx
	{
		private static readonly string[,] All = new string[,]
		{
			{
				"CreateBodyText",
				"Create body text"
			},
			{
				"RecreateSrcDoc",
				"Recreate source document"
			},
			{
				"RetainWordAndParagraphFmt",
				"Retain word and paragraph format"
			}
		};

		/// <summary>
		/// Gives the first column, for example "RetainWordAndParagraphFmt" for value 2, which is
		/// what Read and Parse accept back.
		/// </summary>
		public static string ToString(eLayoutType value)
		{
			return DraneTia.LayoutTypeEx.All[(int)value, 0];
		}

		public static bool Parse(string text, ref eLayoutType value)
		{
			if (text == null)
			{
				return false;
			}
			int length = DraneTia.LayoutTypeEx.All.GetLength(0);
			for (int i = 0; i < length; i++)
			{
				// Matching either column lets both the stored name and the display text
				// round-trip. For example, "retain word and paragraph format" matches row 2 and
				// gives (eLayoutType)2.
				if (string.Equals(text, DraneTia.LayoutTypeEx.All[i, 0], StringComparison.InvariantCultureIgnoreCase) || string.Equals(text, DraneTia.LayoutTypeEx.All[i, 1], StringComparison.InvariantCultureIgnoreCase))
				{
					value = (eLayoutType)i;
					return true;
				}
			}
			// Falls back to the enum's own names or numeric text. On failure value becomes the
			// zero value, so SetOption and Read apply it only on true.
			return Enum.TryParse<eLayoutType>(text, true, out value);
		}
	}

}
