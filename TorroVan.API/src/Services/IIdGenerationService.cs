/*
 * Draws, resets and deletes MLong sequences keyed by an MString rather than an MCode.
 */
#region Using directives
using TorroVan.Messages;

#endregion

namespace TorroVan.Services
{
	public interface IIdGenerationService : IService
	{
		MLong GetNextId(MString tmpthisinstance, MLong increment_);
		void Reset(MString tmpthisinstance, MLong initialValue_);
		void Delete(MString tmpthisinstance);
	}
}
