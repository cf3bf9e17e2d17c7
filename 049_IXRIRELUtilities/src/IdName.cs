using System;

namespace IXRIREL.Utilities
{
	/// <summary>
	/// Id and name container
	/// </summary>
	[Serializable]
	public class IdName
	{
		/// <summary>
		/// Construtor
		/// </summary>
		public IdName()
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
		public string Name { get; set; }
	}
}
