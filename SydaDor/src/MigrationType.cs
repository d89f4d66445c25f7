namespace SydaDor {
	/// <summary>
	/// Direction of a data move between storage back ends.
	/// </summary>
	public enum MigrationType {
		//No migration
		None = 0,

		//Move data to database
		ToDb = 1,

		//Move data to file system
		ToFs = 2,
	}
}
