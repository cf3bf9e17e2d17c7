/// <summary>
/// Defines command 3140 in the Events category. It is always executable, has no description, and
/// calls context.ReceiveEventData while ignoring its arguments.
/// </summary>
internal sealed class PlainCommand : CommandBase
{
    public override int Identifier
    {
        get { return 3140; }
    }

    internal override bool CanExecute()
    {
        return true;
    }

    internal override string GetDescription()
    {
        return null;
    }

    internal override void Execute(CommandContext context, params object[] args)
    {
        context.ReceiveEventData();
    }

    protected override CommandCategory GetGroup()
    {
        return CommandCategory.Events;
    }
}
