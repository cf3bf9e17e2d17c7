/// <summary>
/// Refresh modes.
/// </summary>
internal enum RefreshMode
{
    /// <summary>
    /// Zero means no refresh.
    /// </summary>
    None = 0,
    Refresh = 1,
    Enabled = 2,
}
