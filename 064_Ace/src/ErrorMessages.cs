/// <summary>
/// Error texts of the channels.
/// </summary>
internal static class ErrorMessages
{
    internal static string CloseWithoutOpen()
    {
        return "The channel is not open.";
    }

    internal static string CanNotReOpen()
    {
        return "The channel is already open.";
    }

    internal static string CommandCanNotBeSentDataMode()
    {
        return "Only the hang-up command can be sent in data mode.";
    }

    internal static string EndOfStream()
    {
        return "The remote end closed the connection.";
    }

    internal static string InvalidArgument()
    {
        return "Invalid argument.";
    }

    internal static string NotConnected()
    {
        return "The channel is not connected.";
    }
}
