/*
 * Checks the static version gates in WSManProxyBase with versions built inside each test.
 * CompareLifecycleControllerVersion is checked against the baselines in WSMANConsts, and
 * IsLifecycleControllerVersion15AndAbove is checked as IsMonolithic and iDRACVersion change.
 */
using System;
using DLC.ConfigUtility.Types;
using Xunit;

namespace wsmanutilities.Tests
{
    public class VersionTests
    {
        /// <summary>
        /// System.Version parses two to four dot-separated numbers and throws on anything else, so
        /// each string passed here must have that form.
        /// </summary>
        private static LifecycleControllerVersion Version(string idrac, string usc, SystemGeneration generation, bool isMonolithic)
        {
            return new LifecycleControllerVersion { iDRACVersion = new Version(idrac), USCVersion = new Version(usc), SystemGeneration = generation, IsMonolithic = isMonolithic };
        }

        [Fact]
        public void GenerationDecidesFirstThenBothVersionsMustBeNewerOrEqual()
        {
            LifecycleControllerVersion required = WSMANConsts.versionLC151Monolithic;
            // A Modular system passes against the monolithic baseline even with 1.0 versions.
            Assert.True(WSManProxyBase.CompareLifecycleControllerVersion(Version("1.0", "1.0.0.0", SystemGeneration.Modular, false), required, "test "));
            // 9.0 for both versions still fails against versionLC15151Above, so high version
            // numbers alone do not decide the result.
            Assert.False(WSManProxyBase.CompareLifecycleControllerVersion(Version("9.0", "9.0.0.0", SystemGeneration.Monolithic, true), WSMANConsts.versionLC15151Above, "test "));
            Assert.True(WSManProxyBase.CompareLifecycleControllerVersion(Version("1.80", "1.5.1.0", SystemGeneration.Monolithic, true), required, "test "));
            Assert.False(WSManProxyBase.CompareLifecycleControllerVersion(Version("1.70", "1.6.0.0", SystemGeneration.Monolithic, true), required, "test "));
            Assert.False(WSManProxyBase.CompareLifecycleControllerVersion(Version("2.0", "1.5.0.0", SystemGeneration.Monolithic, true), required, "test "));
        }

        [Fact]
        public void Version15CheckTakesTheBaselineOfTheServerKind()
        {
            LifecycleControllerVersion version = Version("1.70", "1.5.0.0", SystemGeneration.Monolithic, true);
            Assert.True(WSManProxyBase.IsLifecycleControllerVersion15AndAbove("host", "controller.example", Controller.Auth(), version));

            version.IsMonolithic = false;
            // The same numbers fail once IsMonolithic is false and pass again with iDRACVersion
            // 3.20, so the non-monolithic baseline is higher.
            Assert.False(WSManProxyBase.IsLifecycleControllerVersion15AndAbove("host", "controller.example", Controller.Auth(), version));
            version.iDRACVersion = new Version("3.20");
            Assert.True(WSManProxyBase.IsLifecycleControllerVersion15AndAbove("host", "controller.example", Controller.Auth(), version));
        }
    }
}
