namespace ZalvaRel.Settings
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
    using UdPluginApi.Utilities;

    /// <summary>
    /// A settings file read and written whole by XmlSerializer; the root element is the class name.
    /// </summary>
    public abstract class BaseSettings<T> where T : BaseSettings<T>, new()
    {
        /// <summary>
        /// Set by the program when the user changed a value; it is not stored in the file.
        /// </summary>
        [XmlIgnore]
        public bool Modified
        {
            get;
            set;
        }

        /// <summary>
        /// Key is true when the file was read. A missing or unreadable file is logged and gives
        /// Key false with default settings as Value.
        /// </summary>
        public static KeyValuePair<bool, T> LoadFromFile(IUdFailureLog failureLog, string fileName)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                using (var reader = new StreamReader(fileName))
                {
                    return new KeyValuePair<bool, T>(true, (T)serializer.Deserialize(reader));
                }
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("Settings file {0} could not be loaded: {1}", fileName, ex));
                }
                return new KeyValuePair<bool, T>(false, new T());
            }
        }

        /// <summary>
        /// Creates the folder when needed; errors are thrown to the caller.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            string path = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(path))
            {
                Directory.CreateDirectory(path);
            }
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StreamWriter(fileName))
            {
                serializer.Serialize(writer, this);
            }
        }
    }
}
