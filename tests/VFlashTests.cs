/*
 * Runs the vFlash ISO and partition calls of WSManProxy in sequence, then feeds a fixed method
 * reply to CheckVFlashJobStatus. It also checks that a failed partition creation reports its
 * message ID. Success is read in two ways: from overloads with an out error string, and from
 * overloads that return bool and leave their text in StatusMessage.
 */
using System.Xml;
using DLC.ConfigUtility.Types;
using Xunit;

namespace wsmanutilities.Tests
{
    public class VFlashTests
    {
        /// <summary>A method's reply that refers to the finished OSD job the sample data holds.</summary>
        private const string DetachReply =
            "<n1:DetachISOFromVFlash_OUTPUT xmlns:n1='http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_OSDeploymentService' " +
            "xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'>" +
            "<n1:Job><wsa:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:Address><wsa:ReferenceParameters>" +
            "<wsman:ResourceURI>http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_OSDConcreteJob</wsman:ResourceURI>" +
            "<wsman:SelectorSet><wsman:Selector Name='InstanceID'>DCIM_OSDConcreteJob:1</wsman:Selector></wsman:SelectorSet>" +
            "</wsa:ReferenceParameters></n1:Job><n1:ReturnValue>4096</n1:ReturnValue></n1:DetachISOFromVFlash_OUTPUT>";

        [Fact]
        public void VFlashImagesAndPartitionsAreManaged()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            // The PIN and workgroup contain & and <, which have to reach the request escaped as
            // XML text.
            ShareDetails share = new ShareDetails { IpAddress = "share.example", UserName = "share", UserPIN = Controller.Secure("p&n<1"), ShareName = "isos", IsoName = "tools.iso", Workgroup = "R&D", PortNum = "445" };
            string error;

            Assert.True(proxy.DownloadIsoToVFlash(share));
            // A null first argument is accepted; the assert shows error only if the call fails.
            Assert.True(proxy.BootToVFlashIso(null, out error), error);
            Assert.True(proxy.DetachVflashIsoImage(out error), error);
            Assert.True(proxy.DetachVflashIsoImage(), proxy.StatusMessage);
            Assert.True(proxy.DeleteVflashIsoImage(out error), error);
            Assert.True(proxy.DeleteVflashIsoImage(), proxy.StatusMessage);
            // Success is an empty string, and a failure returns text, as the next test shows.
            Assert.Equal(string.Empty, proxy.CreatePartitionUsingImage(share, "1", "VFLASH"));
            Assert.True(proxy.DetachPartition("1"), proxy.StatusMessage);

            XmlDocument reply = new XmlDocument();
            reply.LoadXml(DetachReply);
            // The "//n1:" prefix matches the n1 prefix the reply declares. The selector
            // DCIM_OSDConcreteJob:1 in the reply is what ties it to the job.
            Assert.True(proxy.CheckVFlashJobStatus("Detach", reply, "//n1:"));
            // The message is the operation name passed in, followed by " completed successfully".
            Assert.Equal("Detach completed successfully", proxy.StatusMessage);
        }

        [Fact]
        public void AFailedPartitionCreationReportsItsMessageID()
        {
            WSManProxy proxy = new WSManProxy(Controller.FailingAddress, Controller.Auth());
            ShareDetails share = new ShareDetails { IpAddress = "share.example", UserName = "share", UserPIN = Controller.Secure("pin"), ShareName = "isos", IsoName = "tools.iso" };
            // The failure text is the job label, then "failed. MessageID:", then the ID.
            Assert.Equal("Create VFlash Partition Job failed. MessageID: VF017", proxy.CreatePartitionUsingImage(share, "1", "VFLASH"));
        }
    }
}
