/*
 * Rewrites wsmanutilities.dll.config beside the test assembly to change settings, checks what the
 * library then reads, and writes the original text back in a finally block. The file and the
 * simulated-URI fields of WSMANConsts are shared by the whole process. That is why these tests
 * share one collection with parallel runs turned off.
 */
using System;
using System.IO;
using DLC.ConfigUtility.Common;
using Xunit;

namespace wsmanutilities.Tests
{
    [CollectionDefinition("library settings", DisableParallelization = true)]
    public class LibrarySettingsCollection
    {
    }

    /// <summary>
    /// These tests change wsmanutilities.dll.config beside the library, so they run alone.
    /// </summary>
    [Collection("library settings")]
    public class SettingsTests
    {
        /// <summary>
        /// AppContext.BaseDirectory is the folder the tests run from, which is where the library's
        /// config file sits.
        /// </summary>
        private static readonly string ConfigFile = Path.Combine(AppContext.BaseDirectory, "wsmanutilities.dll.config");

        [Fact]
        public void SkipChecksReadFromTheSettingsOpenTheSession()
        {
            string shipped = File.ReadAllText(ConfigFile);
            try
            {
                // Every value="false" in the file becomes true, not only the two skip checks, so
                // any other false setting is flipped for this test as well.
                File.WriteAllText(ConfigFile, shipped.Replace("value=\"false\"", "value=\"true\""));
                AuthInfo auth = new AuthInfo(Controller.User, Controller.Secure(Controller.Password));
                bool skipCAcheck, skipCNcheck;
                new WSManProxy(Controller.Address, auth).getskipCA_CNcheck(out skipCAcheck, out skipCNcheck);
                Assert.True(skipCAcheck);
                Assert.True(skipCNcheck);

                // The flags are copied onto auth so the session opens with both checks skipped.
                // Getting the service tag back from the system view shows that the connection
                // worked.
                auth.SkipCAcheck = skipCAcheck;
                auth.SkipCNcheck = skipCNcheck;
                Assert.Equal("7QK2M93", new WSSystemView(Controller.Address, auth).GetSystemView().ServiceTag);
            }
            finally
            {
                File.WriteAllText(ConfigFile, shipped);
            }
        }

        [Fact]
        public void SimulatedUriFromTheSettingsReplacesBothSchemaRoots()
        {
            string shipped = File.ReadAllText(ConfigFile);
            // The static URI fields are saved because initializeSimBaseURI overwrites them, and
            // they outlive this test.
            string baseUri = WSMANConsts.baseuri;
            string vendorUri = WSMANConsts.osdsvcdellbaseuri;
            try
            {
                // With the shipped empty SimulatedURI, the call returns false and simulation stays
                // off.
                Assert.False(WSMANConsts.initializeSimBaseURI());
                Assert.False(WSMANConsts.IsSimulatedSetup);

                // The exact text key="SimulatedURI" value="" must be in the file; otherwise
                // Replace changes nothing and the next assert fails.
                File.WriteAllText(ConfigFile, shipped.Replace("key=\"SimulatedURI\" value=\"\"", "key=\"SimulatedURI\" value=\"http://simulator.example/schema/\""));
                Assert.True(WSMANConsts.initializeSimBaseURI());
                Assert.True(WSMANConsts.IsSimulatedSetup);
                Assert.Equal("http://simulator.example/schema/", WSMANConsts.baseuri);
                Assert.Equal("http://simulator.example/schema/", WSMANConsts.osdsvcdellbaseuri);
            }
            finally
            {
                File.WriteAllText(ConfigFile, shipped);
                // Restoring the file alone is not enough. baseuri and the second schema root keep
                // the simulator value until they are reset, and other tests build URIs from
                // baseuri.
                WSMANConsts.baseuri = baseUri;
                WSMANConsts.osdsvcdellbaseuri = vendorUri;
                WSMANConsts.IsSimulatedSetup = false;
            }
        }
    }
}
