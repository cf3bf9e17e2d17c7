namespace EvteTix.Utilities.common
{
    /// <summary>
    /// Bits in PEB`s mask byte
    /// </summary>
    public enum PEBAlarmTypes
    {
        /// <summary>
        /// Members count up from 1 by one each time, so BA is 1 and NR is 13.
        /// </summary>
        BA = 1,
        TA,
        FAULT,
        FA,
        PA,
        MA,
        OD1,
        OD2,
        WT,
        TC,
        DL,
        SMS,
        NR
    };
}
