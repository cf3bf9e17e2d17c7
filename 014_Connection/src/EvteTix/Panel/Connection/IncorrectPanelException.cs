// Joined from BraleNix 006 (IncorrectPanelException.cs): PanelPlugin reports a panel that is not the one configured.
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using EvteTix.Config;

namespace EvteTix.Panel.Connection
{
    /// <summary>
    /// Exception thrown if connected panel is incorrect.
    /// </summary>
    /// <seealso cref="Exception" />
    [Serializable]
    public class IncorrectPanelException : Exception, ISerializable
    {
        /// <summary>
        /// Represents value corresponding to the Model if it is incorrect.
        /// </summary>
        private string model;
        /// <summary>
        /// Represents value corresponding to the SerialNumber if it is incorrect.
        /// </summary>
        private string serialNumber;
        /// <summary>
        /// Represents value corresponding to the FirmwareVersion if it is incorrect.
        /// </summary>
        private string firmwareVersion;
        /// <summary>
        /// Represents value corresponding to the Language if it is incorrect.
        /// </summary>
        private int? language;

        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectPanelException"/> class.
        /// Provided only to remove warning from FxCop analyzer.
        /// </summary>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public IncorrectPanelException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectPanelException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public IncorrectPanelException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectPanelException"/> class.
        /// Provided only to remove warning from FxCop analyzer.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public IncorrectPanelException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectPanelException"/> class.
        /// </summary>
        /// <param name="model">Invalid model.</param>
        /// <param name="serialNumber">Invalid serial number.</param>
        /// <param name="firmwareVersion">Invalid firmware version.</param>
        /// <param name="language">Invalid language.</param>
        public IncorrectPanelException(string model, string serialNumber, string firmwareVersion, int? language)
            : base(CultureResources.GetString("PanelConnectionErrorWrongPanelTemplate"))
        {
            // The model, serial number, firmware version and language are stored as given and may
            // be null. The message is a fixed resource text, so the details of the wrong panel
            // reach callers only through the properties.
            this.model = model;
            this.serialNumber = serialNumber;
            this.firmwareVersion = firmwareVersion;
            this.language = language;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectPanelException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected IncorrectPanelException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Each key name must match the one written in GetObjectData. Values are found by name,
            // and a missing name throws SerializationException. GetString returns null when null
            // was stored, so an absent model, serial number or firmware version comes back as
            // null.
            model = info.GetString("Model");
            serialNumber = info.GetString("SerialNumber");
            firmwareVersion = info.GetString("FirmwareVersion");
            // Language is an int? rather than a string. It has to be read with GetValue and
            // typeof(int?), the same type used when writing, so a null language comes back as
            // null.
            language = (int?)info.GetValue("Language", typeof(int?));
        }

        /// <summary>
        /// Gets the value corresponding to the Model if it is incorrect.
        /// </summary>
        public string Model => model;

        /// <summary>
        /// Gets the value corresponding to the SerialNumber if it is incorrect.
        /// </summary>
        public string SerialNumber => serialNumber;

        /// <summary>
        /// Gets the value corresponding to the FirmwareVersion if it is incorrect.
        /// </summary>
        public string FirmwareVersion => firmwareVersion;

        /// <summary>
        /// Gets the value corresponding to the Language if it is incorrect.
        /// </summary>
        public int? Language => language;

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="SerializationInfo" /> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Saves the message, inner exception and stack trace first. The protected constructor
            // restores them via base(info, context).
            base.GetObjectData(info, context);

            // The fields are written directly. Each key and type here must stay paired with the
            // matching read in the serialization constructor.
            info.AddValue("Model", model, typeof(string));
            info.AddValue("SerialNumber", serialNumber, typeof(string));
            info.AddValue("FirmwareVersion", firmwareVersion, typeof(string));
            info.AddValue("Language", language, typeof(int?));
        }
    }
}
