/*
 * Keeps only CurrentMACAddress of a NIC view instance; XmlSerializer skips its other elements.
 */
using System.Xml.Serialization;

namespace DLC.ConfigUtility.Types
{
    [XmlRoot("DCIM_NICView", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_NICView")]
    public class DCIM_NICView
    {
        public string CurrentMACAddress { get; set; }
    }
}
