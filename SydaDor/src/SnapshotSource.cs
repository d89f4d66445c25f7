/*
 * Snapshot origins with implicit values: Common 0, Server 1, Service 2.
 */
namespace SydaDor {
	public enum SnapshotSource {
		Common,
		Server,
		Service
	}
}
