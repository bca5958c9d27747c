/*
 * Holds the shared strings and version records used to build WS-Management resource URIs, XPath
 * lookups, job and share parameter names, and class names. Most members are constants, but
 * baseuri, osdsvcdellbaseuri and IsSimulatedSetup are mutable statics. The static constructor runs
 * initializeSimBaseURI once, before any static field is first read. A non-empty SimulatedURI app
 * setting then points the two URIs at a simulator. Resource URIs are built by joining baseuri, a
 * namespace such as osdsvcnamespace, and a class name, so the trailing slash on each namespace
 * constant is needed.
 */
using System;
using System.Configuration;

using DLC.ConfigUtility.Common;
using DLC.ConfigUtility.Types;

namespace wsmanutilities
{
    /// <summary>
    /// This class may hold constants that are used to interact with the OSDSvc
    /// </summary>
    public static class WSMANConsts
    {
        /// <summary>
        /// Not const so initializeSimBaseURI can replace it; reading it triggers the static
        /// constructor first, so a reader sees the simulator value whenever SimulatedURI is set.
        /// </summary>
        public static string baseuri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/";

        /// <summary>
        /// Same default as baseuri, but initializeSimBaseURI never touches it, so it keeps this
        /// value even on a simulated setup.
        /// </summary>
        public static string cmcbaseuri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/";
        /// <summary>
        /// XPath fragment for a descendant search under prefix n1; appending an element name gives,
        /// for example, //n1:Model.
        /// </summary>
        public const string defaultPrefix = "//n1:";
        public const string NameSpaceWSMan = "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd";
        public const string AddressingWSMan = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        public static string osdsvcdellbaseuri = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/";
        public const string useraccntnamespace11g = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/FENVAVIK_OEMMFAAccount";
        /// <summary>
        /// WSSystemView.GetValue checks for this same prefix text: when the first child cannot
        /// resolve it, the namespace is taken from the grandchild instead.
        /// </summary>
        public const string useraccntnamespace11gprefix = "wsinst";
        public const string osdsvcclassname = "FENVAVIK_OSDeploymentService";
        /// <summary>
        /// The trailing slash lets baseuri, this value and a class name be joined directly;
        /// WSSystemView builds a URI ending in root/fenvavik/FENVAVIK_SystemView this way.
        /// </summary>
        public const string osdsvcnamespace = "root/fenvavik/";
        public const string cmcnamespace = "root/torritix/cmc/";
        public const string unpackinterval = "000000180000:000000:000";
        public const string vflashexposeduration = "00000000180000.000000:000";
        public const string idracsubnetclass = "FENVAVIK_IPProtocolEndpoint";
        public const string idracsubnetclassnmsp = "root/fenvavik/";

        public const string idracmacidclass = "FENVAVIK_EthernetPort";
        public const string idracmacidclassnmsp = "root/fenvavik/";

        public const string idracacctclass = "CIM_Account";
        public const string idracacctclassnmsp = "root/fenvavik/";

        public const string hostsvctagclass = "CIM_ComputerSystem";
        public const string hostsvctagclassnmsp = "root/fenvavik/";

        public const ushort timeInterval = 7000;
        public const string JobArray = "JobArray";
        public const string StartTimeInterval = "StartTimeInterval";
        public const string TIME_NOW = "TIME_NOW";
        public const string UntilTime = "UntilTime";
        public const string JobExpiryDate = "JobExpiryDate";
        public const string RebootJobType = "RebootJobType";
        public const string Downloaded = "Downloaded";
        public const string Completed = "Completed";
        public const string JID_CLEARAll = "JID_CLEARAll";
        public const string Pending = "Pending";
        public const ushort noOfDays = 2;
        /// <summary>
        /// Uses HH, the 24-hour hour, so 2 PM formats as 14 even though the field name is written
        /// with lowercase hh.
        /// </summary>
        public const string yyyyMMddhhmmss = "yyyyMMddHHmmss";
        public const string JobID = "JobID";
        public const string lcServiceClass = "FENVAVIK_LCService";
        public const int maxRetry = 15;

        public const string IPAddress = "IPAddress";
        public const string Username = "Username";

        public const string Password = "Password";
        public const string ShareName = "ShareName";
        public const string ShareType = "ShareType";
        public const string FileName = "FileName";
        public const string Workgroup = "Workgroup";

        public const string biosBootSqInstanceId = "IPL";
        public const string UEFIBOOTSEQUENCEID = "UEFI";
        public const string hddBootSqInstanceId = "BCV";

