/*
 * Reshapes the provider's last log rows into the tuples that IFailureLogReader exposes, casting
 * the third item to SessionType.
 */
using System;
using System.Collections.Generic;
using RalroLin.Api;

/// <summary>
/// Reads the failure log events recorded in the database.
/// </summary>
internal sealed partial class FailureLogReader : IFailureLogReader
{
    /// <inheritdoc />
    IEnumerable<Tuple<long, DateTime, SessionType, string>> IFailureLogReader.GetLastLogs(int maxCount)
    {
        // This is an iterator, so the provider is not queried until the caller starts enumerating.
        foreach (var log in this.provider.GetLastLogs(maxCount))
        {
            // An enum cast does not check range, so a number with no SessionType member passes
            // through unchanged.
            yield return new Tuple<long, DateTime, SessionType, string>(log.Item1, log.Item2, (SessionType)log.Item3, log.Item4);
        }
    }
}
