/*
 * Two states, None and Applied, recording whether filtering is in effect.
 */
namespace CommunicationMonitor
{
    internal enum FilterType
    {
        None,
        Applied,
    }
}
