/*
 * PEB alarm type codes numbered 1 to 13, with no member at 0.
 */
namespace ZENBEZA.Utilities.common
{
	public enum PEBAlarmTypes
	{
		BA = 1,
		TA = 2,
		FAULT = 3,
		FA = 4,
		PA = 5,
		MA = 6,
		OD1 = 7,
		OD2 = 8,
		WT = 9,
		TC = 10,
		DL = 11,
		SMS = 12,
		NR = 13
	};
}
