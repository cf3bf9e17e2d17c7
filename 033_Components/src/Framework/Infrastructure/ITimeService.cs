/*
 * Exposes the current day as a read-only value behind an interface.
 */
namespace Components.Framework.Infrastructure
{
    internal interface ITimeService
    {
        System.DateTime CurrentDay { get; }
    }
}
