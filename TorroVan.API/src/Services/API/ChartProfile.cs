/*
 * Static wrappers for chart profile routes: create, count, search, load, update and delete, each
 * one request through the given Connection.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the ChartProfile service; only static members.
    /// </summary>
    public class ChartProfile
    {
        /// <summary>
        /// Private so the class holds only static calls.
        /// </summary>
        private ChartProfile()
        {
        }

        /// <summary>
        /// Shares its URL with Search; the "format" query value "count" goes with reading the reply
        /// as an MInteger, where Search sends "info" and reads a list.
        /// </summary>
        public static MInteger Count(MChartProfileSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<MInteger>("/database/code({database})/chartprofile", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("count"), criteria_ });
        }

        /// <summary>
        /// Returns the code of the created profile, which Load, Update and Delete then take.
        /// </summary>
        public static MCode Create(MChartProfileCreateData ChartProfile_, Connection connection_)
        {
            return connection_.SendPost<MCode>("/database/code({database})/chartprofile", new string[0], new IMessage[0], ChartProfile_);
        }

        /// <summary>
        /// The profile's code fills the {chartprofile} placeholder; Load and Update use the same
        /// URL with other verbs.
        /// </summary>
        public static void Delete(MCode tmpthisinstance, Connection connection_)
        {
            connection_.SendDelete<Object>("/database/code({database})/chartprofile/code({chartprofile})", new string[] { "chartprofile" }, new IMessage[] { tmpthisinstance });
        }

        public static MChartProfileInfo Load(MCode chartprofile_, Connection connection_)
        {
            return connection_.SendGet<MChartProfileInfo>("/database/code({database})/chartprofile/code({chartprofile})", new string[] { "chartprofile" }, new IMessage[] { chartprofile_ }, new string[0], new IMessage[0]);
        }

        public static IList<MChartProfileInfo> Search(MChartProfileSearchCriteria criteria_, Connection connection_)
        {
            return connection_.SendGet<IList<MChartProfileInfo>>("/database/code({database})/chartprofile", new string[0], new IMessage[0], new string[] { "format", "criteria" }, new IMessage[] { new MCode("info"), criteria_ });
        }

        /// <summary>
        /// Sends the full update data by PUT; the reply is read as Object and dropped.
        /// </summary>
        public static void Update(MCode tmpthisinstance, MChartProfileUpdateData ChartProfileData_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/chartprofile/code({chartprofile})", new string[] { "chartprofile" }, new IMessage[] { tmpthisinstance }, ChartProfileData_);
        }
    }
}
