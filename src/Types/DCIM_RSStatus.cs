using System.Xml.Serialization;

namespace DLC.ConfigUtility.Types
{
    /// <summary>
    /// Output of the LC service's GetRSStatus method.
    /// </summary>
    [XmlRoot("GetRSStatus_OUTPUT", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LCService")]
    public class DCIM_RSStatus
    {
        public int ReturnValue { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
    }
}
