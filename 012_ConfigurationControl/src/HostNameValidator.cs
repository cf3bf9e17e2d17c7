using System;
using ZalvaRel.Configuration;
using EvteTix.Config;
using System.Windows.Forms;

/// <summary>
/// Validates host names of at most 32 characters; an empty value is accepted
/// </summary>
internal sealed class HostNameValidator : ZalvaRel.Configuration.StringConverterValidate
{
    public override bool Validate(PropBag o, string v)
    {
        // The length limit is checked first, so an over-long name fails before the host-name
        // check. Empty is accepted as "not set".
        if (v.Length > 32)
            return false;
        else if (v.Length == 0)
            return true;
        else if (System.Uri.CheckHostName(v) == UriHostNameType.Unknown || System.Uri.CheckHostName(v) == UriHostNameType.IPv6)
            return false;
        else
            return true;
    }
}
