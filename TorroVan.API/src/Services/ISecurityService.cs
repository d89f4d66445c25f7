using TorroVan.LowLevel;

namespace TorroVan.Services
{
	/// <summary>
	/// Rights of the connected user.
	/// </summary>
	public interface ISecurityService : IService
	{
		/// <summary>
		/// True when the connected user may only read.
		/// </summary>
		bool HasReadOnlyRights();
	}
}
