namespace IXRIREL.Utilities
{
	/// <summary>
	/// Details of an item (name, id, index)
	/// </summary>
	public class LocationItemData
	{
		private int id;
		private int index;
		private string name;

		/// <summary>
        /// Initializes a new instance of the <see cref="LocationItemData"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="index">The index.</param>
        /// <param name="name">The name.</param>
		public LocationItemData(int id, int index, string name)
		{
			this.Id = id;
			this.Index = index;
			this.Name = name;
		}

		/// <summary>
		/// Gets or sets the object id.
		/// </summary>
		/// <value>The id.</value>
		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// Gets or sets the index of the object.
		/// </summary>
		/// <value>The index.</value>
		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// An index of zero or below shows only the name; otherwise it is shown as "index:
			// name", for example "3: Hall".
			if (Index <= 0)
				return Name;
			return string.Format("{0}: {1}", Index, Name);
		}
	}
}
