/*
 * Declares two int-backed enums of protocol codes, with each member pinned to an explicit,
 * non-sequential number.
 */
using System.Windows.Forms;
using EvteTix.Config;
using ZalvaRel;
using ZalvaRel.Configuration;

namespace EvteTix.ConfigurationControl.AccountEditor
{
    internal enum ProtocolCIDTypes : int
    {
        CID = 1, SMS_CID = 14, OH_CID = 9, VIDEO_CID = 23
    }

    internal enum ProtocolVDSTypes : int
    {
        VDS = 22, NVDS = 36
    }
}
