/*
 * Declares the session-bound WCF contract for moving file data, offering upload and download both
 * as direct calls and as Begin/End pairs.
 */
using System;
using System.ServiceModel;

namespace SydaDor {
	[ServiceContract(Namespace = "http://GARVAREN11Server", Name = "IProjectServiceMtom", SessionMode = SessionMode.Required)]
	public interface IProjectServiceMtom {
		[OperationContract] void MtomPing();
		[OperationContract] void Upload(UploadData data);
		/// <summary>
		/// This is the asynchronous form of Upload, and EndUpload carries no OperationContract
		/// attribute, as that pattern requires.
		/// </summary>
		[OperationContract(AsyncPattern = true)] IAsyncResult BeginUpload(UploadData data, AsyncCallback callback, object state);
		void EndUpload(IAsyncResult result);

		[OperationContract]
		DownloadData Download(DownloadParameters parameters);
		[OperationContract(AsyncPattern = true)] IAsyncResult BeginDownload(DownloadParameters parameters, AsyncCallback callback, object state);
		DownloadData EndDownload(IAsyncResult result);
	}
}
