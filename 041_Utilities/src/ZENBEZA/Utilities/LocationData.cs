/*
 * Serializable record of an Id, a Name and two Min/Max pairs. Its name field is [NonSerialized],
 * so Name comes back null after binary deserialization.
 */
using System;
using ZENBEZA.Config;

namespace ZENBEZA.Utilities
{
	[Serializable]
	public class LocationData {
		[NonSerialized]
		private string name;
		public LocationData() {
		}


		public int Id { get; set; }

		public string Name { get => name; set => name = value; }

		public int Min { get; set; }

		public int Max { get; set; }

        public int Min2 { get; set; }

        public int Max2 { get; set; }
    }
}
