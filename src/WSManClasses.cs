/*
 * Holds the CIM and DCIM class names, as string constants, that the utilities use to name
 * WS-Management resources. Because they are const, their values are copied at compile time into
 * every assembly that references them. A changed value therefore reaches other assemblies only
 * when those are rebuilt.
 */
namespace wsmanutilities
{
    public class WSMANClasses
    {
        public const string SoftwareInventory = "DCIM_SoftwareIdentity";
        public const string SoftwareInstallService = "DCIM_SoftwareInstallationService";
        public const string SystemView = "DCIM_SystemView"; 
        /// <summary>
        /// Has the same value as LifecycleJobClassname. DCIMJobServiceClass holds DCIM_JobService
        /// instead.
        /// </summary>
        public const string DCIMJobService = "DCIM_LifecycleJob";
        /// <summary>
        /// Has the same value as ControllerView, and BiosEnumeration matches BIOSEnumeration.
        /// Either name of such a pair gives the same class.
        /// </summary>
        public const string RaidControllerView = "DCIM_ControllerView";
        public const string RaidVDView = "DCIM_VirtualDiskView";
        public const string RaidPDView = "DCIM_PhysicalDiskView";
        /// <summary>
        /// The BIOS attribute classes are split by value type into Enumeration, String and Integer.
        /// The NIC, iDRAC card and FC groups follow the same pattern.
        /// </summary>
        public const string BiosEnumeration = "DCIM_BIOSEnumeration";
        public const string BootSourceSetting = "DCIM_BootSourceSetting";
        public const string BootConfigSetting = "DCIM_BootConfigSetting";
        public const string BiosString = "DCIM_BIOSString";
        public const string BiosInteger = "DCIM_BIOSInteger";
        public const string BiosService = "DCIM_BIOSService";
        public const string LifecycleJobClassname = "DCIM_LifecycleJob";
        public const string RaidService = "DCIM_RAIDService";
        public const string PowerSupplyView = "DCIM_PowerSupplyView";
        public const string FanView = "DCIM_FanView";
        public const string MemoryView = "DCIM_MemoryView";
        public const string CPUView = "DCIM_CPUView";
        public const string iDRACCardView = "DCIM_iDRACCardView";
        public const string PCIDeviceView = "DCIM_PCIDeviceView";
        public const string VideoView = "DCIM_VideoView";
        public const string VFlashView = "DCIM_VFlashView";
        public const string NICView = "DCIM_NICView";
        public const string ControllerView = "DCIM_ControllerView";
        public const string BIOSEnumeration = "DCIM_BIOSEnumeration";
        public const string EnclosureView = "DCIM_EnclosureView";
        public const string PowerManagementService = "DCIM_CSPowerManagementService";
        public const string NICService = "DCIM_NICService";
        public const string DCIMJobServiceClass = "DCIM_JobService";
        public const string DCIMOSDConcretejob = "DCIM_OSDConcreteJob";
        public const string LCEnumClass = "DCIM_LCEnumeration";
        /// <summary>
        /// The only name here without the DCIM_ prefix. LCRegisteredProfile holds the DCIM form.
        /// </summary>
        public const string RegisteredProfile = "CIM_RegisteredProfile";
        public const string NICEnumeration = "DCIM_NICEnumeration";
        public const string NICInteger = "DCIM_NICInteger";
        public const string NICString = "DCIM_NICString";
        public const string iDRACCardString = "DCIM_iDRACCardString";
        public const string iDRACCardEnumeration = "DCIM_iDRACCardEnumeration";
        public const string iDRACCardInteger = "DCIM_iDRACCardInteger";
        public const string iDRACCardService = "DCIM_iDRACCardService";
        public const string LCRegisteredProfile = "DCIM_LCRegisteredProfile";
        public const string ModularChasisView = "DCIM_ModularChassisView";
        public const string FCView = "DCIM_FCView";
        public const string FCEnumeration = "DCIM_FCEnumeration";
        public const string FCInteger = "DCIM_FCInteger";
        public const string FCString = "DCIM_FCString";
        public const string FCService = "DCIM_FCService";
        
    }
}
