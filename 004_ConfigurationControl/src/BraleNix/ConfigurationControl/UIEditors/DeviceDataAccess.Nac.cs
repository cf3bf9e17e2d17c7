// Written: the DeviceDataAccess member UIDCNACLocationEditorWithOnboard calls for the
// text of a notification-output location (FormatLocation), in the bus.address.device form SYTELOR 022's ValueTranslator gives.
using System.Data;
using System.Globalization;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal static partial class DeviceDataAccess
{
    /// <summary>
    /// A location's three cells joined with dots, e.g. "2.5.1"; an empty cell stays empty.
    /// </summary>
    internal static string FormatLocation(object first, object second, object third)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", first, second, third);
    }
}
