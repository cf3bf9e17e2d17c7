// The accessors TimeZoneNAC.TimeZoneItem's other half calls (its ToString and the form's selection), written from those calls.
namespace ZENBEZA.ConfigurationControl.DGP.EUDC
{
	public partial class TimeZoneNAC
	{
		private sealed partial class TimeZoneItem
		{
			internal int GetSchedule()
			{
				return schedule;
			}

			internal string GetName()
			{
				return name;
			}
		}
	}
}
