/*
 * Static calls for the objects of the current database and their versions and renditions. Creating
 * an object or a version and updating a version go as multipart posts, loads and downloads as
 * GETs, and searches as POSTs whose body holds the unified criteria. Codes returned by Create, and
 * the versions' codes, are what the later calls take to address an object and version in the URL.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// Objects (documents) of the current database.
    /// </summary>
    public class DCObject
    {
        /// <summary>
        /// Private; the class only groups static calls.
        /// </summary>
        private DCObject()
        {
        }

        public static MCode Create(MDCObjectCreateData data_, Connection connection_)
        {
            // The files of the object go as parts of a multipart request (or by the large file
            // protocol), the JSON message naming them.
            return connection_.SendPostMultipart<MCode>("/database/code({database})/dcobject", new string[0], new IMessage[0], data_);
        }

        /// <summary>
        /// Load and LoadShortInfo share the URL and reply type; the "format" query value, "info" or
        /// "shortinfo", is the only difference between them.
        /// </summary>
        public static MDCObjectInfo Load(MCode dcobject_, Connection connection_)
        {
            return connection_.SendGet<MDCObjectInfo>("/database/code({database})/dcobject/code({dcobject})", new string[] { "dcobject" }, new IMessage[] { dcobject_ }, new string[] { "format" }, new IMessage[] { new MCode("info") });
        }

        public static MDCObjectInfo LoadShortInfo(MCode dcobject_, Connection connection_)
        {
            return connection_.SendGet<MDCObjectInfo>("/database/code({database})/dcobject/code({dcobject})", new string[] { "dcobject" }, new IMessage[] { dcobject_ }, new string[] { "format" }, new IMessage[] { new MCode("shortinfo") });
        }

        /// <summary>
        /// Posts the version data as multipart to the object's version route and returns the new
        /// version's info rather than a code.
        /// </summary>
        public static MDCObjectVersionInfo CreateVersion(MCode dcobject_, MDCObjectVersionCreateData version_, Connection connection_)
        {
            return connection_.SendPostMultipart<MDCObjectVersionInfo>("/database/code({database})/dcobject/code({dcobject})/version", new string[] { "dcobject" }, new IMessage[] { dcobject_ }, version_);
        }

        /// <summary>
        /// Both the object's and the version's codes go in the URL, paired in order with {dcobject}
        /// and {version}; the update data goes as a multipart post.
        /// </summary>
        public static MDCObjectVersionInfo UpdateVersion(MCode dcobject_, MCode version_, MDCObjectVersionUpdateData data_, Connection connection_)
        {
            return connection_.SendPostMultipart<MDCObjectVersionInfo>("/database/code({database})/dcobject/code({dcobject})/version/code({version})", new string[] { "dcobject", "version" }, new IMessage[] { dcobject_, version_ }, data_);
        }

        public static MDCObjectVersionInfo LoadVersionInfo(MCode dcobject_, MCode version_, Connection connection_)
        {
            return connection_.SendGet<MDCObjectVersionInfo>("/database/code({database})/dcobject/code({dcobject})/version/code({version})", new string[] { "dcobject", "version" }, new IMessage[] { dcobject_, version_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Returns raw bytes; BinaryData is disposable, as the using blocks of other services show,
        /// so the caller disposes it when done.
        /// </summary>
        public static BinaryData DownloadVersion(MCode dcobject_, MCode version_, Connection connection_)
        {
            return connection_.SendGet<BinaryData>("/database/code({database})/dcobject/code({dcobject})/version/code({version})/download", new string[] { "dcobject", "version" }, new IMessage[] { dcobject_, version_ }, new string[0], new IMessage[0]);
        }

        /// <summary>
        /// Works as DownloadVersion does, with the rendition's code in the {rendition} placeholder.
        /// </summary>
        public static BinaryData DownloadRendition(MCode dcobject_, MCode rendition_, Connection connection_)
        {
            return connection_.SendGet<BinaryData>("/database/code({database})/dcobject/code({dcobject})/rendition/code({rendition})/download", new string[] { "dcobject", "rendition" }, new IMessage[] { dcobject_, rendition_ }, new string[0], new IMessage[0]);
        }

        public static MDCObjectSearchResultsInfo Search(MDCObjectUnifiedSearchCriteria criteria_, Connection connection_)
        {
            // The three searches share the URL; "format" picks the form of the results.
            return connection_.SendPost<MDCObjectSearchResultsInfo>("/database/code({database})/dcobject/search/format({format})", new string[] { "format" }, new IMessage[] { new MCode("info") }, criteria_);
        }

        /// <summary>
        /// Same route as Search with format "fullinfo", read into MDCObjectSearchResultsFullInfo.
        /// </summary>
        public static MDCObjectSearchResultsFullInfo SearchFullInfo(MDCObjectUnifiedSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendPost<MDCObjectSearchResultsFullInfo>("/database/code({database})/dcobject/search/format({format})", new string[] { "format" }, new IMessage[] { new MCode("fullinfo") }, criteria_);
        }

        /// <summary>
        /// Same route with format "id", read into MDCObjectSearchResultsId.
        /// </summary>
        public static MDCObjectSearchResultsId SearchId(MDCObjectUnifiedSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendPost<MDCObjectSearchResultsId>("/database/code({database})/dcobject/search/format({format})", new string[] { "format" }, new IMessage[] { new MCode("id") }, criteria_);
        }
    }
}
