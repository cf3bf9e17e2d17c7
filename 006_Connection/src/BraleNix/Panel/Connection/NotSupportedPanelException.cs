using BraleNix.Config;
using System;
using System.Runtime.Serialization;

namespace BraleNix.Panel.Connection
{
    /// <summary>
    /// Exception triggered when a panel configuration retrieval is tried on a model or firmware version that does not
    /// support it.
    /// </summary>
    [Serializable]
    public class NotSupportedPanelException : NotSupportedException, ISerializable
    {
        #region Fields

        /// <summary>
        /// Not readonly because the serialization constructor also assigns them; they stay null
        /// when one of the obsolete constructors is used.
        /// </summary>
        private string _model;
        private string _firmwareVersion;

        #endregion

        #region Constructors

        /// <summary>
        /// Do not use, kept to remove warning from FxCop about unused constructors.
        /// </summary>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public NotSupportedPanelException()
        {
        }

        /// <summary>
        /// Do not use, kept to remove warning from FxCop about unused constructors.
        /// </summary>
        /// <param name="message">Ignored.</param>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public NotSupportedPanelException(string message) : base(message)
        {
        }

        /// <summary>
        /// Do not use, kept to remove warning from FxCop about unused constructors.
        /// </summary>
        /// <param name="message">Ignored.</param>
        /// <param name="innerException">Ignored.</param>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public NotSupportedPanelException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="model">Model of the panel refused.</param>
        /// <param name="firmwareVersion">Firmware version of the panel refused.</param>
        public NotSupportedPanelException(string model, string firmwareVersion) :
            base(CultureResources.Format(Resources.NOT_SUPPORTED_PANEL_EXCEPTION_FORMAT, model, firmwareVersion))
        {
            // The message is already built by the base call, so these fields only feed the Model
            // and FirmwareVersion properties; null values are kept as given.
            _model = model;
            _firmwareVersion = firmwareVersion;
        }

        /// <summary>
        /// Constructor for serialization.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        protected NotSupportedPanelException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Keys must match those written in GetObjectData exactly, or GetString throws on
            // deserialization; renaming either resource entry breaks reading data written before
            // the rename.
            _model = info.GetString(Resources.MODEL);
            _firmwareVersion = info.GetString(Resources.FIRMWARE_VERSION);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Model of the panel refused.
        /// </summary>
        public string Model => _model;

        /// <summary>
        /// Firmware version of the panel refused.
        /// </summary>
        public string FirmwareVersion => _firmwareVersion;

        #endregion

        #region Serialization

        /// <summary>
        /// Stores the model and firmware version for serialization.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data must be written first so the message and other exception state travel too;
            // the two extra entries are then read back by the serialization constructor under the
            // same keys.
            base.GetObjectData(info, context);
            // AddValue accepts null, so a null model round-trips as null rather than failing.
            info.AddValue(Resources.MODEL, _model);
            info.AddValue(Resources.FIRMWARE_VERSION, _firmwareVersion);
        }

        #endregion
    }
}
