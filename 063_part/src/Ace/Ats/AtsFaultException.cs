using System;
using System.Runtime.Serialization;

namespace Ace.Ats
{
    /// <summary>
    /// The panel refused a request, or its reply could not be read; Code holds the panel's fault
    /// code (0 when there is none).
    /// </summary>
    [Serializable]
    public class AtsFaultException : Exception
    {
        public AtsFaultException()
        {
        }

        public AtsFaultException(string message)
            : base(message)
        {
        }

        public AtsFaultException(string message, int code)
            : base(message)
        {
            Code = code;
        }

        public AtsFaultException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected AtsFaultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Code = info.GetInt32("Code");
        }

        public int Code { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Code", Code);
        }
    }
}
