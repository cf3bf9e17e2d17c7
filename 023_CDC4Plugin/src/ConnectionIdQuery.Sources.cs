/// <summary>
/// The two sources asked for a connection's name: each is a query of another plug-in run through
/// the host (plug-in and query identifiers in pairs).
/// </summary>
internal sealed partial class ConnectionIdQuery
{
    private string QueryFirstSource(string serializedName)
    {
        return RunQuery(firstQueryId, secondQueryId, serializedName);
    }

    private string QuerySecondSource(string serializedName)
    {
        return RunQuery(thirdQueryId, fourthQueryId, serializedName);
    }
}
