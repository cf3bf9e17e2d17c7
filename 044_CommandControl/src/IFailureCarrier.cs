using System;

/// <summary>
/// Carries a failure.
/// </summary>
internal interface IFailureCarrier
{
    /// <summary>
    /// Returns the stored failure, or null if none is held.
    /// </summary>
    Exception GetException();

    /// <summary>
    /// Drops the stored failure so it is not reported again.
    /// </summary>
    void ClearException();
}
