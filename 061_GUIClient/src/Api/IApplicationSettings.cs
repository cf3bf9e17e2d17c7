using System;

namespace GUIClient.Api
{
    /// <summary>
    /// Application-wide settings kept in the database (idle timeout, anonymization period) and in
    /// the application configuration.
    /// </summary>
    internal interface IApplicationSettings
    {
        bool GetIdleLogReset();

        TimeSpan GetIdleWarningPopupTime();

        int GetIdleTimeoutHours();

        void SetIdleTimeoutHours(int value);

        int? GetAnonymizationPeriod();

        void SetAnonymizationPeriod(int? value);
    }
}
