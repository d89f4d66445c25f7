/*
 * Forwards space operations (create, search, load, update, deactivate, reactivate, check reports,
 * delete) to the static API.Space methods, appending the Connection stored at construction as the
 * last argument. Methods that act on an existing space take its MCode first as tmpthisinstance,
 * the same type Load takes as space_.
 */
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.LowLevel;

namespace TorroVan.Services.Proprietary
{
	internal class SpaceProprietaryService : ISpaceService, IService
	{
		private Connection dcc;

		public SpaceProprietaryService(Connection dcc) 
		{
			this.dcc = dcc;
		}
		
		
		public void Create(MChunkCreateData chunkData_)
		{
			API.Space.Create(chunkData_, dcc);
		}
		
		public IList<MChunkInfo> Search(MChunkSearchCriteria criteria_)
		{
			return API.Space.Search(criteria_, dcc);
		}
		
		public MChunkInfo Load(MCode space_)
		{
			return API.Space.Load(space_, dcc);
		}
		
		public void Update(MCode tmpthisinstance, MChunkData chunkData_)
		{
			API.Space.Update(tmpthisinstance, chunkData_, dcc);
		}
		
		public void Desactivate(MCode tmpthisinstance)
		{
			API.Space.Desactivate(tmpthisinstance, dcc);
		}
		
		public void Reactivate(MCode tmpthisinstance)
		{
			API.Space.Reactivate(tmpthisinstance, dcc);
		}
		
		/// <summary>
		/// The check report has three forms: this one returns the bytes as BinaryData, the ToFile
		/// variant writes to destinationFile_ and returns nothing, and GenerateCheckReport returns
		/// only an MCode.
		/// </summary>
		public TorroVan.Types.BinaryData GenerateCheckReportDirectly(MCode tmpthisinstance, MBool advanced_)
		{
			return API.Space.GenerateCheckReportDirectly(tmpthisinstance, advanced_, dcc);
		}
		
		public void GenerateCheckReportDirectlyToFile(MCode tmpthisinstance, MBool advanced_, MString destinationFile_)
		{
			API.Space.GenerateCheckReportDirectlyToFile(tmpthisinstance, advanced_, destinationFile_, dcc);
		}
		
		public MCode GenerateCheckReport(MCode tmpthisinstance, MBool advanced_)
		{
			return API.Space.GenerateCheckReport(tmpthisinstance, advanced_, dcc);
		}
		
		public void Delete(MCode tmpthisinstance)
		{
			API.Space.Delete(tmpthisinstance, dcc);
		}
	}
}
