/*
 * Roles with fixed values from 0 to 3, where the default None is 0.
 */
using System.Diagnostics.CodeAnalysis;

namespace SydaDor {
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public enum Role {
		None = 0,
		Capture = 1,
		Validation = 2,
		Exportation = 3,
	}
}
