/*
 * Pairs an integer id with a display label; ToString returns the label, so list controls show it.
 */
using SYTELOR.Utilities;

sealed class LabeledId
{
    private readonly int id;
    private readonly string label;

    public LabeledId(int id, string label)
    {
        this.id = id;
        this.label = label;
    }

    public int GetId()
    {
        return this.id;
    }

    public override string ToString()
    {
        return this.label;
    }
}
