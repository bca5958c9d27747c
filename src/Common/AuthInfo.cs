using System.Security;

namespace DLC.ConfigUtility.Common
{
    /// <summary>
    /// Credentials for a management controller, and whether its certificate's CA and CN checks
    /// are skipped when the session is opened.
    /// </summary>
    public class AuthInfo
    {
        public AuthInfo(string userName, SecureString pwd)
        {
            UserName = userName;
            Pwd = pwd;
        }

        public string UserName { get; set; }

        public SecureString Pwd { get; set; }

        public bool SkipCAcheck { get; set; }

        public bool SkipCNcheck { get; set; }
    }
}
