// Written from their caller (OperationDialog2, the service command queue window): its texts, looked up
// by key in the family's text table (CultureResources, which gives the key itself when it has no text;
// the table holds one culture, so a panel language reads the same table), the panel's language codes,
// and the queue's rows.
using System.Globalization;
using System.Windows.Forms;
using ZENBEZA.Config;

internal static class Resources
{
    internal static string Get(string key) => CultureResources.GetString(key);

    internal static string Get(string key, Language language) => CultureResources.GetString(key);

    /// <summary>
    /// Formats a text with its arguments.
    /// </summary>
    internal static string Localize(this string format, params object[] args) => string.Format(CultureInfo.CurrentCulture, format, args);
}

/// <summary>
/// A panel's display language, by the code the control sends.
/// </summary>
internal enum Language : short
{
    Default = 0,
}

internal static class ControlCommandService
{
    /// <summary>
    /// One queued service command as a row; the row's tag is the command the queue sends back.
    /// </summary>
    internal static ListViewItem GetListViewItem(object command) => new ListViewItem(command == null ? string.Empty : command.ToString()) { Tag = command };
}
