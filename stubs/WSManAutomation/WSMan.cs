// Replacement of the WinRM scripting library's WSMan object (Windows only), with the members the
// library calls. Sessions speak WS-Management over HTTP(S) themselves.
namespace WSManAutomation
{
    public class WSMan
    {
        /// <summary>
        /// An empty connection string means the local WinRM listener.
        /// </summary>
        public object CreateSession(string connection, int flags, object connectionOptions)
        {
            string url = string.IsNullOrEmpty(connection) ? "http://localhost:5985/wsman" : connection;
            return new WSManSession(url, flags, (IWSManConnectionOptions)connectionOptions);
        }

        public object CreateConnectionOptions()
        {
            return new WSManConnectionOptions();
        }

        public int SessionFlagUTF8()
        {
            return 0x1;
        }

        public int SessionFlagCredUsernamePassword()
        {
            return 0x1000;
        }

        public int SessionFlagSkipCACheck()
        {
            return 0x2000;
        }

        public int SessionFlagSkipCNCheck()
        {
            return 0x4000;
        }

        public int SessionFlagUseNegotiate()
        {
            return 0x20000;
        }

        public int SessionFlagUseBasic()
        {
            return 0x40000;
        }

        public int EnumerationFlagReturnEPR()
        {
            return 0x2;
        }

        public int EnumerationFlagReturnObjectAndEPR()
        {
            return 0x4;
        }
    }
}
