/*
 * Region message with no data, sent when the schedule's actions change.
 */
namespace Components.Calendar.ModifySchedule.Messages
{
    public class ActionsModified
    {
        public ActionsModified()
        {
        }
    }
}
