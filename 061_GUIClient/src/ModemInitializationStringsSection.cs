using System.Configuration;

namespace GUIClient
{
    /// <summary>
    /// The "modemInitializationStrings" section of the application configuration: named modem
    /// initialization strings the server editor offers, each as
    /// &lt;add name="..." initializationString="..." /&gt;.
    /// </summary>
    public sealed class ModemInitializationStringsSection : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ModemElementCollection Modems => (ModemElementCollection)this[""];
    }

    /// <summary>
    /// The modems of the modemInitializationStrings section, keyed by name.
    /// </summary>
    [ConfigurationCollection(typeof(ModemElement))]
    public sealed class ModemElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() => new ModemElement();

        protected override object GetElementKey(ConfigurationElement element) => ((ModemElement)element).Name;
    }

    /// <summary>
    /// One modem and its initialization string.
    /// </summary>
    public sealed class ModemElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name => (string)this["name"];

        [ConfigurationProperty("initializationString", IsRequired = true)]
        public string InitializationString => (string)this["initializationString"];
    }
}
