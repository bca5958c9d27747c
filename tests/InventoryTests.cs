using System.Collections.Generic;
using DLC.ConfigUtility.Types;
using Xunit;

namespace wsmanutilities.Tests
{
    public class InventoryTests
    {
        [Fact]
        public void NicViewsEnumerateAsTypedObjects()
        {
            WSManNICProfile profile = new WSManNICProfile(Controller.Address, Controller.Auth());
            Assert.Equal(new[] { "24:6E:96:11:22:30", "24:6E:96:11:22:32", null }, profile.getNICAdapterList());

            IList<DCIM_NICView> filtered = profile.Enumerate<DCIM_NICView>(WSMANConsts.baseuri + "root/dcim/DCIM_NICView", "DCIM_NICView",
                "select * from DCIM_NICView where FQDD = 'NIC.Integrated.1-2-1'", "http://schemas.microsoft.com/wbem/wsman/1/WQL");
            Assert.Equal("24:6E:96:11:22:32", Assert.Single(filtered).CurrentMACAddress);
        }

        [Fact]
        public void SystemViewIsReadWithTheModelRenamed()
        {
            SystemView view = new WSSystemView(Controller.Address, Controller.Auth()).GetSystemView();
            Assert.Equal("PowerEdge M710HD", view.Model);
            Assert.Equal("7QK2M93", view.ServiceTag);
            Assert.Equal("ASSET-0042", view.assetTag);
            Assert.Equal("Rack 7 Chassis", view.ChassisName);
            Assert.Equal("44454c4c-3300-1051-8032-b7c04f513339", view.smbiosGUID);
        }

        [Fact]
        public void HostFactsAreRead()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            string error, version, messageID;
            Assert.Equal("7QK2M93", proxy.getHostServiceTag(out error));
            Assert.Equal(new[] { "24:6E:96:11:22:30", "24:6E:96:11:22:32" }, proxy.getHostMacAddresses(out error));
            Assert.Equal(new[] { "Microsoft Windows Server 2022", "Red Hat Enterprise Linux 9.2 x64", "SuSE Enterprise Linux 15 SP5 x64" },
                proxy.runGetDriverPackInfo(out version, out error, out messageID));
            Assert.Equal("7.4.0.1", version);
        }

        [Fact]
        public void ControllerNetworkFactsAreRead()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            string error;
            Assert.Equal(new[] { "D0:94:66:0A:1B:2C" }, proxy.getIdracMacAddresses(out error));
            Assert.Equal("255.255.254.0", proxy.getIdracSubnetMask(out error));
        }

        [Fact]
        public void NicCurrentMacListHoldsOnlyTheAddressesFound()
        {
            WSManNICProfile profile = new WSManNICProfile(Controller.Address, Controller.Auth());
            Assert.Equal(new List<string> { "24:6E:96:11:22:30", "24:6E:96:11:22:32" }, profile.GetNicCurrentMacList());
        }

        [Fact]
        public void RegisteredProfilesAreLookedUpByName()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            Assert.Equal("1.2.0", proxy.GetRegisterNameInstanceID(WSMANConsts.BIOSAndBootManagement));
            Assert.True(proxy.IsRegisterNameExists("simple raid"));
            Assert.False(proxy.IsRegisterNameExists("Simple RAID 2"));
        }
    }
}
