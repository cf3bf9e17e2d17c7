/*
 * Wraps one service device record with progress fields and turns it into display text. ToString
 * gives a multi-line dump of the record, and StatusString gives a short localized status line. The
 * status line maps the device state to a resource string and appends the progress percentage while
 * a long-running state is active. Callers set Progress and the message properties; the code shown
 * here reads only Progress.
 */
using System;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using Resources = CommunicationMonitor.Properties.Resources;

    namespace CommunicationMonitor
{
    internal class DeviceItem
    {
        public DeviceItem(ServiceDeviceInfo info)
        {
            Info = info;
        }

        public ServiceDeviceInfo Info { get; set; }
        public string LastProgressMessage { get; set; }
        public int Progress { get; set; }
        public string ProgressMessage { get; set; }

        /// <summary>
        /// Builds one labeled line per record field, each ending in a newline, so the text ends
        /// with a trailing newline. The state appears as the raw enum name, not the localized text
        /// that StatusString uses.
        /// </summary>
        public override string ToString()
        {
            return
                $"Device Identifier:   {Info.DeviceIdentifier}{Environment.NewLine}" +
                $"Custom Identifier:   {Info.CustomIdentifier}{Environment.NewLine}" +
                $"System Identifier:   {Info.SystemIdentifier}{Environment.NewLine}" +
                $"Display Identifier:   {Info.DisplayIdentifier}{Environment.NewLine}" +
                $"Model:   {Info.Model}{Environment.NewLine}" +
                $"Version:   {Info.Version}{Environment.NewLine}" +
                $"Plugin Type:   {Info.PluginType}{Environment.NewLine}" +
                $"Device System Identifier:   {Info.DeviceSystemIdentifier}{Environment.NewLine}" +
                $"Connection String:   {Info.ConnectionString}{Environment.NewLine}" +
                $"Service Identifier:   {Info.ServiceIdentifier}{Environment.NewLine}" +
                $"Device State:   {Info.DeviceState}{Environment.NewLine}";
        }

        #region Private

        /// <summary>
        /// Maps each listed state to its localized resource. Any value outside the seven cases
        /// falls through to the same text as None.
        /// </summary>
        private string DeviceStateString
        {
            get
            {
                switch (Info.DeviceState)
                {
                    case UdDeviceState.Control:
                        return Resources.ControlState;
                    case UdDeviceState.None:
                        return Resources.NoneState;
                    case UdDeviceState.Offline:
                        return Resources.OfflineState;
                    case UdDeviceState.Online:
                        return Resources.OnlineState;
                    case UdDeviceState.ReadingLog:
                        return Resources.ReadingLogState;
                    case UdDeviceState.Synchronizing:
                        return Resources.SynchronizingState;
                    case UdDeviceState.Diagnosing:
                        return Resources.DiagnosingState;
                }

                return Resources.NoneState;
            }
        }

        internal string StatusString
        {
            get
            {
                var status = DeviceStateString;
                // Progress of zero or less adds nothing. A positive value is appended only in the
                // reading-log, synchronizing and diagnosing states. So Progress 42 while
                // Synchronizing gives the synchronizing text followed by " - 42 %", while Progress
                // 42 while Online gives only the online text.
                if (Progress > 0)
                {
                    if (Info.DeviceState == UdDeviceState.ReadingLog || Info.DeviceState == UdDeviceState.Synchronizing ||
                        Info.DeviceState == UdDeviceState.Diagnosing)
                        status += $" - {Progress} %";
                }

                return status;
            }
        }

        #endregion
    }
}
