namespace UdPluginApi.Data
{
    /// <summary>
    /// None is zero.
    /// </summary>
    public enum UdResourceDataType
    {
        None,
        CommandIcon,
        Image
    }
}
