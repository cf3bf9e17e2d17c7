/*
 * Bit flags for compatibility check results; each value owns one bit, so values combine with
 * bitwise OR.
 */
using System;

namespace BraleNixAVDSPlugin.CheckCompatibility 
{
    [Flags]
    public enum CompatibilityCheckReportElement
    {
        /// <summary>
        /// Zero sets no bits.
        /// </summary>
        None                = 0b_0000000000000000,
        VdSTypeA            = 0b_0000000000000001,
        VdSTypeBc           = 0b_0000000000000010
    }


}
