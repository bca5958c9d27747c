using System;
using System.Runtime.InteropServices;
using System.Security;

namespace DLC.ConfigUtility.Common
{
    public static class SecureStringHelper
    {
        /// <summary>
        /// Returns the characters of the secure string; callers make a string of them only where
        /// the plain text has to be sent.
        /// </summary>
        public static char[] ConvertToUnsecureString(SecureString secureString)
        {
            if (secureString == null)
            {
                throw new ArgumentNullException("secureString");
            }

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                char[] chars = new char[secureString.Length];
                Marshal.Copy(unmanagedString, chars, 0, chars.Length);
                return chars;
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
    }
}
