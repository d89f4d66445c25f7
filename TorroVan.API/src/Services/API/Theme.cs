/*
 * Reads and writes a database's theme settings and fetches logo images, each as one HTTP call on a
 * Connection under /database/code({database})/theme. The configuration travels as a single
 * MDatabaseThemeConfiguration: LoadThemeConfiguration returns it and SaveThemeConfiguration PUTs
 * it back whole. The two ToFile methods call the matching logo getter and copy the returned
 * BinaryData to a file path taken from an MString.
 */
using System;
using System.Collections.Generic;

using TorroVan.LowLevel;
using TorroVan.Messages;
using TorroVan.Types;

namespace TorroVan.Services.API
{
    /// <summary>
    /// REST calls of the Theme service; only static members.
    /// </summary>
    public class Theme
    {
        private Theme()
        {
        }

        public static MDatabaseThemeConfiguration LoadThemeConfiguration(Connection connection_)
        {
            return connection_.SendGet<MDatabaseThemeConfiguration>("/database/code({database})/theme/loadthemeconfiguration", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void SaveThemeConfiguration(MDatabaseThemeConfiguration themeConfiguration_, Connection connection_)
        {
            connection_.SendPut<Object>("/database/code({database})/theme/savethemeconfiguration", new string[0], new IMessage[0], themeConfiguration_);
        }

        public static BinaryData GetDefaultLogo(Connection connection_)
        {
            return connection_.SendGet<BinaryData>("/database/code({database})/theme/getdefaultlogo", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static void GetDefaultLogoToFile(MString destinationFile_, Connection connection_)
        {
            // The using block disposes the downloaded data once it has been copied, and also if
            // the copy throws.
            using (BinaryData data_ = GetDefaultLogo(connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        public static BinaryData GetDatabaseLogo(MCode database_, Connection connection_)
        {
            // Unlike the other methods of this class, this call names "database" in the
            // placeholder list and supplies database_ as its value.
            return connection_.SendGet<BinaryData>("/database/code({database})/theme/getdatabaselogo", new string[] { "database" }, new IMessage[] { database_ }, new string[0], new IMessage[0]);
        }

        public static void GetDatabaseLogoToFile(MCode database_, MString destinationFile_, Connection connection_)
        {
            using (BinaryData data_ = GetDatabaseLogo(database_, connection_)) {
                data_.CopyToUnmanagedFile(destinationFile_.Value);
            }
        }

        public static IList<MString> ListAvailableThemes(Connection connection_)
        {
            // Returns theme names as strings. ListAvailableIconSets below has the same shape for
            // icon sets.
            return connection_.SendGet<IList<MString>>("/database/code({database})/theme/listavailablethemes", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }

        public static IList<MString> ListAvailableIconSets(Connection connection_)
        {
            return connection_.SendGet<IList<MString>>("/database/code({database})/theme/listavailableiconsets", new string[0], new IMessage[0], new string[0], new IMessage[0]);
        }
    }
}
