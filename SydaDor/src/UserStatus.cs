/*
 * Data-contract enum in which only EnumMember-marked values serialize, sent by name.
 */
using System.Runtime.Serialization;

namespace SydaDor {
	[DataContract(Name = "UserStatus")] public enum UserStatus {
		[EnumMember] Active,
		[EnumMember] Inactive,
		[EnumMember] Guest
	}
}
