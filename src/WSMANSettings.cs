/*
 * Configuration section whose unnamed default collection lets its entries sit directly inside the
 * section element.
 */
using System.Configuration;

namespace wsmanutilities
{
    public sealed class WSMANSettings : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public WSMANSettingsCollection Settings
        {
            get
            {
                return (WSMANSettingsCollection)this[""];
            }
        }
    }
}
