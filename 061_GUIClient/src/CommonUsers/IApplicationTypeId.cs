namespace GUIClient.CommonUsers
{
    /// <summary>
    /// The plug-in identifier under which the application itself keeps its common user data.
    /// </summary>
    internal interface IApplicationTypeId
    {
        int Value { get; }
    }
}
