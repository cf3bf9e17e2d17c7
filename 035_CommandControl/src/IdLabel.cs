/// <summary>
/// Pairs an integer id with display text, which ToString returns.
/// </summary>
sealed class IdLabel
{
    private int id;
    private string text;

    public IdLabel(int id, string text)
    {
        this.id = id;
        this.text = text;
    }

    public int GetId()
    {
        return id;
    }

    public override string ToString()
    {
        return text;
    }
}
