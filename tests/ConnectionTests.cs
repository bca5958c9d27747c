using DLC.ConfigUtility.Common;
using Xunit;

namespace wsmanutilities.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void EveryProxyReachesTheControllerAtAnAddressWithAPort()
        {
            WSManProxyBase[] proxies =
            {
                new WSManProxy(Controller.Address, Controller.Auth()),
                new WSSystemView(Controller.Address, Controller.Auth()),
                new WSManNICProfile(Controller.Address, Controller.Auth()),
                new WSManLCManagement(Controller.Address, Controller.Auth()),
                new WSManProxyForLCLogs(Controller.Address, Controller.Auth()),
            };
            foreach (WSManProxyBase proxy in proxies)
            {
                string namespaceUri, instanceUri, error;
                Assert.True(proxy.initStatus, proxy.initFailureReason);
                Assert.True(proxy.GetServiceInstanceInfo(WSMANConsts.baseuri + "root/dcim/DCIM_LCService", out namespaceUri, out instanceUri, out error), error);
            }
            Assert.True(new WSManProxy(Controller.Address, Controller.User, Controller.Secure(Controller.Password)).initStatus);
            Assert.True(new WSSystemView(Controller.Address, Controller.User, Controller.Secure(Controller.Password)).initStatus);
        }

        [Fact]
        public void EmptyAddressOrUserLeavesTheProxyUnconnected()
        {
            WSManProxy noAddress = new WSManProxy(string.Empty, Controller.Auth());
            Assert.False(noAddress.initStatus);
            Assert.Equal("IP / UserName / Passwd is NULL or empty", noAddress.initFailureReason);

            WSSystemView noUser = new WSSystemView(Controller.Address, string.Empty, Controller.Secure(Controller.Password));
            Assert.False(noUser.initStatus);
            Assert.Equal("IP / UserName / Passwd is NULL or empty", noUser.initFailureReason);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            WSSystemView view = new WSSystemView(Controller.Address, Controller.Auth("wrong"));
            Assert.Null(view.GetSystemView());
            Assert.False(view.Status);
            Assert.Contains("401", view.StatusMessage);

            WSManProxyForLCLogs logs = new WSManProxyForLCLogs(Controller.Address, Controller.Auth("wrong"));
            Assert.Equal("Unable to connect to the Lifecycle Controller service.", logs.exportLCLogs("share.example", "user", "pass", "logs", "lc.xml", string.Empty));
        }

        [Fact]
        public void SelfSignedCertificateIsRefusedUnlessBothChecksAreSkipped()
        {
            AuthInfo auth = new AuthInfo(Controller.User, Controller.Secure(Controller.Password));
            WSSystemView view = new WSSystemView(Controller.Address, auth);
            Assert.Null(view.GetSystemView());
            Assert.Contains("SSL", view.StatusMessage);

            // The certificate names localhost, so the address 127.0.0.1 also fails the CN check.
            auth.SkipCAcheck = true;
            Assert.Null(new WSSystemView(Controller.Address, auth).GetSystemView());
            auth.SkipCNcheck = true;
            Assert.NotNull(new WSSystemView(Controller.Address, auth).GetSystemView());
        }
    }
}
