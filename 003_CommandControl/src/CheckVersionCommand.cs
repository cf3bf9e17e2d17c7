using System.Collections.Generic;
using System.Windows.Forms;
using BraleNix.Utilities;

/// <summary>
/// The version check of a CDC controller: the message id its completed reply carries.
/// </summary>
internal static class CheckVersionCommand
{
    internal const string GetStatusCompleteMessageID = "GetStatusComplete";
}
