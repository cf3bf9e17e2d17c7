namespace ZalvaRel.Settings
{
    using System.Xml.Serialization;

    /// <summary>
    /// Settings every program keeps: the name of the connection string it uses.
    /// </summary>
    public abstract class CommonSettings<T> : BaseSettings<T> where T : CommonSettings<T>, new()
    {
        [XmlElement(ElementName = "DatabaseConnection")]
        public string DatabaseConnection
        {
            get;
            set;
        }
    }
}
