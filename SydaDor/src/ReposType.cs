/*
 * Repository kinds with implicit values, from Server at 0 to Production at 6.
 */
namespace SydaDor {
	public enum ReposType {
		Server,
		Service,
		Client,
		MultiClientLocal,
		CommonStructure,
		ServiceStructure,
		Production
	}
}