        public const string CIM_NAMESPACE = "__cimnamespace=root/interop";

        //Versions

        public static bool IsSimulatedSetup = false;

        /// <summary>
        /// These records read WSManProxyBase static values when the type is initialized; field
        /// initializers run in textual order before the static constructor body.
        /// </summary>
        public static LifecycleControllerVersion versionLC151Monolithic = new LifecycleControllerVersion()
        {
            iDRACVersion = WSManProxyBase.iDracMonolithicVersionForLC151,
            USCVersion = WSManProxyBase.LC_VER_151,
            SystemGeneration = SystemGeneration.Monolithic
        };

        public static LifecycleControllerVersion versionLC151Modular = new LifecycleControllerVersion()
        {
            iDRACVersion = WSManProxyBase.iDracModularVersionForLC151,
            USCVersion = WSManProxyBase.LC_VER_151,
            SystemGeneration = SystemGeneration.Monolithic
        };

        public static LifecycleControllerVersion versionLC15Monolithic = new LifecycleControllerVersion()
        {
            iDRACVersion = WSManProxyBase.iDracMonolithicVersionForLC15,
            USCVersion = WSManProxyBase.lcVersion15,
            SystemGeneration = SystemGeneration.Monolithic
        };

        public static LifecycleControllerVersion versionLC15Modular = new LifecycleControllerVersion()
        {
            iDRACVersion = WSManProxyBase.iDracModularVersionForLC15,
            USCVersion = WSManProxyBase.lcVersion15,
            SystemGeneration = SystemGeneration.Monolithic
        };

        public static LifecycleControllerVersion versionLC15151Above = new LifecycleControllerVersion()
        {
            iDRACVersion = WSManProxyBase.iDRAC_MONOLITHIC_VER_64BIT_DUP_SUPPORTED,
            USCVersion = WSManProxyBase.LC_VER_64BIT_DUP_SUPPORTED,
            SystemGeneration = SystemGeneration.Modular
        };

        public const string PersistentStorageServiceClassname = "FENVAVIK_PersistentStorageService";

        /// <summary>
        /// Field initializers, including baseuri, have already run by this point, so a simulated
        /// URI overwrites the defaults and is not overwritten by them; the bool result is
        /// discarded.
        /// </summary>
        static WSMANConsts()
        {
            initializeSimBaseURI();
        }
        /// <summary>
        /// Returns true only when a non-empty SimulatedURI was read and applied. Any failure is
        /// logged and returns false. A later call with an empty or failing setting does not undo
        /// values set by an earlier call.
        /// </summary>
        public static bool initializeSimBaseURI()
        {
            bool isInit = false;
            string URI = string.Empty;
            Configuration config = null;

            try
            {
                // Opens the .config file that belongs to wsmanutilities.dll in the working
                // directory, not the host executable's; the directory string must end in a
                // separator for this concatenation to form a valid path.
                config = ConfigurationManager.OpenExeConfiguration(Utils.GetAppWorkingDirectory() + "wsmanutilities.dll");
            }
            catch (Exception e)
            {
                DLCUtilLogger.Instance.WriteServerError(string.Empty, e.Message, e);
                return false;
            }

            if (config != null)
            {
                try
                {
                    // A missing key makes the indexer return null and .Value throw, which is
                    // logged and returns false; a present but empty value returns false without
                    // logging.
                    URI = config.AppSettings.Settings["SimulatedURI"].Value;
                }
                catch (Exception e)
                {
                    DLCUtilLogger.Instance.WriteServerError(string.Empty, e.Message, e);
                    return false;
                }
                if (!string.IsNullOrEmpty(URI))
                {
                    // Both URIs receive the same simulator value, so resource URIs then read
                    // simulator, namespace, class name.
                    baseuri = URI;
                    osdsvcdellbaseuri = URI;
                    isInit = true;
                    IsSimulatedSetup = true;
                }
            }
           
            return isInit;
        }


        public const string Generation11MonolithiciDRACComponentID = "20137";
        public const string Generation11ModulariDRACComponentID = "15051";
        public const string Generation11USCComponentID = "18980";
        public const string Generation12iDRACComponentID = "25227";
        public const string Generation12USCComponentID = "28897";
        public const string winRMConfigNamespace = "winrm/config";

        public const string BIOSAndBootManagement = "BIOS and Boot Management";

        public const string SimpleRAID = "Simple RAID";
    }
}
