using DLC.ConfigUtility.Common;
using wsmanutilities.FirmwareUpdate;
using Xunit;

namespace wsmanutilities.Tests
{
    public class CifsLocationBuilderTests
    {
        [Fact]
        public void PathsOnTheShareBecomeCifsLocationsWithTheServerAsDomain()
        {
            CifsLocationBuilder builder = new CifsLocationBuilder(@"\\FileServer\Repo\Catalog.xml", new AuthInfo("fwuser", Controller.Secure("s3cret")));
            string path = builder.GetCifsPath(@"\\FileServer\Repo\Drivers\NIC.exe");
            Assert.Equal(@"cifs://FileServer\fwuser:s3cret@FileServer:/drivers/nic.exe;mountpoint=Repo", path);
            Assert.Equal(@"cifs://FileServer\fwuser:*****@FileServer:/drivers/nic.exe;mountpoint=Repo", builder.GetCifsPathWithoutPassword(path));
        }

        [Fact]
        public void RelativePathsLieInTheCatalogFolder()
        {
            CifsLocationBuilder builder = new CifsLocationBuilder(@"\\srv\share\cat\catalog.xml", new AuthInfo("fwuser@corp.example.com", Controller.Secure("pw")));
            Assert.Equal(@"cifs://corp\fwuser:pw@srv:/cat/pkg/fw.exe;mountpoint=share", builder.GetCifsPath(@"pkg\fw.exe"));
        }

        [Fact]
        public void ABuilderMadeWithoutAUncPathTakesTheShareFromThePathAndMasksAPasswordWithAColon()
        {
            CifsLocationBuilder builder = new CifsLocationBuilder("catalog.xml", new AuthInfo(@"CORP\fwuser", Controller.Secure("pa:ss")));
            string path = builder.GetCifsPath(@"\\srv\share\fw.exe");
            Assert.Equal(@"cifs://CORP\fwuser:pa:ss@srv:/fw.exe;mountpoint=share", path);
            Assert.Equal(@"cifs://CORP\fwuser:*****@srv:/fw.exe;mountpoint=share", builder.GetCifsPathWithoutPassword(path));
        }
    }
}
