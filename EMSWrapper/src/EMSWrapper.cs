using System;
using System.Web;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using Newtonsoft.Json;
using ValmevexWrappers.Http;
using ValmevexWrappers.Http.Resource;
using ValmevexWrappers.Util;

public partial class EMSWrapper<T>
{
    /// <summary>
    /// This function will Add ListTypeName in license list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="licenseXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> AddListTypeValueResponse </returns>
	public T addListTypeNameinlicenselist2_9(EMSToken token, string licenseXml, out string status)
	{
		// T belongs to the class, so every method on one wrapper instance returns the same T.
		// Calls that expect different response types need wrapper instances built with those
		// types.
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// Dictionary.Add throws on a duplicate key, so each key may be added only once per
		// request. Values may be null, and a null licenseXml is stored as it is.
		parameters.Add("licenseXml",licenseXml);
		// The same listItem.ws path serves search with GET and add with PUT, so the verb alone
		// picks the operation.
		HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download/licenseList/listItem.ws",parameters, token, "PUT",useSSL);
        T returnObject;
        // status is written before CheckForError runs. Because it is an out parameter, the
        // caller's variable already holds the session status whatever the check then does.
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will get entitlement downloads for corresponding associated item
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="itemId">string(Required)</param>	
    /// <param name="itemType">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>TDownloadListResponse</returns>
	public T getEntitlementDownloads2_9(EMSToken token, string itemId, string itemType, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// The key is "ItemId" with a capital I, while "itemType" is lower-case. Keys are sent as
		// written, so keep this casing when editing.
		parameters.Add("ItemId",itemId);
        parameters.Add("itemType", itemType);

		HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download/Entitlement-item.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// DIS must be able manage a list of downloads to associate to a product. A download model includes at a minimum a link to the product
    /// being associated to the download.  This method will search such downloads
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadName">string(Required)</param>	
    /// <param name="version">string(Required)</param>	
    /// <param name="vendor">string(Required)</param>	
    /// <param name="state">string(Required)</param>	
    /// <param name="EOL">string(Required)</param>	
    /// <param name="productName">string(Required)</param>	
    /// <param name="releaseDate">string(Required)</param>	
    /// <param name="downloadFileName">string(Required)</param>	
    /// <param name="associateDownloadName">string(Required)</param>	
    /// <param name="associateDownloadVersion">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>TDownloadListResponse</returns>
	public T searchDownloads2_9(EMSToken token, string downloadName, string version, string vendor, string state, string EOL, string productName, string releaseDate, string downloadFileName, string associateDownloadName, string associateDownloadVersion, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("downloadName",downloadName);
		parameters.Add("version",version);
		parameters.Add("vendor",vendor);
		parameters.Add("state",state);
		parameters.Add("EOL",EOL);
		parameters.Add("productName",productName);
		parameters.Add("releaseDate",releaseDate);
		parameters.Add("downloadFileName",downloadFileName);
		parameters.Add("associateDownloadName",associateDownloadName);
		parameters.Add("associateDownloadVersion",associateDownloadVersion);
		// Every search key is added even when its value is null or empty, so the dictionary always
		// holds all ten names.
		HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This method is specifically used to create a content model in the DIS module
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>DownloadResponse</returns>
	public T createDownload2_9(EMSToken token, string downloadXml, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("downloadXml",downloadXml);
		// download.ws is shared with searchDownloads2_9. PUT creates and GET searches.
		HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download.ws",parameters, token, "PUT",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This module is specifically used for the purpose of deleting a content in the DIS module.  This of course requires the DownloadId.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadId">int?(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>EmptyResponse</returns>
	public T deleteDownload2_9(EMSToken token, int? downloadId, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// A null id is sent as an empty string rather than being left out, so the key is always
		// present.
		parameters.Add("downloadId",downloadId.HasValue ? downloadId.ToString() : "");
		// The id is put into the path as well as into the parameters. Concatenating an int? uses
		// its own string form, so 42 gives "v2_9/ws/download/42.ws", and a null id leaves nothing
		// between the slash and ".ws". The id must have a value for the path to name a download.
		HTTPSession<T> session = new HTTPSession<T>("v2_9/ws/download/"+ downloadId +".ws",parameters, token, "DELETE",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// DIS must be able manage a list of downloads to associate to a product. A download model includes basic information like name, version, download file and associated products.
    /// This method will search download for corresponding downloadId.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadId">int?(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>TDownloadResponse</returns>
	public T getDownloadById3_0(EMSToken token, int? downloadId, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("downloadId",downloadId.HasValue ? downloadId.ToString() : "");
		// This is the same per-id path shape as deleteDownload. GET reads and DELETE removes, so
		// the verb is the only difference. A null id leaves the path as "v3_0/ws/download/.ws".
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download/"+ downloadId +".ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}


    /// <summary>
    /// This function will Search Name in vendor list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="ListTypeValueId">int?(Required)</param>	
    /// <param name="ListTypeValueName">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> searchListTypeValueResponse </returns>
	public T searchvendorlistItem3_0(EMSToken token, int? ListTypeValueId, string ListTypeValueName, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// A null id is sent as an empty string. The name is added as given, so both keys are
		// always present and only the server decides which one narrows the search.
		parameters.Add("ListTypeValueId",ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");
		parameters.Add("ListTypeValueName",ListTypeValueName);
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download/vendorList/listItem.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Search Name in download list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="ListTypeValueId">int?(Required)</param>	
    /// <param name="ListTypeValueName">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> searchListTypeValueResponse </returns>
	public T searchdownloadlistItem3_0(EMSToken token, int? ListTypeValueId, string ListTypeValueName, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// Same shape as the vendor list search. Only the list segment of the path, downloadList,
		// differs.
		parameters.Add("ListTypeValueId",ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");
		parameters.Add("ListTypeValueName",ListTypeValueName);
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download/downloadList/listItem.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Search Name in license list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="ListTypeValueId">int?(Required)</param>	
    /// <param name="ListTypeValueName">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> searchListTypeValueResponse </returns>
	public T searchlicenselistItem3_0(EMSToken token, int? ListTypeValueId, string ListTypeValueName, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// Same shape as the other list searches, against licenseList.
		parameters.Add("ListTypeValueId",ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");
		parameters.Add("ListTypeValueName",ListTypeValueName);
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download/licenseList/listItem.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Search Name in product list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="ListTypeValueId">int?(Required)</param>	
    /// <param name="ListTypeValueName">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> searchListTypeValueResponse </returns>
	public T searchproductlistItem3_0(EMSToken token, int? ListTypeValueId, string ListTypeValueName, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// Same shape as the other list searches, against productList.
		parameters.Add("ListTypeValueId",ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");
		parameters.Add("ListTypeValueName",ListTypeValueName);
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download/productList/listItem.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Add ListTypeName in vendor list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="vendorXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> AddListTypeValueResponse </returns>
	public T addListTypeNameinvendorlist3_0(EMSToken token, string vendorXml, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("vendorXml",vendorXml);
		// PUT on the same path that searchvendorlistItem3_0 reads with GET. The body key is
		// "vendorXml".
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download/vendorList/listItem.ws",parameters, token, "PUT",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Add ListTypeName in download list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> AddListTypeValueResponse </returns>
	public T addListTypeNameindownloadlist3_0(EMSToken token, string downloadXml, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("downloadXml",downloadXml);
		// PUT on the path that searchdownloadlistItem3_0 reads with GET. The key is "downloadXml".
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download/downloadList/listItem.ws",parameters, token, "PUT",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Add ListTypeName in product list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="productXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> AddListTypeValueResponse </returns>
	public T addListTypeNameinproductlist3_0(EMSToken token, string productXml, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("productXml",productXml);
		// PUT on the path that searchproductlistItem3_0 reads with GET. The key is "productXml".
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download/productList/listItem.ws",parameters, token, "PUT",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Add ListTypeName in license list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="licenseXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> AddListTypeValueResponse </returns>
	public T addListTypeNameinlicenselist3_0(EMSToken token, string licenseXml, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("licenseXml",licenseXml);
		// PUT on the path that searchlicenselistItem3_0 reads with GET. The key is "licenseXml".
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download/licenseList/listItem.ws",parameters, token, "PUT",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will get entitlement downloads for corresponding associated item
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="itemId">string(Required)</param>	
    /// <param name="itemType">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>TDownloadListResponse</returns>
	public T getEntitlementDownloads3_0(EMSToken token, string itemId, string itemType, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// The key keeps the capital I, as in the v2_9 method, while itemType stays lower-case.
		parameters.Add("ItemId",itemId);
        parameters.Add("itemType", itemType);
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download/Entitlement-item.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// DIS must be able manage a list of downloads to associate to a product. A download model includes at a minimum a link to the product
    /// being associated to the download.  This method will search such downloads
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadName">string(Required)</param>	
    /// <param name="version">string(Required)</param>	
    /// <param name="vendor">string(Required)</param>	
    /// <param name="state">string(Required)</param>	
    /// <param name="EOL">string(Required)</param>	
    /// <param name="productName">string(Required)</param>	
    /// <param name="releaseDate">string(Required)</param>	
    /// <param name="downloadFileName">string(Required)</param>	
    /// <param name="associateDownloadName">string(Required)</param>	
    /// <param name="associateDownloadVersion">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>TDownloadListResponse</returns>
	public T searchDownloads3_0(EMSToken token, string downloadName, string version, string vendor, string state, string EOL, string productName, string releaseDate, string downloadFileName, string associateDownloadName, string associateDownloadVersion, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// These are the same ten keys as searchDownloads2_9, and only the version prefix changes.
		// Mirror any key change across all three versions.
		parameters.Add("downloadName",downloadName);
		parameters.Add("version",version);
		parameters.Add("vendor",vendor);
		parameters.Add("state",state);
		parameters.Add("EOL",EOL);
		parameters.Add("productName",productName);
		parameters.Add("releaseDate",releaseDate);
		parameters.Add("downloadFileName",downloadFileName);
		parameters.Add("associateDownloadName",associateDownloadName);
		parameters.Add("associateDownloadVersion",associateDownloadVersion);
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This method is specifically used to create a content model in the DIS module
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>DownloadResponse</returns>
	public T createDownload3_0(EMSToken token, string downloadXml, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("downloadXml",downloadXml);
		// Same as createDownload2_9 under the v3_0 prefix. PUT here and GET in searchDownloads3_0
		// share download.ws.
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download.ws",parameters, token, "PUT",useSSL);
		T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This module is specifically used for the purpose of deleting a content in the DIS module.  This of course requires the DownloadId.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadId">int?(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>EmptyResponse</returns>
	public T deleteDownload3_0(EMSToken token, int? downloadId, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("downloadId",downloadId.HasValue ? downloadId.ToString() : "");
		// As in deleteDownload2_9, the id is both a path segment and a parameter. For example, 7
		// gives "v3_0/ws/download/7.ws".
		HTTPSession<T> session = new HTTPSession<T>("v3_0/ws/download/"+ downloadId +".ws",parameters, token, "DELETE",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// DIS must be able manage a list of downloads to associate to a product. A download model includes basic information like name, version, download file and associated products.
    /// This method will search download for corresponding downloadId.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadId">int?(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>TDownloadResponse</returns>
	public T getDownloadById3_1(EMSToken token, int? downloadId, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("downloadId",downloadId.HasValue ? downloadId.ToString() : "");
		// The per-id path is shared with deleteDownload3_1, and only the verb differs. The id must
		// have a value for the path to name a download.
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download/"+ downloadId +".ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);
        return returnObject;
	}


    /// <summary>
    /// This function will Search Name in vendor list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="ListTypeValueId">int?(Required)</param>	
    /// <param name="ListTypeValueName">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> searchListTypeValueResponse </returns>
	public T searchvendorlistItem3_1(EMSToken token, int? ListTypeValueId, string ListTypeValueName, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// A null id is sent as an empty string, as in the v3_0 search.
		parameters.Add("ListTypeValueId",ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");
		parameters.Add("ListTypeValueName",ListTypeValueName);
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download/vendorList/listItem.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Search Name in download list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="ListTypeValueId">int?(Required)</param>	
    /// <param name="ListTypeValueName">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> searchListTypeValueResponse </returns>
	public T searchdownloadlistItem3_1(EMSToken token, int? ListTypeValueId, string ListTypeValueName, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// Only the v3_1 prefix separates this from searchdownloadlistItem3_0.
		parameters.Add("ListTypeValueId",ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");
		parameters.Add("ListTypeValueName",ListTypeValueName);
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download/downloadList/listItem.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);
        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Search Name in license list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="ListTypeValueId">int?(Required)</param>	
    /// <param name="ListTypeValueName">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> searchListTypeValueResponse </returns>
	public T searchlicenselistItem3_1(EMSToken token, int? ListTypeValueId, string ListTypeValueName, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("ListTypeValueId",ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");
		// Only the v3_1 prefix separates this from searchlicenselistItem3_0.
		parameters.Add("ListTypeValueName",ListTypeValueName);
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download/licenseList/listItem.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);
        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Search Name in product list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="ListTypeValueId">int?(Required)</param>	
    /// <param name="ListTypeValueName">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> searchListTypeValueResponse </returns>
	public T searchproductlistItem3_1(EMSToken token, int? ListTypeValueId, string ListTypeValueName, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("ListTypeValueId",ListTypeValueId.HasValue ? ListTypeValueId.ToString() : "");
		parameters.Add("ListTypeValueName",ListTypeValueName);
		// Only the v3_1 prefix separates this from searchproductlistItem3_0.
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download/productList/listItem.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Add ListTypeName in vendor list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="vendorXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> AddListTypeValueResponse </returns>
	public T addListTypeNameinvendorlist3_1(EMSToken token, string vendorXml, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("vendorXml",vendorXml);
		// PUT on the path that searchvendorlistItem3_1 reads with GET.
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download/vendorList/listItem.ws",parameters, token, "PUT",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Add ListTypeName in download list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> AddListTypeValueResponse </returns>
	public T addListTypeNameindownloadlist3_1(EMSToken token, string downloadXml, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("downloadXml",downloadXml);
		// PUT on the path that searchdownloadlistItem3_1 reads with GET.
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download/downloadList/listItem.ws",parameters, token, "PUT",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Add ListTypeName in product list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="productXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> AddListTypeValueResponse </returns>
	public T addListTypeNameinproductlist3_1(EMSToken token, string productXml, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("productXml",productXml);
		// PUT on the path that searchproductlistItem3_1 reads with GET.
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download/productList/listItem.ws",parameters, token, "PUT",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will Add ListTypeName in license list.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="licenseXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns> AddListTypeValueResponse </returns>
	public T addListTypeNameinlicenselist3_1(EMSToken token, string licenseXml, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("licenseXml",licenseXml);
		// PUT on the path that searchlicenselistItem3_1 reads with GET.
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download/licenseList/listItem.ws",parameters, token, "PUT",useSSL);
		T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This function will get entitlement downloads for corresponding associated item
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="itemId">string(Required)</param>	
    /// <param name="itemType">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>TDownloadListResponse</returns>
	public T getEntitlementDownloads3_1(EMSToken token, string itemId, string itemType, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// The key keeps the capital I, as in the earlier versions.
		parameters.Add("ItemId",itemId);
        parameters.Add("itemType", itemType);
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download/Entitlement-item.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// DIS must be able manage a list of downloads to associate to a product. A download model includes at a minimum a link to the product
    /// being associated to the download.  This method will search such downloads
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadName">string(Required)</param>	
    /// <param name="version">string(Required)</param>	
    /// <param name="vendor">string(Required)</param>	
    /// <param name="state">string(Required)</param>	
    /// <param name="EOL">string(Required)</param>	
    /// <param name="productName">string(Required)</param>	
    /// <param name="releaseDate">string(Required)</param>	
    /// <param name="downloadFileName">string(Required)</param>	
    /// <param name="associateDownloadName">string(Required)</param>	
    /// <param name="associateDownloadVersion">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>TDownloadListResponse</returns>
	public T searchDownloads3_1(EMSToken token, string downloadName, string version, string vendor, string state, string EOL, string productName, string releaseDate, string downloadFileName, string associateDownloadName, string associateDownloadVersion, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// These are the same ten keys as the v2_9 and v3_0 searches. All are added even when null.
		parameters.Add("downloadName",downloadName);
		parameters.Add("version",version);
		parameters.Add("vendor",vendor);
		parameters.Add("state",state);
		parameters.Add("EOL",EOL);
		parameters.Add("productName",productName);
		parameters.Add("releaseDate",releaseDate);
		parameters.Add("downloadFileName",downloadFileName);
		parameters.Add("associateDownloadName",associateDownloadName);
		parameters.Add("associateDownloadVersion",associateDownloadVersion);
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download.ws",parameters, token, "GET",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);
        return returnObject;
		
	}
	
    /// <summary>
    /// This method is specifically used to create a content model in the DIS module
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadXml">string(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>DownloadResponse</returns>
	public T createDownload3_1(EMSToken token, string downloadXml, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("downloadXml",downloadXml);
		// Same as the earlier createDownload methods under the v3_1 prefix.
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download.ws",parameters, token, "PUT",useSSL);
		T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
    /// <summary>
    /// This module is specifically used for the purpose of deleting a content in the DIS module.  This of course requires the DownloadId.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="downloadId">int?(Required)</param>	
    /// <param name="status">out string</param>	
    /// <returns>EmptyResponse</returns>
	public T deleteDownload3_1(EMSToken token, int? downloadId, out string status)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("downloadId",downloadId.HasValue ? downloadId.ToString() : "");
		// As in the other delete methods, the path is built from the id's string form. A null id
		// yields "v3_1/ws/download/.ws".
		HTTPSession<T> session = new HTTPSession<T>("v3_1/ws/download/"+ downloadId +".ws",parameters, token, "DELETE",useSSL);
        T returnObject;
        status = session.processRequest(out returnObject);
        EMSUtil.CheckForError(status);

        return returnObject;

		
	}
	
	/// <summary>
    /// This function will get all the custom attribute for given entity
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="templateType">int?(Required)</param>	
    /// <param name="entityId">int?(Required)</param>	
    /// <returns>customAttributesResponse</returns>
	public T getEntityCustomAttributes(EMSToken token, int? templateType, int? entityId)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// Both ids go out as their decimal string, so 3 becomes "3", or as an empty string when
		// unset.
		parameters.Add("templateType",templateType.HasValue ? templateType.ToString() : "");
		parameters.Add("entityId",entityId.HasValue ? entityId.ToString() : "");
		// From here on, processRequest is called with no out status, and the returned object
		// itself goes to CheckForError. The versioned methods above check the status string
		// instead. These paths end in ".xml" rather than ".ws" and carry no version prefix.
		HTTPSession<T> session = new HTTPSession<T>("getEntityCustomAttributes.xml",parameters, token, "GET",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}
	
	/// <summary>
    /// This function will search all entities for given custom attribute name and value
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="attributeName">string(Required)</param>	
    /// <param name="templateType">int?(Required)</param>	
    /// <param name="attributeValue">string(Required)</param>	
    /// <returns>searchCustomAttributesResponse</returns>
	public T searchEntityByCustomAttribute(EMSToken token, string attributeName, int? templateType, string attributeValue)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("attributeName",attributeName);
		// templateType is the only numeric key here. The two strings are passed unchanged, and
		// null is allowed in the dictionary.
		parameters.Add("templateType",templateType.HasValue ? templateType.ToString() : "");
		parameters.Add("attributeValue",attributeValue);
		HTTPSession<T> session = new HTTPSession<T>("searchEntityByCustomAttribute.xml",parameters, token, "GET",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
	}
    
    /// <summary>
    /// This function will update the attribute for given entity
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="customAttribute">string(Required)</param>	
    /// <returns>customAttributesResponse</returns>
	public T updateCustomAttribute(EMSToken token, string customAttribute)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// customAttribute is passed as given. This call uses POST, unlike the two custom attribute
		// reads above, which use GET.
		parameters.Add("customAttribute",customAttribute);
		HTTPSession<T> session = new HTTPSession<T>("updateCustomAttribute.xml", parameters, token, "POST", useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}

	/// <summary>
    /// The createEntitlement method is used to make a brand new (with no line items) end-user entitlement using a product key from license models.  
    /// The call will return an entId which is a reference for EMS to retrieve this entitlement on calls such as searchEntitlements.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="startDate">DateTime?(Required)</param>	
    /// <param name="refId2">string</param>	
    /// <param name="customerId">string(Required)</param>	
    /// <param name="userRegistration">int?(Required)</param>	
    /// <param name="refId1">string</param>	
    /// <param name="revokeAllowed">string</param>	
    /// <param name="endDate">DateTime?(Required)</param>	
    /// <param name="isTest">bool?(Required)</param>	
    /// <param name="activationAllowed">string</param>	
    /// <param name="contactEmailId">string</param>	
    /// <returns>createEntitlementResponse</returns>
	public T createEntitlement(EMSToken token, DateTime? startDate, string refId2, string customerId, int? userRegistration, string refId1, string revokeAllowed, DateTime? endDate, bool? isTest, string activationAllowed, string contactEmailId)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// Dates go through dateFormat only when present. An unset date is sent as an empty string
		// and is never formatted.
		parameters.Add("startDate",startDate.HasValue ? dateFormat(startDate) : "");
		parameters.Add("refId2",refId2);
		parameters.Add("customerId",customerId);
		// userRegistration is an int? and is sent as its decimal string, for example 1 becomes
		// "1", or as an empty string when unset.
		parameters.Add("userRegistration",userRegistration.HasValue ? userRegistration.ToString() : "");
		parameters.Add("refId1",refId1);
		// revokeAllowed and activationAllowed are strings and are passed unchanged, unlike the
		// bool? isTest, which is converted with ToString.
		parameters.Add("revokeAllowed",revokeAllowed);
		parameters.Add("endDate",endDate.HasValue ? dateFormat(endDate) : "");
		// A null isTest sends an empty value, which is a different input from false, which sends
		// "False".
		parameters.Add("isTest",isTest.HasValue ? isTest.ToString() : "");
		parameters.Add("activationAllowed",activationAllowed);
		parameters.Add("contactEmailId",contactEmailId);
		HTTPSession<T> session = new HTTPSession<T>("createEntitlement.xml",parameters, token, "POST",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}

    
    
	
	/// <summary>
    /// The createEntitlement method is used to make a brand new (with no line items) end-user entitlement using a product key from license models.  
    /// The call will return an entId which is a reference for EMS to retrieve this entitlement on calls such as searchEntitlements.
    /// This createEntitlement has partnerId take value from customer partner association.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="startDate">DateTime?(Required)</param>	
    /// <param name="refId2">string</param>	
    /// <param name="customerId">string(Required)</param>	
    /// <param name="userRegistration">int?(Required)</param>	
    /// <param name="refId1">string</param>	
    /// <param name="revokeAllowed">string</param>	
    /// <param name="endDate">DateTime?(Required)</param>	
    /// <param name="isTest">bool?(Required)</param>	
    /// <param name="activationAllowed">string</param>	
    /// <param name="contactEmailId">string</param>	
    /// <param name="partnerId">string"</param>
    /// <returns>createEntitlementResponse</returns>
	public T createEntitlement(EMSToken token, DateTime? startDate, string refId2, string customerId, int? userRegistration, string refId1, string revokeAllowed, DateTime? endDate, bool? isTest, string activationAllowed, string contactEmailId, string partnerId)
	{
		// This overload differs from the one above only by the partnerId key. Keep the two in step
		// when a key is added to either.
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("startDate",startDate.HasValue ? dateFormat(startDate) : "");
		parameters.Add("refId2",refId2);
		parameters.Add("customerId",customerId);
		parameters.Add("userRegistration",userRegistration.HasValue ? userRegistration.ToString() : "");
		parameters.Add("refId1",refId1);
		// partnerId is added as given, and a null value stays null in the dictionary.
		parameters.Add("partnerId",partnerId);
		parameters.Add("revokeAllowed",revokeAllowed);
		parameters.Add("isTest",isTest.HasValue ? isTest.ToString() : "");
		parameters.Add("endDate",endDate.HasValue ? dateFormat(endDate) : "");
		parameters.Add("activationAllowed",activationAllowed);
		parameters.Add("contactEmailId",contactEmailId);
		HTTPSession<T> session = new HTTPSession<T>("createEntitlement.xml",parameters, token, "POST",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
	}
	
    /// <summary>
    /// This function will commit a given entitlement to make it ready for Activation/Redemption.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="entId">int?(Required)</param>	
    /// <returns>TEntitlementRecord</returns>
	public T commitEntitlement(EMSToken token, int? entId)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// Only entId is sent. A null entId becomes an empty string rather than being left out.
		parameters.Add("entId",entId.HasValue ? entId.ToString() : "");
		HTTPSession<T> session = new HTTPSession<T>("commitEntitlement.xml",parameters, token, "POST",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
	}
	
    /// <summary>
    /// The searchEntitlements method returns an entitlement that belongs to the logged in admin.  
    /// All search fields are optional but at least one must be passed to get a meaningful response.  
    /// When more than one is specified, an AND based search is performed.  The first five fields 
    /// use partial match, meaning the value provided does not have to be an exact match. The rest 
    /// are exact match values but partial results can still be returned.  For instance, a user can 
    /// search for state=ACTIVE and get states of BACKORDERED, ACTIVE, INACTIVE, and ARCHIVED.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="refId2">string(Required)</param>	
    /// <param name="customerId">int?(Required)</param>	
    /// <param name="refId1">string(Required)</param>	
    /// <param name="sortOrder">string(Required)</param>	
    /// <param name="pageSize">int?(Required)</param>	
    /// <param name="sortCol">string(Required)</param>	
    /// <param name="lifecycleState">string(Required)</param>	
    /// <param name="contactEmailId">string(Required)</param>	
    /// <param name="pageIndex">int?(Required)</param>	
    /// <param name="isTest">bool?(Required)</param>	
    /// <returns>TSearchEntitleListResponse</returns>
	public T searchEntitlements(EMSToken token, string refId2, int? customerId, string refId1, string sortOrder, int? pageSize, string sortCol, string lifecycleState, string contactEmailId, int? pageIndex, bool? isTest)
	{
		// All ten search keys are always added. Unset numbers and flags become empty strings, so
		// an unset isTest reaches the server as an empty value, not as "False".
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("refId2",refId2);
		parameters.Add("customerId",customerId.HasValue ? customerId.ToString() : "");
		parameters.Add("refId1",refId1);
		parameters.Add("sortOrder",sortOrder);
		// pageSize and pageIndex are sent as decimal strings, so page 2 of 50 goes out as "2" and
		// "50". An unset value is an empty string.
		parameters.Add("pageSize",pageSize.HasValue ? pageSize.ToString() : "");
		parameters.Add("isTest",isTest.HasValue ? isTest.ToString() : "");
		parameters.Add("sortCol",sortCol);
		parameters.Add("lifecycleState",lifecycleState);
		parameters.Add("contactEmailId",contactEmailId);
		parameters.Add("pageIndex",pageIndex.HasValue ? pageIndex.ToString() : "");
		HTTPSession<T> session = new HTTPSession<T>("searchEntitlements.xml",parameters, token, "GET",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}

	
	
	/// <summary>
    /// The getEntitlementItemById method returns line item information based on the line item id passed in
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="lineItemId">int?(Required)</param>	
    /// <returns>TEntitlementItemResponse</returns>
	public T getEntitlementItemById(EMSToken token, int? lineItemId)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// A null lineItemId becomes an empty string.
		parameters.Add("lineItemId",lineItemId.HasValue ? lineItemId.ToString() : "");
		HTTPSession<T> session = new HTTPSession<T>("getEntitlementItemById.xml",parameters, token, "GET",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}
	
    /// <summary>
    /// The getEntitlementItemByProductKey method returns line item information based on the products entitled
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="productKey">string(Required)</param>	
    /// <returns>TEntitlementItemResponse</returns>
	public T getEntitlementItemByProductKey(EMSToken token, string productKey)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// productKey is passed unchanged, and null stays null in the dictionary.
		parameters.Add("productKey",productKey);
		HTTPSession<T> session = new HTTPSession<T>("getEntitlementItemByProductKey.xml",parameters, token, "GET",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}
	
	/// <summary>
    /// This method changes the state of entitlement product/line item with given lineItemId to  ACTIVE or INACTIVE depending 
    /// on value of allowLogin flag.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="lineItemId">int?(Required)</param>	
    /// <param name="allowLogin">bool?(Required)</param>	
    /// <returns>EmptyResponse</returns>
    public T changeLineItemStatus(EMSToken token, int? lineItemId, bool? allowLogin)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // allowLogin goes out as "True" or "False", which the summary says selects ACTIVE or
        // INACTIVE. An unset flag sends an empty value.
        parameters.Add("allowLogin", allowLogin.HasValue ? allowLogin.ToString() : "");
        parameters.Add("lineItemId", lineItemId.HasValue ? lineItemId.ToString() : "");
        HTTPSession<T> session = new HTTPSession<T>("changeLineItemStatus.xml", parameters, token, "POST", useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;

    }

    
    
    
	/// <summary>
    /// This method changes the state of entitlement product/line item  to ACTIVE or INACTIVE for given productKeyId depending on allowLogin flag.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="productKey">string(Required)</param>	
    /// <param name="allowLogin">bool?(Required)</param>	
    /// <returns>EmptyResponse</returns>
	public T changeProductKeyStatus(EMSToken token, string productKey, bool? allowLogin)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("productKey",productKey);
		// As in changeLineItemStatus, the flag is sent as "True" or "False", or as an empty string
		// when unset.
		parameters.Add("allowLogin",allowLogin.HasValue ? allowLogin.ToString() : "");
		HTTPSession<T> session = new HTTPSession<T>("changeProductKeyStatus.xml",parameters, token, "POST",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}
	
    /// <summary>
    /// This method is used to change activation state for an entitlement without mentioning lineItemId. This particular web service takes entId as an input 
    /// using which it would update the activation state (status of the activation ID)  as “INACTIVE” (if current state is “ACTIVE”) or as “ACTIVE” (if current 
    /// state is “INACTIVE”) and return the status as a response.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="entId">int?(Required)</param>	
    /// <param name="activationAllowed">string(Required)</param>	
    /// <returns>RechargeEntitlementResponse</returns>
	public T changeEntitlementActivationState(EMSToken token, int? entId, string activationAllowed)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("entId",entId.HasValue ? entId.ToString() : "");
		// activationAllowed is a string and is passed unchanged, unlike the bool? flags elsewhere,
		// which are converted with ToString.
		parameters.Add("activationAllowed",activationAllowed);
		HTTPSession<T> session = new HTTPSession<T>("changeEntitlementActivationState.xml",parameters, token, "POST",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}
	
    /// <summary>
    /// This method is to recharge an entitlement specified by entId. An entitlement consumes merchants subscriptions, to recharge 
    /// the same subscriptions are required. Loads up the entitlement with rechargeAmount microsubscriptions, and the state would be BACKORDERED 
    /// if desired quantity is not available. The method returns an entId which is a reference for EMS to retrieve this entitlement on calls 
    /// such as searchEntitlements.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="entId">int?(Required)</param>	
    /// <param name="rechargeAmount">int?(Required)</param>	
    /// <returns>RechargeEntitlement</returns>
	public T rechargeEntitlement(EMSToken token, int? entId, int? rechargeAmount)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("entId",entId.HasValue ? entId.ToString() : "");
		// Both values go out as decimal strings, so a recharge of 500 becomes "500". Either one
		// left unset becomes an empty string.
		parameters.Add("rechargeAmount",rechargeAmount.HasValue ? rechargeAmount.ToString() : "");
		HTTPSession<T> session = new HTTPSession<T>("rechargeEntitlement.xml",parameters, token, "POST",useSSL);
		 T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}

    
    /// <summary>
    /// This method performs a renew function on the entitlement as a whole, meaning  all line 
    /// items will be renewed (if the logged in admin has permission to renew the entitlement). There 
    /// is a required input of the entitlement Id which must alone be sufficient to renew any entitlement 
    /// that was not fully revoked (Action=”Revoke”).  If the entitlement is not in Process the call will 
    /// fail.  If the entitlement had all line items revoked it will also fail. The return will echo the EntitlementId.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="renewEntItems">string(Required)</param>	
    /// <param name="entId">int?(Required)</param>	
    /// <param name="renewDate">DateTime?(Required)</param>	
    /// <returns>RenwEntitlement</returns>
	public T renewEntitlement(EMSToken token, string renewEntItems, int? entId, DateTime? renewDate)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		// renewEntItems is passed unchanged, and a null value is stored as null.
		parameters.Add("renewEntItems",renewEntItems);
		parameters.Add("entId",entId.HasValue ? entId.ToString() : "");
		// renewDate is formatted only when present. Otherwise an empty string is sent.
		parameters.Add("renewDate",renewDate.HasValue ? dateFormat(renewDate) : "");
		HTTPSession<T> session = new HTTPSession<T>("renewEntitlement.xml",parameters, token, "POST",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}

    /// <summary>
    /// This method is to renew a single line item. The required lineItemID is the same as parent 
    /// entitlement Id if there is just one line item in the entitlement. The Boolean flag 
    /// “cascadeExitingLMDates” refers to the LM (License Model) items if they exist in the line 
    /// item being renewed. If there are no LMs for the line item then this flag is ignored.  The 
    /// method returns the lineItemId.
    /// </summary>
    /// <param name="token">EMSToken</param>	
    /// <param name="cascadeExitingLMDates">string(Required)</param>	
    /// <param name="endDateNeverExpire">bool?(Required)</param>	
    /// <param name="renewDate">DateTime?(Required)</param>	
    /// <param name="lineItemId">int?(Required)</param>	
    /// <returns>RenwEntitlementItem</returns>
	public T renewLineItem(EMSToken token, string cascadeExitingLMDates, bool? endDateNeverExpire, DateTime? renewDate, int? lineItemId)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
        // A bool? is sent in .NET's capitalised form, so true becomes "True" and false becomes
        // "False". This differs from cascadeExistingLMDates below, which is lower-cased. An unset
        // flag is sent as an empty string.
        parameters.Add("endDateNeverExpire", endDateNeverExpire.HasValue ? endDateNeverExpire.ToString() : "");
        parameters.Add("renewDate", renewDate.HasValue ? dateFormat(renewDate) : "");
        parameters.Add("lineItemId", lineItemId.HasValue ? lineItemId.ToString() : "");
        // cascadeExitingLMDates must not be null, because ToLower is called on it and would throw
        // NullReferenceException before any request is built. It is lower-cased, so "True" or
        // "TRUE" goes out as "true". The key sent is spelled cascadeExistingLMDates, which differs
        // from the parameter name; change neither spelling without the other side in mind.
        parameters.Add("cascadeExistingLMDates", cascadeExitingLMDates.ToLower());
      
		HTTPSession<T> session = new HTTPSession<T>("renewLineItem.xml",parameters, token, "POST",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}
	
    /// <summary>
    /// The method is used get the certificate based on the entId
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="entId">int?(Required)</param>	
    /// <returns>HTMLCertificateResponse</returns>
	public T getEntitlementCertificateHTML(EMSToken token, int? entId)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("entId",entId.HasValue ? entId.ToString() : "");
		// Uses GET with entId only. The HTML response object goes through the same error check as
		// the rest.
		HTTPSession<T> session = new HTTPSession<T>("getEntitlementCertificateHTML.xml",parameters, token, "GET",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}
	
    /// <summary>
    /// This method is used to get the certificate based on the activationId.
    /// </summary>	
    /// <param name="token">EMSToken</param>	
    /// <param name="activationId">int?(Required)</param>	
    /// <returns>HTMLCertificateResponse</returns>
	public T getLicenseCertificateHTML(EMSToken token, int? activationId)
	{
		Dictionary<string, string> parameters =new Dictionary<string, string>();
		parameters.Add("activationId",activationId.HasValue ? activationId.ToString() : "");
		// Uses GET with activationId only. A null id becomes an empty string.
		HTTPSession<T> session = new HTTPSession<T>("getLicenseCertificateHTML.xml",parameters, token, "GET",useSSL);
        T returnObject = session.processRequest();
        EMSUtil.CheckForError(returnObject);
        return returnObject;
		
	}

}
