/*
 * Holds the names of WS-Management methods as string constants so every caller uses one spelling.
 * Only the values matter to a remote service. The field names are labels and do not always match
 * them: FirmWareupdateMethod holds InstallFromURI, and CreatRebootMethod holds CreateRebootJob.
 * Search by value when tracing where a method name is used.
 */
namespace wsmanutilities
{
    public class WSMethods
    {
        /// <summary>
        /// Values are case-sensitive method names; the field names follow their own casing and are
        /// not derived from them.
        /// </summary>
        public const string driverpackmethod = "GetDriverPackInfo";
        public const string hostmacmethod = "GetHostMACInfo";
        public const string bootremoteisomethod = "BootToNetworkISO";
        public const string unpackattachmethod = "UnpackAndAttach";
        public const string detachisomethod = "DetachISOImage";
        public const string detachdrvmethod = "DetachDrivers";
        public const string detachvflashisomethod = "DetachISOFromVFlash";
        public const string deletevflashisomethod = "DeleteISOFromVFlash";
        public const string downloadvflashisomethod = "DownloadISOToVFlash";
        public const string bootvflashisomethod = "BootToISOFromVFlash";
        public const string assignSpare = "AssignSpare";
        public const string resetConfig = "ResetConfig";
        public const string clearForeignConfig = "ClearForeignConfig";
        public const string deleteVirtualDisk = "DeleteVirtualDisk";
        public const string createVirtualDisk = "CreateVirtualDisk";
        public const string getDHSDisks = "GetDHSDisks";
        public const string getRAIDLevels = "GetRAIDLevels";
        public const string getAvailableDisks = "GetAvailableDisks";
        public const string checkVDValues = "CheckVDValues";
        public const string setControllerKey = "SetControllerKey";
        public const string lockVirtualDisk = "LockVirtualDisk";
        public const string deletePendingConfiguration = "DeletePendingConfiguration";
        /// <summary>
        /// Holds the same value as CreatTargetRebootMethod below, but the two constants are
        /// independent, so editing one leaves the other unchanged.
        /// </summary>
        public const string createTargetedConfigJob = "CreateTargetedConfigJob";
        public const string exportLCLogMethod = "ExportLCLog";
        public const string GetRSStatus = "GetRSStatus";
        public const string GetRemoteServicesAPIStatus = "GetRemoteServicesAPIStatus";
        public const string ApplyAttributes = "ApplyAttributes";

        public const string ConnectRFSISOImageMethod = "ConnectRFSISOImage";
        public const string DisconnectRFSISOImageMethod = "DisconnectRFSISOImage";
        public const string CreatePartitionUsingImageMethod = "CreatePartitionUsingImage";
        public const string DetachPartitionMethod = "DetachPartition";

        public const string RequestStateChange = "RequestStateChange";
        /// <summary>
        /// The field name says firmware update, but the value sent is InstallFromURI.
        /// </summary>
        public const string FirmWareupdateMethod = "InstallFromURI";
        public const string CreatRebootMethod = "CreateRebootJob";
        public const string SetupJobQueue = "SetupJobQueue";
        public const string SetAttributes = "SetAttributes";
        public const string SetAttribute = "SetAttribute";
        public const string ChangeBootOrderByInstanceID = "ChangeBootOrderByInstanceID";
        /// <summary>
        /// Duplicates createTargetedConfigJob's value under a reboot-oriented name.
        /// </summary>
        public const string CreatTargetRebootMethod = "CreateTargetedConfigJob";
        public const string DeleteJobQueue = "DeleteJobQueue";
        public const string BackupImage = "BackupImage";
        public const string RestoreImage = "RestoreImage";
        public const string CreateConfigJobMethod = "CreateConfigJob";
    }
}
