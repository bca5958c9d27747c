using System.Security;

namespace DLC.ConfigUtility.Types
{
    /// <summary>
    /// A network share holding an image, and the credentials to reach it.
    /// </summary>
    public class ShareDetails
    {
        public string IpAddress { get; set; }

        public string UserName { get; set; }

        public SecureString UserPIN { get; set; }

        public string ShareName { get; set; }

        public string IsoName { get; set; }

        public string Workgroup { get; set; }

        public string PortNum { get; set; }
    }
}
