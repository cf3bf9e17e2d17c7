using System;

namespace IXRIREL.Utilities
{
	/// <summary>
	/// Location data container
	/// </summary>
	[Serializable]
	public class LocationData
	{
		/// <summary>
		/// Construtor
		/// </summary>
		public LocationData()
		{
		}

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>The id.</value>
		public int Id { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[NonSerialized]
		private string name;
		/// <summary>
		/// The backing field is [NonSerialized], so after binary deserialization Name is null while
		/// Id and the Min/Max values survive.
		/// </summary>
		public string Name
		{
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
		}

		/// <summary>
		/// Gets or sets the min.
		/// </summary>
		/// <value>The min.</value>
		public int Min { get; set; }

		/// <summary>
		/// Gets or sets the max.
		/// </summary>
		/// <value>The max.</value>
		public int Max { get; set; }

		/// <summary>
		/// Gets or sets the min index 2.
		/// </summary>
		/// <value>The min 2.</value>
		public int Min2 { get; set; }

		/// <summary>
		/// Gets or sets the max index 2.
		/// </summary>
		/// <value>The max 2.</value>
		public int Max2 { get; set; }
	}
}
