using System.Configuration;

namespace wsmanutilities
{
    /// <summary>
    /// One set entry of the WSMANSettings section: a key and its value.
    /// </summary>
    public sealed class WSMANSettingElement : ConfigurationElement
    {
        [ConfigurationProperty("key", IsKey = true, IsRequired = true)]
        public string Key
        {
            get { return (string)this["key"]; }
        }

        [ConfigurationProperty("value")]
        public string Value
        {
            get { return (string)this["value"]; }
        }
    }
}
