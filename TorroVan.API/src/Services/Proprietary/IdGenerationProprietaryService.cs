/*
 * Implements IIdGenerationService by forwarding to API.IdGeneration with the stored connection.
 * Each call names its target by the MString in tmpthisinstance, and GetNextId returns the MLong it
 * gets back for the requested increment.
 */
using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.Proprietary
{
	/// <summary>
	/// Id generation
	/// </summary>
	internal class IdGenerationProprietaryService : IIdGenerationService
	{
		private Connection dcc;




		public IdGenerationProprietaryService(Connection dcc) {
			this.dcc = dcc;
		}




		#region Interface implementation

		public MLong GetNextId(MString tmpthisinstance,MLong increment_) {
			return API.IdGeneration.GetNextId(tmpthisinstance,increment_,dcc);
		}

		public void Reset(MString tmpthisinstance,MLong initialValue_) {
			API.IdGeneration.Reset(tmpthisinstance,initialValue_,dcc);
		}

		public void Delete(MString tmpthisinstance) {
			API.IdGeneration.Delete(tmpthisinstance,dcc);
		}

		#endregion
	}
}
