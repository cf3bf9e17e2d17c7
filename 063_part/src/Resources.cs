/// <summary>
/// The string table of this assembly is not in the tree: each number stands for its hidden text.
/// </summary>
internal static class Resources
{
    internal static string GetString(int id)
    {
        return "#" + id;
    }

    internal static string gz(int id)
    {
        return "#" + id;
    }
}

/// <summary>
/// Error texts of the link driver.
/// </summary>
internal static class ExceptionMessages
{
    internal static string InvalidArgument()
    {
        return "Invalid argument.";
    }

    internal static string ListenerNotAdded()
    {
        return "The listener could not be added to the channel.";
    }

    internal static string ChannelAlreadySet()
    {
        return "A channel is already open.";
    }

    internal static string ChannelClosed()
    {
        return "The channel is closed.";
    }

    internal static string ValueNotSupported()
    {
        return "The value is not supported.";
    }

    internal static string InvalidMessage()
    {
        return "The message does not belong to this factory or has an invalid tag.";
    }

    internal static string InvalidTagId()
    {
        return "Invalid tag id.";
    }
}

internal static class ArgumentMessages
{
    internal static string PolynomialIsZero()
    {
        return "The polynomial must not be zero.";
    }
}
