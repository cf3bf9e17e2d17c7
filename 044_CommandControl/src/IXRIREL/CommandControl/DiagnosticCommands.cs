namespace IXRIREL.CommandControl
{
    /// <summary>
    /// The diagnostics options of the control definition that name a panel command, as the view
    /// names its own ("WalkTestModules", "DisplayPTPPortMenu"...). (Written from its caller; the
    /// class was not in the tree.)
    /// </summary>
    internal static class DiagnosticCommands
    {
        /// <summary>
        /// The option of panels that run the Wi-Fi inverted walk test (the report's section).
        /// </summary>
        internal static string GetWiFiInvertedWalkTestCommand()
        {
            return "WiFiInvertedWalkTest";
        }
    }
}
