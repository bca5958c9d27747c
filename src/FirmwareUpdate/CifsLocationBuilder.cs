using System;
using System.Text;
using System.Security;
using DLC.ConfigUtility.Common;
using DLC.ConfigUtility.Types;

namespace wsmanutilities.FirmwareUpdate
{
    public class CifsLocationBuilder
    {
        private readonly string _domainAndUsername;
        private readonly SecureString _pwd;
        private string _server;
        private string _mountPoint;
        private string _uncPathAndMountPoint;
        private readonly string _catalogDirectory = string.Empty;
        public CifsLocationBuilder(string uncPath, AuthInfo uncPathCredentials)
        {
            Uri result;
            bool isValidUrl = Uri.TryCreate(uncPath, UriKind.Absolute, out result) && result.IsUnc;
            if (isValidUrl)
            {
                SetUncPathAndMountPoint(uncPath);
                // A catalog directory is only looked for when ".xml" occurs after the first
                // character. GetCifsPath later puts it in front of relative file paths.
                if (uncPath.ToLower().IndexOf(".xml") > 0)
                {
                    int lastIndexOfBackslash = uncPath.LastIndexOf('\\');
                    // Simplifies to lastIndexOfBackslash minus the prefix length. For
                    // \\srv\share\cat\file.xml the prefix \\srv\share\ is 12 long, the last
                    // backslash is at 15, so the catalog directory with its separator is "cat\".
                    int startOfCatalogDir = (uncPath.Length - (uncPath.Length - lastIndexOfBackslash + _uncPathAndMountPoint.Length));
                    // When the file sits directly in the share, as in \\srv\share\file.xml, the
                    // last backslash is at 11, the result is -1, and the catalog directory stays
                    // empty.
                    if (startOfCatalogDir > 0) _catalogDirectory = uncPath.Substring(_uncPathAndMountPoint.Length, startOfCatalogDir + 1);
                }
            }

            _domainAndUsername = uncPathCredentials.UserName;
            _pwd = uncPathCredentials.Pwd;

            // A name that already contains a backslash is taken as qualified and kept unchanged.
            if (uncPathCredentials.UserName.IndexOf('\\') < 0)
            {
                if (uncPathCredentials.UserName.IndexOf('@') > 0)
                {
                    var domainSubsection = uncPathCredentials.UserName.Split('@')[1];
                    if (domainSubsection.IndexOf('.') > 0) domainSubsection = domainSubsection.Split('.')[0];

                    var usernameSubsection = uncPathCredentials.UserName.Split('@')[0];
                    _domainAndUsername = string.Format("{0}\\{1}", domainSubsection, usernameSubsection);
                }
                else
                    _domainAndUsername = String.Format("{0}\\{1}", _server, _domainAndUsername);
            }
        }

        public string GetCifsPath(string pathToExecutable)
        {
            string cifsPath = String.Empty;
            // The match ignores case because both sides are lowercase, and the remainder that is
            // kept is lowercase too.
            if (_uncPathAndMountPoint != null && pathToExecutable.ToLower().Contains(_uncPathAndMountPoint))
            {
                cifsPath = pathToExecutable.ToLower().Remove(0, _uncPathAndMountPoint.Length);
            }
            else if (IsUncPath(pathToExecutable))
            {
                // Parses the server and share again from this path, overwriting the values every
                // later call uses.
                SetUncPathAndMountPoint(pathToExecutable);
                cifsPath = pathToExecutable.ToLower().Remove(0, _uncPathAndMountPoint.Length);
            }
            else
            {
                // Any other path is treated as relative to the catalog directory, so fw.exe
                // becomes cat\fw.exe.
                cifsPath = _catalogDirectory + pathToExecutable;
            }

            cifsPath = cifsPath.Replace('\\', '/');

            const string formatStr = "cifs://{0}:{1}@{2}:/{3};mountpoint={4}";
            string retVal = string.Format(formatStr, _domainAndUsername, new string(SecureStringHelper.ConvertToUnsecureString(_pwd)), _server, cifsPath, _mountPoint);

            return retVal;
        }

        /// <summary>
        /// Expects output of GetCifsPath. The last ':' is the one after the server, so the password
        /// lies between the first ':' after "cifs://" and the last '@' before the server.
        /// </summary>
        public string GetCifsPathWithoutPassword(string cifsPath)
        {
            string stringBeforeProtocolTerminationChars = cifsPath.Substring(0, cifsPath.LastIndexOf(':'));
            int passwordStartIdx = stringBeforeProtocolTerminationChars.IndexOf(':', "cifs://".Length) + 1;
            int passwordEndIdx = stringBeforeProtocolTerminationChars.LastIndexOf('@');
            string formatStr = "{0}*****{1}";
            return string.Format(formatStr, cifsPath.Substring(0, passwordStartIdx), cifsPath.Substring(passwordEndIdx, cifsPath.Length - passwordEndIdx));
        }
        private void SetUncPathAndMountPoint(string uncPath)
        {
            // For \\srv\share\cat the parts are "", "", srv, share and cat, so indices 2 and 3
            // hold the server and the share. A path with fewer parts throws.
            string[] uncPathParts = uncPath.Split('\\');
            _server = uncPathParts[2];
            _mountPoint = uncPathParts[3];
            var uncPathAndMountPointStr = new StringBuilder();
            uncPathAndMountPointStr.Append("\\\\");
            uncPathAndMountPointStr.Append(_server);
            uncPathAndMountPointStr.Append('\\');
            uncPathAndMountPointStr.Append(_mountPoint);
            uncPathAndMountPointStr.Append('\\');
            // Stored in lowercase so that GetCifsPath can match it against lowercased paths.
            _uncPathAndMountPoint = uncPathAndMountPointStr.ToString().ToLower();
        }
        private static bool IsUncPath(string pathToTest)
        {
            Uri result;
            return Uri.TryCreate(pathToTest, UriKind.Absolute, out result) && result.IsUnc;
        }
    }
}
