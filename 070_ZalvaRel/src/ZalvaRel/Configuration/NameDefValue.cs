/*
 * Pairs a property name with its default value: both can be read publicly, but are set only inside
 * this assembly.
 */
using ZalvaRel;

namespace ZalvaRel.Configuration
{
	public struct NameDefValue
	{
		private string pName;
		private object pDefValue;

		public string Name { get { return(pName); } }
		internal void SetName(string propName) { pName = propName; }

		public object DefValue { get { return(pDefValue); } }
		internal void SetDefValue(object propDefVal) { pDefValue = propDefVal; }

	}
}
