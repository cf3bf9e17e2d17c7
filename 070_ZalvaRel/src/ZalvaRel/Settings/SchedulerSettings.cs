/*
 * Scheduler settings that hold only a user culture string, serialized as the UserCulture element;
 * the value stays null until it is set or read from XML.
 */
namespace ZalvaRel.Settings
{
    using System.Xml.Serialization;

    public sealed class SchedulerSettings : CommonSettings<SchedulerSettings>
    {
        private string userCulture;

        public SchedulerSettings()
        {
        }

        [XmlElement(ElementName = "UserCulture")]
        public string UserCulture
        {
            get => this.userCulture;
            set => this.userCulture = value;
        }
    }
}
