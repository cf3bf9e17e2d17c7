// Joined from EvteTix 012 (LabeledId.cs): the combo-box entries of the DGP sensor forms.
/// <summary>
/// Pairs an id with the text returned by ToString, which is used as the display label.
/// </summary>
internal struct LabeledId
{
    private int id;
    private string label;

    internal LabeledId(int id, string label)
    {
        this.id = id;
        this.label = label;
    }

    public int GetId()
    {
        return id;
    }

    public override string ToString()
    {
        return label;
    }
}
