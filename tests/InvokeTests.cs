using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DLC.ConfigUtility.Types;
using Xunit;

namespace wsmanutilities.Tests
{
    public class InvokeTests
    {
        private static readonly string RaidService = WSMANConsts.baseuri + "root/dcim/DCIM_RAIDService";
        private static readonly Dictionary<string, string> Controller1 = new Dictionary<string, string> { { "Target", "RAID.Integrated.1-1" } };

        [Fact]
        public void MethodsAreInvokedByName()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            Assert.True(proxy.InvokeMethod(WSMethods.resetConfig, RaidService, Controller1));
            Assert.True(proxy.InvokeMethod(WSMethods.SetupJobQueue, WSMANConsts.baseuri + "root/dcim/DCIM_JobService", new ArrayList { new[] { "JobArray", "JID_000000000001" } }));

            string namespaceUri, instanceUri, error;
            proxy.GetServiceInstanceInfo(RaidService, out namespaceUri, out instanceUri, out error);
            Assert.True(proxy.InvokeMethod(instanceUri, WSMethods.clearForeignConfig, proxy.FormatInputParameters(WSMethods.clearForeignConfig, namespaceUri, Controller1)));

            Assert.True(proxy.InvokeMethodRaid(WSMethods.clearForeignConfig, Controller1));
            Assert.True(proxy.InvokeMethodRaid(WSMethods.resetConfig, new ArrayList { new[] { "Target", "RAID.Integrated.1-1" } }));
        }

        [Fact]
        public void MethodFailureReportsItsMessageID()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            Dictionary<string, string> disk = new Dictionary<string, string> { { "Target", "Disk.Virtual.9:RAID.Integrated.1-1" } };
            Assert.False(proxy.InvokeMethodRaid(WSMethods.deleteVirtualDisk, disk));
            Assert.Equal("STOR028", proxy.StatusMessage);
            Assert.False(proxy.InvokeMethod(WSMethods.deleteVirtualDisk, RaidService, disk));

            // The controller faults on a method it does not have, and invoke gives no reply.
            string namespaceUri, instanceUri, error;
            proxy.GetServiceInstanceInfo(RaidService, out namespaceUri, out instanceUri, out error);
            Assert.False(proxy.InvokeMethod(instanceUri, "RenameVirtualDisk", proxy.FormatInputParameters("RenameVirtualDisk", namespaceUri, disk)));
        }

        [Fact]
        public void PowerStateChangeIsRequested()
        {
            Assert.True(new WSManProxy(Controller.Address, Controller.Auth()).InvokeRequestPowerStateChange("2"));
        }

        [Fact]
        public void InputIsFormattedAndRepliesAreReadByTheirReturnValue()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            Assert.Equal("<p:SetupJobQueue_INPUT xmlns:p='urn:jobs'><p:JobArray>JID_1</p:JobArray></p:SetupJobQueue_INPUT>",
                proxy.FormatInputParameters("SetupJobQueue", "urn:jobs", new Dictionary<string, string> { { "JobArray", "JID_1" } }));
            Assert.Equal("<p:SetupJobQueue_INPUT xmlns:p= \"urn:jobs\"><p:JobArray>JID_1</p:JobArray><p:JobArray>JID_2</p:JobArray></p:SetupJobQueue_INPUT>",
                proxy.FormatInputParameters("SetupJobQueue", "urn:jobs", new ArrayList { new[] { "JobArray", "JID_1" }, new[] { "JobArray", "JID_2" } }));

            string statusCode;
            Assert.True(proxy.IsXmlStatusSuccessful(Reply("<n1:ReturnValue>0</n1:ReturnValue>"), out statusCode));
            Assert.Equal("0", statusCode);
            Assert.True(proxy.IsXmlStatusSuccessful(Reply("<n1:ReturnValue>4096</n1:ReturnValue>"), out statusCode));
            Assert.Equal("4096", statusCode);
            XmlDocument failed = Reply("<n1:ReturnValue>2</n1:ReturnValue><n1:MessageID>STOR023</n1:MessageID><n1:Message>Busy</n1:Message>");
            Assert.False(proxy.IsXmlStatusSuccessful(failed, out statusCode));
            Assert.Equal("2", statusCode);

            string errorString;
            Assert.True(proxy.IsXmlStatusSuccessfulRaid(Reply("<n1:ReturnValue>0</n1:ReturnValue>"), out errorString));
            Assert.False(proxy.IsXmlStatusSuccessfulRaid(failed, out errorString));
            Assert.Equal("STOR023", errorString);

            XmlDocument job = new XmlDocument();
            job.LoadXml("<n1:DCIM_LifecycleJob xmlns:n1='http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob'><n1:InstanceID>JID_7</n1:InstanceID><n1:JobStatus>Failed</n1:JobStatus></n1:DCIM_LifecycleJob>");
            DCIM_LifecycleJob read = WSManProxyBase.Deserialze<DCIM_LifecycleJob>(job);
            Assert.Equal("JID_7", read.InstanceID);
            Assert.Equal("Failed", read.JobStatus);
        }

        private static XmlDocument Reply(string elements)
        {
            XmlDocument reply = new XmlDocument();
            reply.LoadXml("<n1:DeleteVirtualDisk_OUTPUT xmlns:n1='http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_RAIDService'>" + elements + "</n1:DeleteVirtualDisk_OUTPUT>");
            return reply;
        }
    }
}
