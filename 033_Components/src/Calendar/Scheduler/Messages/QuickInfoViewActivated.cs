namespace Components.Calendar.Scheduler.Messages
{
    internal sealed class QuickInfoViewActivated
    {
    }
}
