/*
 * Collection of WSMANSettingElement entries read from "set" child elements, keyed by each
 * element's Key and addressable by position or by key.
 */
using System.Configuration;

namespace wsmanutilities
{
    public sealed class WSMANSettingsCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new WSMANSettingElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((WSMANSettingElement)element).Key;
        }
        /// <summary>
        /// BasicMap with the element name "set" means entries are written as set elements, with no
        /// add, remove or clear directives.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }
        protected override string ElementName
        {
            get { return "set"; }
        }

        public WSMANSettingElement this[int index]
        {
            get
            {
                return (WSMANSettingElement)BaseGet(index);
            }
            // Replaces in place: any existing entry at the index is removed first, so the new one
            // takes that position.
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }

                BaseAdd(index, value);
            }
        }
        /// <summary>
        /// Hides the base string indexer and returns null when no entry has that key.
        /// </summary>
        public new WSMANSettingElement this[string Name]
        {
            get
            {
                return (WSMANSettingElement)BaseGet(Name);
            }
        }

        /// <summary>
        /// Case-sensitive linear scan over all keys; an empty collection returns false.
        /// </summary>
        public bool ContainsKey(string key)
        {
            bool result = false;
            object[] keys = this.BaseGetAllKeys();
            foreach (object obj in keys)
            {
                if ((string)obj == key)
                {
                    result = true;
                    break;
                }
            }
            return result;

        }

    }
}
