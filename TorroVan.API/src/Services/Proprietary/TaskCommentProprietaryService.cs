/*
 * Forwards task comment creation, counting, searching, loading, updating and deletion to the
 * static API.TaskComment methods, appending the Connection stored at construction. Create and
 * Update take the same MTaskCommentData type, and Create returns an MCode, the type Update and
 * Delete take as tmpthisinstance.
 */
using System.Collections.Generic;
using TorroVan.Messages;
using TorroVan.LowLevel;

namespace TorroVan.Services.Proprietary
{
	internal class TaskCommentProprietaryService : ITaskCommentService, IService
	{
		private Connection dcc;

		public TaskCommentProprietaryService(Connection dcc) 
		{
			this.dcc = dcc;
		}
		
		
		public MCode Create(MTaskCommentData comment_)
		{
			return API.TaskComment.Create(comment_, dcc);
		}
		
		public MInteger Count(MTaskCommentSearchCriteria criteria_)
		{
			return API.TaskComment.Count(criteria_, dcc);
		}
		
		public IList<MTaskCommentInfo> Search(MTaskCommentSearchCriteria criteria_)
		{
			return API.TaskComment.Search(criteria_, dcc);
		}
		
		public MTaskCommentInfo Load(MCode taskcomment_)
		{
			return API.TaskComment.Load(taskcomment_, dcc);
		}
		
		public void Update(MCode tmpthisinstance, MTaskCommentData data_)
		{
			API.TaskComment.Update(tmpthisinstance, data_, dcc);
		}
		
		public void Delete(MCode tmpthisinstance)
		{
			API.TaskComment.Delete(tmpthisinstance, dcc);
		}
	}
}
