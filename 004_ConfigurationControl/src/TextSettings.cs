/// <summary>Settings holding two texts</summary>
internal sealed class TextSettings : SettingsBase
{
    /// <summary>
    /// Both texts are null until set; the getters and setters store and return them with no checks.
    /// </summary>
    private string firstText;
    private string secondText;

    public string GetFirstText()
    {
        return firstText;
    }

    public void SetFirstText(string pText)
    {
        firstText = pText;
    }

    public string GetSecondText()
    {
        return secondText;
    }

    public void SetSecondText(string pText)
    {
        secondText = pText;
    }
}
