/*
 * Looks up service instances on the controller and checks the namespace and instance URIs each
 * lookup builds. It also checks that a service the controller does not offer comes back as not
 * found.
 */
using Xunit;

namespace wsmanutilities.Tests
{
    public class ServiceLookupTests
    {
        /// <summary>
        /// Schema root used in the controller's replies. The LCService lookup returns its namespace
        /// under this root instead of the requested WSMANConsts.baseuri root.
        /// </summary>
        private const string Schema = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/";

        [Fact]
        public void ServiceInstancesAreFoundWithTheirNamespaces()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            string namespaceUri, instanceUri, error;

            // error is passed as the assert message, so a failed lookup shows why it failed.
            Assert.True(proxy.GetServiceInstanceInfo(WSMANConsts.baseuri + "root/dcim/DCIM_LCService", out namespaceUri, out instanceUri, out error), error);
            Assert.Equal(Schema + "DCIM_LCService", namespaceUri);
            // The instance URI is the namespace, a question mark, then each key=value selector
            // joined by +.
            Assert.Equal(Schema + "DCIM_LCService?CreationClassName=DCIM_LCService+Name=DCIM:LCService+SystemCreationClassName=DCIM_ComputerSystem+SystemName=DCIM:ComputerSystem", instanceUri);

            Assert.True(proxy.getFWServiceInstanceInfo(WSMANConsts.baseuri + "root/dcim/DCIM_JobService", out namespaceUri, out instanceUri, out error), error);
            // Unlike GetServiceInstanceInfo, the firmware lookup keeps the requested URI as its
            // namespace, and its selector values differ.
            Assert.Equal(WSMANConsts.baseuri + "root/dcim/DCIM_JobService", namespaceUri);
            Assert.Equal(WSMANConsts.baseuri + "root/dcim/DCIM_JobService?CreationClassName=DCIM_JobService+Name=JobService+SystemCreationClassName=CIM_ComputerSystem+SystemName=idrac", instanceUri);

            // Here the OSD service is enumerated before the OSD instance lookup.
            Assert.True(proxy.enumerateOSDServiceInstance(out error), error);
            Assert.True(proxy.getOSDServiceInstanceInfo(out namespaceUri, out instanceUri, out error), error);
            Assert.Equal(Schema + "DCIM_OSDeploymentService", namespaceUri);
            Assert.True(proxy.getPersistentStorageServiceInstanceInfo(out namespaceUri, out instanceUri, out error), error);
            Assert.Equal(Schema + "DCIM_PersistentStorageService", namespaceUri);
            Assert.True(proxy.getIDRACCardServiceInstanceInfo(out namespaceUri, out instanceUri, out error), error);
            Assert.Equal(Schema + "DCIM_iDRACCardService", namespaceUri);
        }

        [Fact]
        public void ServiceTheControllerLacksIsNotFound()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            string namespaceUri, instanceUri, error;
            Assert.False(proxy.GetServiceInstanceInfo(WSMANConsts.baseuri + "root/dcim/DCIM_BIOSService", out namespaceUri, out instanceUri, out error));
            // A service that is not found gives false and an empty instance URI rather than null.
            Assert.Equal(string.Empty, instanceUri);
        }
    }
}
