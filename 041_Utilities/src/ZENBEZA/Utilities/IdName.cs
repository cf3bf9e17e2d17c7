/*
 * Serializable pair of an integer Id and a settable Name, with a parameterless constructor.
 */
using System;

namespace ZENBEZA.Utilities
{
	[Serializable]
	public class IdName {
		public IdName() {
		}

		public int Id { get; set; }

		public string Name { get; set; }
	}
}
