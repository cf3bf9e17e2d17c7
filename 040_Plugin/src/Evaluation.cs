using ZENBEZA.Config;

/// <summary>
/// Constants of the connection settings (ConnectionSettings) and the manager format
/// (ManagerFormatInfo), written from their uses: lines are split and joined on '\n', the lists
/// are the characters a field may not hold, the token and PIN slots start empty.
/// The manager format's GUID is not in the tree (like the native format's, a hidden string), so
/// reading the format's identifier fails.
/// </summary>
internal static class Evaluation
{
    internal const char ReaderNewLine = '\n';

    internal const string ReaderSeparator = "\n";

    internal const string ReaderValidServerNameCharList = "\n\r\t";

    internal const string ReaderValidAccountIDCharList = "\n\r\t ";

    internal const string ReaderIpV4RegexPattern = @"^(25[0-5]|2[0-4]\d|1?\d?\d)(\.(25[0-5]|2[0-4]\d|1?\d?\d)){3}$";

    internal const string InetDefaultServerName = "";

    internal const string ManagerFormatIdentifier = "#";

    internal static string ReaderInvalidParameter => CultureResources.GetString("ReaderInvalidParameter");
}
