/*
 * XmlSerializer fills these fields from the reply's like-named elements.
 */
using System.Xml.Serialization;

namespace DLC.ConfigUtility.Types
{
    /// <summary>
    /// Output of the LC service's GetRemoteServicesAPIStatus method.
    /// </summary>
    [XmlRoot("GetRemoteServicesAPIStatus_OUTPUT", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LCService")]
    public class DCIM_RemoteServiceStatus
    {
        public int ReturnValue { get; set; }
        /// <summary>
        /// Holds the numbers that RemoteServiceStatus names; non-integer element text makes
        /// deserializing fail.
        /// </summary>
        public int Status { get; set; }
        public int LCStatus { get; set; }
        public string Message { get; set; }
    }
}
