/*
 * Describes the state of a running device operation: whether it is active or canceled, its name,
 * progress, message, error state and completion command. The ProgressState enum gives the
 * operation's phase.
 */
using System;
using UdPluginApi.Events;

namespace UdPluginApi.Data
{
    public interface IUdProgressData
    {
        bool Active { get; }
        bool Canceled { get; }
        bool Exceptions { get; set; }
        string Name { get; set; }
        int Progress { get; set; }
        string Message { get; set; }
        int DeviceIdentifier { get; }
        UdProgressError ErrorState { get; set; }
        int CompleteCommandIdentifier { get; set; }
        ProgressState State {get;set;}
    }
    /// <summary>
    /// Aliases share numbers: Started equals Active (1), Inactive and Unknown equal None (0),
    /// Completed equals Finished (3).
    /// </summary>
    public enum ProgressState
    {
        None,
        Active,
        Canceled,
        Finished,
        // EvteTix (010).
        Started = Active,
        Inactive = None,
        // IXRIREL (001).
        Unknown = None,
        Completed = Finished
    }
}
