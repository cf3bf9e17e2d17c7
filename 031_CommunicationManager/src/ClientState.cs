/// <summary>
/// Holds an endpoint pair and three integer values; no members here read or write them.
/// </summary>
internal sealed class ClientState
{
    private EndpointPair endpoints;
    private int primaryValue;
    private int secondaryValue;
    private int tertiaryValue;
}
