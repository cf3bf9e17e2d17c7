/// <summary>
/// Holds a label and an integer index behind get and set methods; ToString returns the label, which
/// list controls display.
/// </summary>
internal sealed class ListItem
{
	private string label;

	private int index;

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
	}

	public int GetIndex()
	{
		return index;
	}

	public void SetIndex(int value)
	{
		index = value;
	}

	public override string ToString()
	{
		return GetLabel();
	}
}
