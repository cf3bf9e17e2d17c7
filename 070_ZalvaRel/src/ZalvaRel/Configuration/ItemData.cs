namespace ZalvaRel.Configuration
{
	/// <summary>
	/// One choice of a list: its shown caption and its number, with the enum name of the number
	/// when the list has one.
	/// </summary>
	public class ItemData
	{
		public string caption;

		public int index;

		/// <summary>
		/// The name the number has in the definition's enum, or a description; may be null.
		/// </summary>
		public string defName;

		/// <summary>
		/// Set for items read from the panel's own lists rather than from the definition.
		/// </summary>
		public bool fromDevice;

		public ItemData(string caption, int index, bool fromDevice)
		{
			this.caption = caption;
			this.index = index;
			this.fromDevice = fromDevice;
		}

		public ItemData(string caption, int index, string defName)
		{
			this.caption = caption;
			this.index = index;
			this.defName = defName;
		}

		/// <summary>The number of the item.</summary>
		public int value => index;

		/// <summary>The number of the item.</summary>
		public int hid => index;

		public int Id => index;

		public int ItemValue => index;

		public string ItemName => caption;

		public string DisplayText => caption;

		/// <summary>The description: the enum name when there is one, else the caption.</summary>
		public string TDes => defName ?? caption;

		/// <summary>
		/// The caption; an item with a description shows as "number - description".
		/// </summary>
		public override string ToString()
		{
			return defName != null ? index + " - " + defName : caption;
		}
	}
}
