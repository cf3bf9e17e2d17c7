// The accessors RegionNAC.RegionItem's other half calls (its constructor, ToString and the form's selection), written from those calls.
namespace ZENBEZA.ConfigurationControl.DGP.EUDC
{
	public partial class RegionNAC
	{
		private sealed partial class RegionItem
		{
			private void SetId(int value)
			{
				id = value;
			}

			internal int GetNac()
			{
				return nac;
			}

			private void SetNac(int value)
			{
				nac = value;
			}

			internal string GetName()
			{
				return name;
			}

			private void SetName(string value)
			{
				name = value;
			}
		}
	}
}
