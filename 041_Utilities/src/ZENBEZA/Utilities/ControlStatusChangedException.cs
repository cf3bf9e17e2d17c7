/*
 * An exception that carries the new ControlState when a control's status changes. It derives from
 * NotSupportedException, so catch blocks for that type also catch it. The three standard
 * constructors leave the state at its default value.
 */
using System;
using System.Runtime.Serialization;

namespace ZENBEZA.Utilities
{
    [Serializable]
    public class ControlStatusChangedException : NotSupportedException, ISerializable
    {
        private ControlState _status;

        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public ControlStatusChangedException()
        {
        }

        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public ControlStatusChangedException(string message)
            : base(message)
        {
        }

        [Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
        public ControlStatusChangedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ControlStatusChangedException(ControlState newStatus)
            : base("Control status changed")
        {
            _status = newStatus;
        }

        protected ControlStatusChangedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
		{
            // Mirrors GetObjectData: the state travels under key "status" as an Int16 and is cast
            // back, so ControlState values have to fit in a short to survive.
            _status = (ControlState)info.GetInt16("status");
        }

        public ControlState Status
        {
            get { return _status; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("status", (short)_status);
        }
    }
}
