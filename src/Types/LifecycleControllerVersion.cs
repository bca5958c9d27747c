/*
 * Plain holder of two Version values, a SystemGeneration and a monolithic flag, with no logic of
 * its own.
 */
using System;

namespace DLC.ConfigUtility.Types
{
    public class LifecycleControllerVersion
    {
        public Version iDRACVersion { get; set; }

        public Version USCVersion { get; set; }

        public SystemGeneration SystemGeneration { get; set; }

        public bool IsMonolithic { get; set; }
    }
}
