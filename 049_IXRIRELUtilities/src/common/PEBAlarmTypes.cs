/*
 * Alarm type codes numbered 1 to 13; no member has the value 0.
 */
namespace IXRIREL.Utilities.common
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
    }
}
