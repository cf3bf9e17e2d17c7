/// <summary>
/// Mutable value pair tying an integer key to a display label.
/// </summary>
internal struct KeyLabelPair
{
    public int Key;
    public string Label;

    public KeyLabelPair(int key, string label)
    {
        Key = key;
        Label = label;
    }
}//end KeyLabelPair
