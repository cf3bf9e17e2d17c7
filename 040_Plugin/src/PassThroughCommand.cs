/// <summary>
/// Defines internal command 3141, which passes its extra arguments unchanged to the context's
/// pass-through operation. It is never retried and has no argument hint.
/// </summary>
internal sealed class PassThroughCommand : CommandBase
{
    public override int Identifier => 3141;

    internal override bool IsRetryable() => false;

    internal override string GetArgumentHint() => null;

    internal override void Execute(CommandContext context, params object[] external)
    {
        context.PassThroughOperation(external);
    }

    protected override CommandCategory GetCategory()
    {
        return CommandCategory.Internal;
    }
}
