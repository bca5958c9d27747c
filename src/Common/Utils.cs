using System;
using System.IO;

namespace DLC.ConfigUtility.Common
{
    public static class Utils
    {
        /// <summary>
        /// The folder the library runs from, ending in a directory separator.
        /// </summary>
        public static string GetAppWorkingDirectory()
        {
            return Path.GetDirectoryName(typeof(Utils).Assembly.Location) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Splits a comma-joined list of MAC addresses, trailing comma included, into the addresses.
        /// </summary>
        public static string[] getDelimitedMacAddress(string macAddresses)
        {
            return macAddresses.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
