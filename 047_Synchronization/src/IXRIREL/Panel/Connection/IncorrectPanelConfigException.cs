// Joined from EvteTix 014 (itself from BraleNix 006's IncorrectPanelConfigException.cs, without its CDC4 mode, which
// PanelConnectionStep doesn't pass) into the IXRIREL family: the stored configuration values the connected panel doesn't match.
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using IXRIREL.Config;

namespace IXRIREL.Panel.Connection
{
    /// <summary>
    /// Exception thrown if panel's configuration is not supported.
    /// </summary>
    /// <seealso cref="Exception" />
    [Serializable]
    public class IncorrectPanelConfigException : Exception, ISerializable
    {
        /// <summary>
        /// Represents value corresponding to the duress configuration if the current configuration is not allowed.
        /// </summary>
        private readonly int? duress;
        /// <summary>
        /// Represents value corresponding to the pin length configuration if the current configuration is not allowed.
        /// </summary>
        private readonly int? pinLength;
        /// <summary>
        /// Represents value corresponding to the zone scheme configuration if the current configuration is not allowed.
        /// </summary>
        private readonly int? zoneScheme;

        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectPanelConfigException"/> class.
        /// Provided only to remove warning from FxCop analyzer.
        /// </summary>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public IncorrectPanelConfigException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectPanelConfigException"/> class.
        /// Provided only to remove warning from FxCop analyzer.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public IncorrectPanelConfigException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectPanelConfigException"/> class.
        /// Provided only to remove warning from FxCop analyzer.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public IncorrectPanelConfigException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectPanelConfigException"/> class.
        /// </summary>
        /// <param name="duress">Value corresponding to the duress configuration.</param>
        /// <param name="pinLength">Value corresponding to the pin length configuration.</param>
        /// <param name="zoneScheme">Value corresponding to the zone scheme configuration.</param>
        public IncorrectPanelConfigException(int? duress, int? pinLength, int? zoneScheme)
            : base(CultureResources.GetString("PanelConnectionErrorInvalidConfiguration"))
        {
            // Each value is stored exactly as given, null included. A null means that setting was
            // not the one rejected. The message comes from a fixed resource text and never carries
            // these values, so callers can only read them through the properties.
            this.duress = duress;
            this.pinLength = pinLength;
            this.zoneScheme = zoneScheme;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncorrectPanelConfigException" /> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected IncorrectPanelConfigException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // These names must match the ones written in GetObjectData exactly. SerializationInfo
            // finds values by name, not by order, and throws SerializationException when a name is
            // missing, so renaming a key on only one side breaks the round trip. A null stored as
            // int? reads back as null, so "not rejected" keeps its meaning after deserialization.
            duress = (int?)info.GetValue("Duress", typeof(int?));
            pinLength = (int?)info.GetValue("PinLength", typeof(int?));
            zoneScheme = (int?)info.GetValue("ZoneScheme", typeof(int?));
        }

        /// <summary>
        /// Gets the value corresponding to the duress configuration.
        /// </summary>
        /// <value>
        /// Value corresponding to the duress configuration if the current configuration is not allowed, otherwise <c>null</c>.
        /// </value>
        public int? Duress => duress;

        /// <summary>
        /// Gets the value corresponding to the pin length configuration.
        /// </summary>
        /// <value>
        /// Value corresponding to the pin length configuration if the current configuration is not allowed, otherwise <c>null</c>.
        /// </value>
        public int? PinLength => pinLength;

        /// <summary>
        /// Gets the value corresponding to the zone scheme configuration.
        /// </summary>
        /// <value>
        /// Value corresponding to the zone scheme configuration if the current configuration is not allowed, otherwise <c>null</c>.
        /// </value>
        public int? ZoneScheme => zoneScheme;

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="SerializationInfo" /> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // This runs first so the base exception's message, inner exception and stack trace are
            // saved. The protected constructor restores them through base(info, context) before it
            // reads the three values below.
            base.GetObjectData(info, context);

            // The values are read through the properties, which return the same fields the
            // serialization constructor fills. Passing typeof(int?) records the declared type, so
            // a null entry is written as null and matches the GetValue call with the same type.
            info.AddValue("Duress", Duress, typeof(int?));
            info.AddValue("PinLength", PinLength, typeof(int?));
            info.AddValue("ZoneScheme", ZoneScheme, typeof(int?));
        }
    }
}
