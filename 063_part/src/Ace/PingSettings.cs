using System;

namespace Ace
{
    /// <summary>
    /// Link supervision: a poll is sent one period after the last data sent, and the panel must
    /// answer within the timeout, with the given number of resends. A period of 0 disables polling.
    /// </summary>
    public struct PingSettings
    {
        public static readonly PingSettings Disabled = new PingSettings(0, 0, 0);
        public static readonly PingSettings Default = new PingSettings(10000, 3000, 2);

        private readonly int periodMilliseconds;
        private readonly int timeoutMilliseconds;
        private readonly int retries;

        public PingSettings(int periodMilliseconds, int timeoutMilliseconds, int retries)
        {
            if (periodMilliseconds < 0 || periodMilliseconds > 0xFFFFFF)
                throw new ArgumentOutOfRangeException("periodMilliseconds");
            if (timeoutMilliseconds < 0 || timeoutMilliseconds > 0xFFFFFF)
                throw new ArgumentOutOfRangeException("timeoutMilliseconds");
            if (retries < 0 || retries > 0xFFFF)
                throw new ArgumentOutOfRangeException("retries");

            this.periodMilliseconds = periodMilliseconds;
            this.timeoutMilliseconds = timeoutMilliseconds;
            this.retries = retries;
        }

        /// <summary>
        /// Unpacks the value made by GetCompressedValue: period in bits 0-23, timeout in bits
        /// 24-47, retries in bits 48-63.
        /// </summary>
        internal PingSettings(long compressedValue)
        {
            periodMilliseconds = (int)(compressedValue & 0xFFFFFF);
            timeoutMilliseconds = (int)((compressedValue >> 24) & 0xFFFFFF);
            retries = (int)((compressedValue >> 48) & 0xFFFF);
        }

        public int PeriodMilliseconds
        {
            get { return periodMilliseconds; }
        }

        public int TimeoutMilliseconds
        {
            get { return timeoutMilliseconds; }
        }

        public int Retries
        {
            get { return retries; }
        }

        public bool IsDisabled
        {
            get { return periodMilliseconds == 0; }
        }

        internal long GetCompressedValue()
        {
            return periodMilliseconds | ((long)timeoutMilliseconds << 24) | ((long)retries << 48);
        }
    }
}
