using System;
using Microsoft.Win32;
namespace TorroVan.SDK.Tools
{
    /// <summary>
    /// Defines valid values for the options displayed in the configuration panel.
    /// </summary>
    public sealed class ConfigurationHelper
    {
        /// <summary>
        /// This enum defines the server working mode. Used to change client UI to prevent unavailable actions on each server mode.
        /// </summary>
        public enum ServerMode
        {
            TORROVAN,
            PULSE
        }


        /// <summary>
        /// Gets TorroVan Standard Option String Value as Standard Option Enumeration
        /// </summary>
        /// <param name="standardOption">TorroVan Standard Option String Value </param>
        /// <returns>StandardOptions</returns>
        public static StandardOptions GetTorroVanOptionToStandardOptions(string standardOption)
        {
            // The codes are case-sensitive single letters. Null, lower-case or unknown codes map
            // to Ask, the same as "A".
            switch (standardOption)
            {
                case "Y":
                    return StandardOptions.Yes;
                case "N":
                    return StandardOptions.No;
                case "A":
                    return StandardOptions.Ask;
                default:
                    return StandardOptions.Ask;
            }
        }

        /// <summary>
        /// Gets TorroVan Version Option String Value as Version Option Enumeration
        /// </summary>
        /// <param name="versionOption">TorroVan Standard Option String Value </param>
        /// <returns>VersionOptions</returns>
        public static VersionOptions GetTorroVanOptionToVersionOptions(string versionOption)
        {
            // "J" selects Major and "I" selects Minor. Every other value, null included, falls
            // back to Ask.
            switch (versionOption)
            {
                case "A":
                    return VersionOptions.Ask;
                case "J":
                    return VersionOptions.Major;
                case "I":
                    return VersionOptions.Minor;
                default:
                    return VersionOptions.Ask;
            }
        }

        /// <summary>
        /// Gets TorroVan Mail Format Option String Value as Mail Format Option Enumeration
        /// </summary>
        /// <param name="mailFormatOption">TorroVan Standard Option String Value </param>
        /// <returns>MailFormatOptions</returns>
        public static MailFormatOptions GetTorroVanOptionToMailFormatOptions(string mailFormatOption)
        {
            // Five codes are recognised. Anything else, null included, gives Ask.
            switch (mailFormatOption)
            {
                case "A":
                    return MailFormatOptions.Ask;
                case "E":
                    return MailFormatOptions.Eml;
                case "M":
                    return MailFormatOptions.Msg;
                case "B":
                    return MailFormatOptions.Body;
                case "S":
                    return MailFormatOptions.Split;
                default:
                    return MailFormatOptions.Ask;
            }
        }

        /// <summary>
        /// Retrieves the ServerMode from Registry, by defaut it returns <see cref="ConfigurationHelper.ServerMode.TORROVAN"/>.
        /// </summary>
        public static ServerMode GetServerModeFromRegistry()
        {
            // Both the native key and the 32-bit Wow6432Node view are opened, so the setting is
            // found whichever registry view the install wrote to.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TorroVan", false);
            RegistryKey wow6432Key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\TorroVan", false);
            object value = null;
            if (key != null)
            {
                value = key.GetValue("Mode");
            }
            // The native key wins whenever it holds a Mode value. The 32-bit view is read only
            // when the native key has none.
            if (value == null && wow6432Key != null)
            {
                value = wow6432Key.GetValue("Mode");
            }
            ServerMode mode = ServerMode.TORROVAN;
            // Parsing ignores case, so "pulse" gives PULSE. A numeric string such as "1" also
            // parses, to PULSE. Text that cannot be parsed falls through to TORROVAN.
            if (value != null && Enum.TryParse(value.ToString(), true, out mode))
            {
                return mode;
            }
            return ServerMode.TORROVAN;
        }
    }
}
