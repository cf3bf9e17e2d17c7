/*
 * Component initialized with a calendar event source, optionally read-only.
 */
namespace Components.Api.Infrastructure
{
    public interface ICalendarComponent
    {
        void Initialize(IMINETECCalendarEvent calendarEvent, bool readOnly);
    }
}
