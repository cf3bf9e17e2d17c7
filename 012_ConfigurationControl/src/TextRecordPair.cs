/// <summary>
/// Configuration item holding a pair of texts
/// </summary>
internal sealed class TextRecordPair : ConfigItemBase
{
    /// <summary>
    /// Both texts start as null until set.
    /// </summary>
    private string firstText;
    private string secondText;

    /// <summary>
    /// Get the first text
    /// </summary>
    public string GetFirstText()
    {
        return firstText;
    }

    /// <summary>
    /// Set the first text
    /// </summary>
    public void SetFirstText(string value)
    {
        firstText = value;
    }

    /// <summary>
    /// Get the second text
    /// </summary>
    public string GetSecondText()
    {
        return secondText;
    }

    /// <summary>
    /// Set the second text
    /// </summary>
    public void SetSecondText(string value)
    {
        secondText = value;
    }
}
