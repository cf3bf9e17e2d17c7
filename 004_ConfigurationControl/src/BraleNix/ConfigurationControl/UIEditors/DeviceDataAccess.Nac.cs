// Written: DeviceDataAccess's two amf overloads UIDCNACLocationEditorWithOnboard calls (the TypeMaker of a DGP class, and the
// text of a notification-output location, in the bus.address.device form SYTELOR 022's ValueTranslator gives).
using System.Data;
using System.Globalization;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal static partial class DeviceDataAccess
{
    /// <summary>
    /// The TypeMaker of a DGP class, as GetTypeMaker gives it (null for a class with no extra definitions).
    /// </summary>
    internal static TypeMaker amf(IDbConnection connection, IUdFailureLog log, int panelId, DgpClassCode classCode)
    {
        return GetTypeMaker(connection, log, panelId, classCode);
    }

    /// <summary>
    /// A location's three cells joined with dots, e.g. "2.5.1"; an empty cell stays empty.
    /// </summary>
    internal static string amf(object first, object second, object third)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", first, second, third);
    }
}
