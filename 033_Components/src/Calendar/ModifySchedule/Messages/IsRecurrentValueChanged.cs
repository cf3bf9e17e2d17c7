/*
 * Message object carrying a schedule's new recurrent flag, fixed at construction.
 */
namespace Components.Calendar.ModifySchedule.Messages
{
    public sealed class IsRecurrentValueChanged
    {
        public IsRecurrentValueChanged(bool isRecurrent)
        {
            this.IsRecurrent = isRecurrent;
        }

        public bool IsRecurrent { get; private set; }
    }
}
