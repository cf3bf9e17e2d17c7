using System;
using System.Runtime.Serialization;

namespace BraleNix.Panel.Connection
{
    /// <summary>
    /// Exception thrown if there is no access to the panel on connection.
    /// </summary>
    /// <seealso cref="Exception" />
    [Serializable]
    public class NoAccessOnConnectException : Exception, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoAccessOnConnectException"/> class.
        /// Provided only to remove warning from FxCop analyzer.
        /// </summary>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public NoAccessOnConnectException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoAccessOnConnectException"/> class.
        /// Provided only to remove warning from FxCop analyzer.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public NoAccessOnConnectException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoAccessOnConnectException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        public NoAccessOnConnectException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoAccessOnConnectException" /> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected NoAccessOnConnectException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
