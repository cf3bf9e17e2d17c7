using ZENBEZA.Config;

namespace ZENBEZA.CommandControl.CDC
{
    /// <summary>
    /// The CDC view's SQL, read as the family reads its other SQL texts, by name from its culture
    /// resources (CultureResources; 036's zone table query is read the same way): that resource file
    /// is in no part, so the query is its own name and the job stops there. Written from its caller
    /// (CDCCommandControlView.RequestServiceToGetVersion).
    /// </summary>
    internal static class CDCConstants
    {
        internal static string QueryGetMADCustomerCode => CultureResources.GetString("QueryGetMADCustomerCode");
    }

    /// <summary>
    /// The operations the CDC view asks the device service for (its version request).
    /// </summary>
    internal enum DeviceOperationType
    {
        None = 0,
        RequestService,
    }
}
