/*
 * Receives progress reports. Start takes a description and a completion command id, Progress takes
 * a percent and a message, and Warn takes a message with an exception. Finish and Cancel take
 * nothing.
 */
using System;

#pragma warning disable S4136 // Method overloads should be grouped together

namespace UdPluginApi.Utilities
{
    /// <summary>
    /// Interface for plugins reporting progress. 
    /// </summary>
    public interface IUdProgressIndicator
    {
        void Progress(int percent, string message);

        void Warn(string message, Exception exception);

        void Finish();
        
        void Start(string description, int completeCommandIdentifier);

        void Cancel();
    }
}
