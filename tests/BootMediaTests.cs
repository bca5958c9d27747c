using DLC.ConfigUtility.Types;
using Xunit;

namespace wsmanutilities.Tests
{
    public class BootMediaTests
    {
        [Fact]
        public void BootImagesAreAttachedAndDetached()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            ShareDetails share = new ShareDetails { IpAddress = "share.example", UserName = "share", UserPIN = Controller.Secure("p&n<1"), ShareName = "isos", IsoName = "install.iso", Workgroup = "R&D" };
            string error;

            // BootToNetworkISO answers with an OSD job that has already finished.
            Assert.Equal(string.Empty, proxy.bootToNetworkISO(share));
            Assert.True(proxy.detachMountedISOImage(), proxy.StatusMessage);
            proxy.unpackAndAttachPartition("Microsoft Windows Server 2022", WSMANConsts.unpackinterval);
            Assert.True(proxy.Status, proxy.StatusMessage);
            Assert.True(proxy.detachMountedOEMDRVImage(out error), error);
            Assert.Equal(string.Empty, proxy.ConnectRFSISOImage(share));
            Assert.True(proxy.disconnectRFSISOImage(), proxy.StatusMessage);

            proxy.SetAttachMode(out error);
            Assert.Equal(string.Empty, error);
            Assert.Equal("Completed", proxy.InvokeApplyAttributes(out error).JobStatus);
        }
    }
}
