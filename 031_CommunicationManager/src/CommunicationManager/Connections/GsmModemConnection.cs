/*
 * Declares two serializable exception types that add nothing to Exception except their own type,
 * so callers can catch these two failures apart from other errors.
 */
using System;

namespace CommunicationManager.Connections
{
    [Serializable]
    public class ModemNoAnswerException : Exception
    {
        public ModemNoAnswerException()
        {
        }

        public ModemNoAnswerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the original error as InnerException when one is rethrown as this type.
        /// </summary>
        public ModemNoAnswerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    [Serializable]
    public class ModemNoCarrierException : Exception
    {
        public ModemNoCarrierException()
        {
        }

        public ModemNoCarrierException(string message)
            : base(message)
        {
        }

        public ModemNoCarrierException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
