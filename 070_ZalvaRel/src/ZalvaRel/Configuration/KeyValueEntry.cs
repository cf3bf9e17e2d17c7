namespace ZalvaRel.Configuration
{
	/// <summary>
	/// A numbered text value of a configuration table.
	/// </summary>
	public class KeyValueEntry
	{
		public KeyValueEntry(int id, string text)
		{
			Id = id;
			Text = text;
		}

		public int Id { get; }

		public string Text { get; }

		/// <summary>The number of the entry.</summary>
		public int avy => Id;

		/// <summary>The text of the entry.</summary>
		public string avz => Text;
	}
}
