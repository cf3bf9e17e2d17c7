using System;

namespace InstallApi
{
    [Serializable]
    class ATSSetupException : Exception
    {
        private string product;

        internal ATSSetupException()
        {
        }

        internal ATSSetupException(string message, string product)
            : base(message)
        {
            this.product = product;
        }

        internal ATSSetupException(string message, string product, Exception innerException)
            : base(message, innerException)
        {
            this.product = product;
        }

        /// <summary>
        /// Every message is prefixed with the product name, e.g. "MINETEC: The database X is not
        /// supported!".
        /// </summary>
        public override string Message
        {
            get
            {
                return this.product + ": " + base.Message;
            }
        }
    }
}
