/*
 * Bit flags naming modules that combine into one value. All and IDRS_MOD_ALL set the low 16 bits,
 * covering every named flag.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SydaDor {
	[Flags] [SuppressMessage("ReSharper", "InconsistentNaming")]
	public enum Modules {
		None = 0x00000000,
		/// <summary>
		/// For example, DRS | BarCode gives 0x6.
		/// </summary>
		DRS = 0x00000002,
		BarCode = 0x00000004,
		Preprocessing = 0x00000008,
		Formatting = 0x00000010,
		LeadTools = 0x00000020,
		FingerPrint = 0x00000040,
		ImageFile = 0x00000080,
		SnowBound = 0x00000100,
		Format6 = 0x00001000,
		IDRS_MODULE_PDF = 0x00002000,

		All = 0x0000FFFF,
		IDRS_MOD_ALL = All,
	}
}
