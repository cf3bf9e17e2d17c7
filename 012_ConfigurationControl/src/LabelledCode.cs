/// <summary>
/// Pairs an integer code with a text label; ToString returns the label, so a list control holding
/// these objects displays the label while the code stays retrievable.
/// </summary>
internal sealed class LabelledCode
{
    string wText;
    int wValue;

    public LabelledCode(int itemValue, string itemText)
    {
        SetLabel(itemText);
        SetCode(itemValue);
    }

    public string GetLabel()
    {
        return this.wText;
    }

    public void SetLabel(string value)
    {
        this.wText = value;
    }

    public int GetCode()
    {
        return this.wValue;
    }

    public void SetCode(int value)
    {
        this.wValue = value;
    }

    public override string ToString()
    {
        return GetLabel();
    }

}
