/*
 * Job fields that XmlSerializer fills from same-named child elements in the root's namespace;
 * other elements of the instance are skipped.
 */
using System.Xml.Serialization;

namespace DLC.ConfigUtility.Types
{
    [XmlRoot("DCIM_LifecycleJob", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob")]
    public class DCIM_LifecycleJob
    {
        public string InstanceID { get; set; }
        public string JobStatus { get; set; }
        public string Message { get; set; }
        public string MessageID { get; set; }
    }
}
