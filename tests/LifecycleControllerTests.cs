/*
 * Checks the waits for the data manager to become ready, the export of the lifecycle log, and how
 * failures surface as text. The calls go through WSManProxy and WSManProxyForLCLogs to either
 * Controller.Address or Controller.FailingAddress. The failing address makes methods and jobs end
 * in error, so the tests can compare the messages that come back.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DLC.ConfigUtility.Types;
using Xunit;

namespace wsmanutilities.Tests
{
    public class LifecycleControllerTests
    {
        [Fact]
        public void DataManagerIsWaitedForUntilReady()
        {
            WSManProxy proxy = new WSManProxy(Controller.Address, Controller.Auth());
            // One stopwatch spans all three readiness waits, so the 25-second bound fails if
            // polling goes on long after the service reports Ready.
            Stopwatch watch = Stopwatch.StartNew();

            // The sample controller answers Reloading first, then Ready.
            proxy.CheckforDataManagerStatus("readiness ");
            // RSStatus keeps the last status the wait saw, which is Ready once the wait returns.
            Assert.Equal("Ready", proxy.RSStatus);
            proxy.CheckDataManagerStatusForReady("readiness ");
            Assert.Equal(RemoteServiceStatus.Ready, proxy.GetRemoteServicesAPIStatus());
            proxy.CheckDataManagerStatusForReadyOn12G("readiness ");
            Assert.True(watch.Elapsed.TotalSeconds < 25, "waited " + watch.Elapsed);
        }

        [Fact]
        public void LifecycleLogIsExported()
        {
            WSManProxyForLCLogs logs = new WSManProxyForLCLogs(Controller.Address, Controller.Auth());
            // Success shows as an empty string. The password and workgroup contain & and <, which
            // XML text must carry escaped, and the export still has to succeed with them.
            Assert.Equal(string.Empty, logs.exportLCLogs("share.example", "user", "p&ss<1", "logs", "lclog.xml", "R&D"));

            // The dictionary overload gets only the address, share name, share type and file name,
            // with no user or password.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { WSMANConsts.IPAddress, "share.example" }, { WSMANConsts.ShareName, "logs" }, { WSMANConsts.ShareType, "2" }, { WSMANConsts.FileName, "lclog.xml" },
            };
            Assert.Equal(string.Empty, logs.exportLCLogs(parameters));
        }

        [Fact]
        public void MethodAnsweringFailureReportsItsMessageAndMessageID()
        {
            WSManProxy proxy = new WSManProxy(Controller.FailingAddress, Controller.Auth());
            string version, error, messageID;
            // On failure the call returns null. The error is the message with " : Code: " and the
            // code appended, and the message ID comes back separately.
            Assert.Null(proxy.runGetDriverPackInfo(out version, out error, out messageID));
            Assert.Equal("Driver pack is not available : Code: 2", error);
            Assert.Equal("OSD7", messageID);
        }

        [Fact]
        public void JobThatEndsFailedReportsItsMessage()
        {
            WSManProxyForLCLogs logs = new WSManProxyForLCLogs(Controller.FailingAddress, Controller.Auth());
            // When the job ends failed, the returned string is the job's message instead of an
            // empty string.
            Assert.Equal("Unable to access the network share", logs.exportLCLogs("share.example", "user", "pass", "logs", "lclog.xml", string.Empty));
        }
    }
}
