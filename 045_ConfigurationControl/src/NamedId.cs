/// <summary>
/// Pairs an integer id with a name; ToString returns the name and GetId the id.
/// </summary>
internal struct NamedId
{
    private int id;

    private string name;

    internal NamedId(int id, string name)
    {
        this.id = id;
        this.name = name;
    }

    public int GetId()
    {
        return id;
    }

    public override string ToString()
    {
        return name;
    }
}
