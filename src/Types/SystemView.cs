/*
 * Plain holder whose fields all stay as the controller's text, times and GUIDs included, so
 * nothing here parses or checks a value. SystemGeneration here is a string, not the
 * SystemGeneration enum, so it must be converted before that enum's ordering can be used.
 */
namespace DLC.ConfigUtility.Types
{
    /// <summary>
    /// The server's system view as WSSystemView.GetSystemView reads it.
    /// </summary>
    public class SystemView
    {
        public string assetTag { get; set; }
        public string HostName { get; set; }
        public string Model { get; set; }
        public string ServiceTag { get; set; }
        public string LastSystemInventoryTime { get; set; }
        public string LastUpdateTime { get; set; }
        public string PlatformGUID { get; set; }
        public string SystemGeneration { get; set; }
        public string NodeID { get; set; }
        public string BaseBoardChassisSlot { get; set; }
        public string ChassisModel { get; set; }
        public string ChassisName { get; set; }
        public string CMCIP { get; set; }
        public string ChassisServiceTag { get; set; }
        public string ChassisSystemHeight { get; set; }
        public string SystemID { get; set; }
        public string smbiosGUID { get; set; }
    }
}
