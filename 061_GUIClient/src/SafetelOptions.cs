/*
 * Holds the connection, credential and timing settings. Each property carries resource keys for
 * its category, display name and description. Validate checks only the numeric values and throws
 * ArgumentOutOfRangeException at the first one out of range, using that field's localized display
 * name as the parameter name. Host, Login, Password and Certificate are not checked.
 */
using System;

namespace GUIClient
{
    public class SafetelOptions
    {
        [LocCategory("SafetelConnectionCategory"),
        LocDisplayName("SafetelConnectionHostDisplay"),
        LocDescription("SafetelConnectionHostDescription")]
        public string Host { get; set; }

        [LocCategory("SafetelConnectionCategory"),
        LocDisplayName("SafetelConnectionPortDisplay"),
        LocDescription("SafetelConnectionPortDescription")]
        public int Port { get; set; }

        [LocCategory("SafetelCredentialsCategory"),
        LocDisplayName("SafetelCredentialsLoginDisplay"),
        LocDescription("SafetelCredentialsLoginDescription")]
        public string Login { get; set; }

        [LocCategory("SafetelCredentialsCategory"),
        LocDisplayName("SafetelCredentialsPasswordDisplay"),
        LocDescription("SafetelCredentialsPasswordDescription")]
        public string Password { get; set; }

        [LocCategory("SafetelConnectionCategory"),
        LocDisplayName("SafetelConnectionCertificateDisplay"),
        LocDescription("SafetelConnectionCertificateDescription")]
        public string Certificate { get; set; }

        [LocCategory("SafetelTimeoutCategory"),
        LocDisplayName("SafetelTimeoutLoginDisplay"),
        LocDescription("SafetelTimeoutLoginDescription")]
        public int LoginTimeout { get; set; }

        [LocCategory("SafetelTimeoutCategory"),
        LocDisplayName("SafetelTimeoutConnectionDisplay"),
        LocDescription("SafetelTimeoutConnectionDescription")]
        public int ConnectTimeout { get; set; }

        [LocCategory("SafetelTimeoutCategory"),
        LocDisplayName("SafetelTimeoutQuitDisplay"),
        LocDescription("SafetelTimeoutQuitDescription")]
        public int QuitTimeout { get; set; }

        [LocCategory("SafetelTimeoutCategory"),
        LocDisplayName("SafetelTimeoutPingDisplay"),
        LocDescription("SafetelTimeoutPingDescription")]
        public int PingInterval { get; set; }

        [LocCategory("SafetelTimeoutCategory"),
        LocDisplayName("SafetelTimeoutPongDisplay"),
        LocDescription("SafetelTimeoutPongDescription")]
        public int PingTimeout { get; set; }

        /// <summary>
        /// Port must lie between 1 and 65535 (0xffff), so 0, negative values and 65536 all fail.
        /// Every timeout and the ping interval must be above zero. The checks run in the order
        /// written, so with Port 0 and LoginTimeout 0 only the port error is raised.
        /// </summary>
        public void Validate()
        {
            if (Port <= 0 || Port > 0xffff)
            {
                throw new ArgumentOutOfRangeException(Properties.Resources.SafetelConnectionPortDisplay);
            }
            if (LoginTimeout <= 0)
            {
                throw new ArgumentOutOfRangeException(Properties.Resources.SafetelTimeoutLoginDisplay);
            }
            if (ConnectTimeout <= 0)
            {
                throw new ArgumentOutOfRangeException(Properties.Resources.SafetelTimeoutConnectionDisplay);
            }
            if (QuitTimeout <= 0)
            {
                throw new ArgumentOutOfRangeException(Properties.Resources.SafetelTimeoutQuitDisplay);
            }
            if (PingInterval <= 0)
            {
                throw new ArgumentOutOfRangeException(Properties.Resources.SafetelTimeoutPingDisplay);
            }
            if (PingTimeout <= 0)
            {
                throw new ArgumentOutOfRangeException(Properties.Resources.SafetelTimeoutPongDisplay);
            }
        }
    }
}
