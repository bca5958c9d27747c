/*
 * Hands out a new reader on each call. Each getWSManSettings call reopens the config file beside
 * the library, so edits to the file are seen on the next read.
 */
using System.Configuration;

using DLC.ConfigUtility.Common;
using wsmanutilities;

namespace HCD_WMI
{
    /// <summary>
    /// Reads the WS-Management settings from the WSMANSettings section of wsmanutilities.dll.config.
    /// WSManProxyBase.getskipCA_CNcheck loads this class by name.
    /// </summary>
    public class RegistryReader
    {
        public static RegistryReader getRegistryReader()
        {
            return new RegistryReader();
        }

        public void getWSManSettings(ref string capath, ref string root, ref bool skipCAcheck, ref bool skipCNcheck)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(Utils.GetAppWorkingDirectory() + "wsmanutilities.dll");
            WSMANSettingsCollection settings = ((WSMANSettings)config.GetSection("WSMANSettings")).Settings;

            capath = settings["CAPath"].Value;
            root = settings["Root"].Value;
            // bool.Parse takes only true or false, in any letter case, and throws FormatException
            // on anything else, after capath and root are already set.
            skipCAcheck = bool.Parse(settings["SkipCACheck"].Value);
            skipCNcheck = bool.Parse(settings["SkipCNCheck"].Value);
        }
    }
}
