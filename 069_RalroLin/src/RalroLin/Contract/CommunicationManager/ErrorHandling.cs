/*
 * Serializable error record for the communication manager contract, holding an error code, a
 * reason text and a stack trace, each set once through a constructor. The exception constructor
 * copies the exception's message and stack trace. ToString prints the default object text (its
 * type name), a "Stack Trace:" line and then the trace.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace RalroLin.Contract.CommunicationManager
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CommunicationManager")]
    public class ErrorHandling
    {
        [DataMember]
        public ErrorCode Code
        {
            get;
            private set;
        }

        [DataMember]
        public string Reason
        {
            get;
            private set;
        }

        [DataMember]
        public string StackTrace
        {
            get;
            private set;
        }

        public ErrorHandling(ErrorCode errorCode, string reason, string stackTrace)
        {
            Code = errorCode;
            Reason = reason;
            StackTrace = stackTrace;
        }

        public ErrorHandling(Exception ex, ErrorCode code)
            : this(code, ex.Message, ex.StackTrace)
        {
        }

        public override string ToString()
        {
            return new StringBuilder().Append(base.ToString()).AppendLine().AppendLine("Stack Trace:").Append(StackTrace).ToString();
        }
    }
}
