/*
 * Drives job handling on WSManProxy against the controller at Controller.Address. A firmware
 * install from a URI yields a job, and its InstanceID is fed into the query, schedule and delete
 * calls, so each test creates its jobs before touching them. Configuration and export jobs follow
 * a fixed order: a service lookup supplies the namespace and instance URIs, FormatInputParameters
 * builds the input body from that namespace, and the invoke call sends the body to the instance
 * URI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DLC.ConfigUtility.Types;
using Xunit;

namespace wsmanutilities.Tests
{
    public class JobTests
    {
        private const string Package = "http://updates.example/iDRAC-with-Lifecycle-Controller.exe";
        /// <summary>
        /// Instance ID of the installed firmware component, passed beside Package as the target of
        /// the update.
        /// </summary>
        private const string InstalledIdrac = "DCIM:INSTALLED#iDRAC.Embedded.1-1#IDRACinfo";

        [Fact]
        public void FirmwareUpdateJobIsCreatedQueriedAndDeleted()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            // The InstanceID of the returned job is the key that every later call in this test
            // takes.
            DCIM_LifecycleJob job = proxy.InstallFromUri(Package, InstalledIdrac);
            Assert.Equal("Downloaded", job.JobStatus);
            Assert.Equal("RED002", job.MessageID);

            // QueryFWJob and QueryAJob are two lookups by the same ID. The first is checked by the
            // ID it returns, the second by the status it returns.
            Assert.Equal(job.InstanceID, proxy.QueryFWJob(job.InstanceID).InstanceID);
            Assert.Equal("Downloaded", proxy.QueryAJob(job.InstanceID).JobStatus);
            Assert.True(proxy.DeleteFWUpdateJob(job.InstanceID));
        }

        [Fact]
        public void JobsAreScheduledQueriedAndDeleted()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            DCIM_LifecycleJob reboot = proxy.CreateRebootJob();
            Assert.Equal("Reboot Pending", reboot.JobStatus);
            DCIM_LifecycleJob update = proxy.InstallFromUri(Package, InstalledIdrac);

            // The stand-in prints each Invoke body: the queue runs until midnight two days ahead.
            StringWriter sent = new StringWriter();
            // Console output is swapped so that the request bodies land in sent. The finally block
            // puts the real writer back even when the assert throws; without it, all later output
            // in the process would go to the captured writer.
            TextWriter console = Console.Out;
            Console.SetOut(sent);
            try
            {
                Assert.True(proxy.ScheduleJobs(new[] { update }, reboot.InstanceID));
            }
            finally
            {
                Console.SetOut(console);
            }
            // UntilTime is the date two days ahead in yyyyMMdd form, followed by 000000 for the
            // time. The value is therefore eight date digits and six zeros.
            Assert.Contains("<p:UntilTime>" + DateTime.Today.AddDays(2).ToString("yyyyMMdd") + "000000</p:UntilTime>", sent.ToString());
            // The variant without a reboot job takes only the job list and no reboot job ID.
            Assert.True(proxy.ScheduleJobsWithoutRebootJob(new[] { update }));
            Assert.Equal("Reboot Pending", proxy.QueryJobStatusUsingJobID(reboot.InstanceID).JobStatus);
            // The cast sends the call through the base type, so the lookup by job ID is covered on
            // both the derived and the base type.
            Assert.Equal("Downloaded", ((WSManProxyBase)proxy).QueryJobStatusUsingJobID(update.InstanceID).JobStatus);
            Assert.True(proxy.DeleteLifecycleJob(reboot.InstanceID));

            // Target, attribute name and value go in as key-value input parameters of
            // ApplyAttributes on the card service.
            Dictionary<string, string> attach = new Dictionary<string, string> { { "Target", "iDRAC.Embedded.1" }, { "AttributeName", "RFS.1#AttachMode" }, { "AttributeValue", "Attach" } };
            Assert.Equal("Completed", proxy.InvokeLifecycleJob(WSMethods.ApplyAttributes, WSMANConsts.baseuri + "root/dcim/DCIM_iDRACCardService", attach).JobStatus);
            Dictionary<string, string> rebootType = new Dictionary<string, string> { { "RebootJobType", "1" } };
            // The reboot is invoked on the software installation service with
            // WSMANConsts.timeInterval and RebootJobType set to 1, and the job it creates reports
            // Reboot Pending.
            Assert.Equal("Reboot Pending", proxy.InvokeRebootJob(WSMANConsts.timeInterval, WSMethods.CreatRebootMethod, WSMANConsts.baseuri + "root/dcim/DCIM_SoftwareInstallationService", rebootType).JobStatus);
        }

        [Fact]
        public void ConfigurationJobsAreCreated()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            Assert.Equal("Scheduled", proxy.InvokeRebootJobForHardwareConfig("DCIM_RAIDService", "RAID.Integrated.1-1", "STOR023").JobStatus);
            Assert.Equal("Scheduled", proxy.InvokeCreateConfigJob().JobStatus);

            // error and statusCode are filled in but never checked; only the returned job status
            // is asserted.
            string namespaceUri, instanceUri, error, statusCode;
            // The lookup comes first because FormatInputParameters needs the namespace URI it
            // returns, and the invoke call needs the instance URI.
            proxy.GetServiceInstanceInfo(WSMANConsts.baseuri + "root/dcim/DCIM_RAIDService", out namespaceUri, out instanceUri, out error);
            Dictionary<string, string> target = new Dictionary<string, string> { { "Target", "RAID.Integrated.1-1" } };
            string input = proxy.FormatInputParameters(WSMethods.createTargetedConfigJob, namespaceUri, target);
            Assert.Equal("Scheduled", proxy.InvokeRebootJobMethod(WSMethods.createTargetedConfigJob, instanceUri, input, out statusCode).JobStatus);

            proxy.GetServiceInstanceInfo(WSMANConsts.baseuri + "root/dcim/DCIM_LCService", out namespaceUri, out instanceUri, out error);
            // No parameter dictionary here: the CreateConfigJobMethod input is formatted from the
            // namespace alone.
            input = proxy.FormatInputParameters(WSMethods.CreateConfigJobMethod, namespaceUri);
            Assert.Equal("Scheduled", proxy.InvokeConfigJobMethod(WSMethods.CreateConfigJobMethod, instanceUri, input, out statusCode).JobStatus);
        }

        [Fact]
        public void ImportExportJobRunsToCompletion()
        {
            WSManLCManagement management = new WSManLCManagement(Controller.Address, Controller.Auth());
            string namespaceUri, instanceUri, error, statusCode;
            management.GetServiceInstanceInfo(WSMANConsts.baseuri + "root/dcim/DCIM_LCService", out namespaceUri, out instanceUri, out error);
            // The same lookup, format and invoke sequence as the configuration jobs, here with
            // ShareType set to 0 as the only parameter.
            string input = management.FormatInputParameters("ExportSystemConfiguration", namespaceUri, new Dictionary<string, string> { { "ShareType", "0" } });

            // The job that comes back is already finished: Completed with SYS043.
            DCIM_LifecycleJob job = management.InvokeImportExportMethod(instanceUri, "ExportSystemConfiguration", input, out statusCode);
            Assert.Equal("Completed", job.JobStatus);
            Assert.Equal("SYS043", job.MessageID);
        }
    }
}
