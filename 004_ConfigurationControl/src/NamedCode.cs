/// <summary>
/// Pairs an integer code with a text label; ToString returns the label, so bound lists show the
/// text.
/// </summary>
sealed internal class NamedCode 
{
    public override string ToString()
    {
        return GetLabel();
    }

    private string myText;

    public string GetLabel()
    {
        return myText;
    }

    public void SetLabel(string value)
    {
        myText = value;
    }

    private int myValue;

    public int GetCode()
    {
        return myValue;
    }

    public void SetCode(int value)
    {
        myValue = value;
    }

    /// <summary>
    /// Neither setter checks its value.
    /// </summary>
    public NamedCode(int value, string text) {
        SetLabel(text);
        SetCode(value);
    }
}
