using ZalvaRel;

/// <summary>
/// Provides external read-only access to the location of the help file
/// </summary>
internal sealed class HelpFileProvider : INameProvider
{
    /// <summary>
    /// The help location is resolved from this fixed relative path when the provider is created.
    /// </summary>
    private readonly UdHelp _help = new UdHelp(@"help\ceCFG.cnt");

    string INameProvider.GetName()
    {
        return _help.Location;
    }
}
