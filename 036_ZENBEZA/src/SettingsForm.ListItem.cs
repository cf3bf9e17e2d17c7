// Written from its callers in SettingsForm.cs: the accessors of SettingsForm's card definition (ListItem's other part).
internal sealed partial class SettingsForm
{
	private sealed partial class ListItem
	{
		public string GetName()
		{
			return name;
		}

		private void SetName(string value)
		{
			name = value;
		}

		public int GetStartIndex()
		{
			return startIndex;
		}

		private void SetStartIndex(int value)
		{
			startIndex = value;
		}

		public int GetCardCount()
		{
			return cardCount;
		}

		private void SetCardCount(int value)
		{
			cardCount = value;
		}
	}
}
