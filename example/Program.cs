/*
 * Reads one controller's system view, host MAC addresses and driver pack, then asks for an LC log
 * export, all with the one AuthInfo built from the command line. WSSystemView is called first and
 * is the only call that can end the run early; the proxies signal failure by a null array or a
 * nonempty string, and that error text is printed in place of the value. Exit code 2 means a wrong
 * argument count, 1 an unreadable system view, and 0 a run that reaches its end.
 */
using System;
using System.Security;
using DLC.ConfigUtility.Common;
using DLC.ConfigUtility.Types;
using wsmanutilities;

namespace wsmanutilities.Example
{
    /// <summary>
    /// Usage: wsmanutilities.Example address[:port] user password
    /// Prints the system view, the host's MAC addresses and driver pack, and exports the LC log.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: wsmanutilities.Example address[:port] user password");
                return 2;
            }

            // AuthInfo takes the password only as a SecureString, so the plain argument is copied
            // into one character by character.
            SecureString password = new SecureString();
            foreach (char c in args[2])
            {
                password.AppendChar(c);
            }
            // Controllers serve a self-signed certificate until one is installed.
            AuthInfo auth = new AuthInfo(args[1], password) { SkipCAcheck = true, SkipCNcheck = true };

            SystemView view = new WSSystemView(args[0], auth).GetSystemView();
            if (view == null)
            {
                Console.Error.WriteLine("Unable to read the system view.");
                return 1;
            }
            Console.WriteLine("Model:        " + view.Model);
            Console.WriteLine("Service tag:  " + view.ServiceTag);

            WSManProxy proxy = new WSManProxy(args[0], auth);
            string error, version, messageID;
            string[] macAddresses = proxy.getHostMacAddresses(out error);
            Console.WriteLine("Host MACs:    " + (macAddresses == null ? error : string.Join(", ", macAddresses)));
            string[] osList = proxy.runGetDriverPackInfo(out version, out error, out messageID);
            Console.WriteLine("Driver pack:  " + (osList == null ? error : version + " for " + string.Join("; ", osList)));

            // An empty return means success; any other text is taken as the error message and
            // printed.
            string exported = new WSManProxyForLCLogs(args[0], auth).exportLCLogs("share.example", "shareuser", "sharepass", "logs", "lclog.xml", string.Empty);
            Console.WriteLine("LC log:       " + (exported.Length == 0 ? "exported" : exported));
            return 0;
        }
    }
}
