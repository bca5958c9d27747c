using System;
using System.IO;
using System.Linq;
using System.Security;
using ControllerStandIn;
using DLC.ConfigUtility.Common;

namespace wsmanutilities.Tests
{
    /// <summary>
    /// Stand-ins started once in the test process: the controller with the sample data, one whose
    /// methods answer failures, and the local WinRM listener on its port.
    /// </summary>
    internal static class Controller
    {
        public const string User = "root";
        public const string Password = "calvin";

        private static readonly Lazy<string> sample = new Lazy<string>(() => Start("sample-data.xml"));
        private static readonly Lazy<string> failing = new Lazy<string>(() => Start("failing-controller.xml"));
        private static readonly Lazy<bool> localListener = new Lazy<bool>(() =>
        {
            StandInServer.Start(DataFile("sample-data.xml"), new[] { "http://localhost:5985" }, null, null);
            return true;
        });

        /// <summary>The sample controller's address, "127.0.0.1:port".</summary>
        public static string Address
        {
            get { return sample.Value; }
        }

        public static string FailingAddress
        {
            get { return failing.Value; }
        }

        public static void StartLocalListener()
        {
            bool started = localListener.Value;
        }

        /// <summary>The controller's credentials, with its self-signed certificate accepted.</summary>
        public static AuthInfo Auth(string password = Password)
        {
            return new AuthInfo(User, Secure(password)) { SkipCAcheck = true, SkipCNcheck = true };
        }

        public static SecureString Secure(string text)
        {
            SecureString secure = new SecureString();
            foreach (char c in text)
            {
                secure.AppendChar(c);
            }
            return secure;
        }

        private static string DataFile(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "data", name);
        }

        private static string Start(string dataFile)
        {
            return new Uri(StandInServer.Start(DataFile(dataFile), new[] { "https://127.0.0.1:0" }, User, Password).Urls.First()).Authority;
        }
    }
}
