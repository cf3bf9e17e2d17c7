namespace UdPluginApi.Data
{
    /// <summary>
    /// None is zero.
    /// </summary>
    public enum UdResourceDataType
    {
        None,
        CommandIcon,
        Image,
        // CDC4 (023) asks for its command icons by this name.
        Icon = CommandIcon
    }
}
