using System;

/// <summary>
/// The plug-in and query ids the configuration service asks, through the host's IUdQuery, for
/// function names and device attributes kept elsewhere. The ids are not in the tree: no running
/// plug-in has them, so the host's query fails there.
/// </summary>
internal static class DocumentationJsonLoad
{
    internal static readonly Guid hashCodeHelpFilePath = Guid.Empty;
    internal static readonly Guid jsonFunctionCodeHelpFilePath = Guid.Empty;
    internal static readonly Guid json4DeviceAttrHelpFilePath = Guid.Empty;
    internal static readonly Guid canModifyHelpFilePath = Guid.Empty;
}

/// <summary>
/// The same queries, asked of the community plug-in.
/// </summary>
internal static class CommunityDocumentationJsonLoad
{
    internal static readonly Guid communityHashCodeHelpFilePath = Guid.Empty;
    internal static readonly Guid jsonFunctionCodeHelpFilePath = Guid.Empty;
    internal static readonly Guid communityJsonDeviceAttrHelpFilePath = Guid.Empty;
    internal static readonly Guid communityCanModifyHelpFilePath = Guid.Empty;
}
