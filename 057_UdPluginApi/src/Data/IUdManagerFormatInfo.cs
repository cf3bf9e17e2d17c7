/*
 * Describes a manager file format: its identifying GUID, whether native, description, and filter.
 */
using System;

namespace UdPluginApi.Data
{
    public interface IUdManagerFormatInfo
    {
        Guid FormatIdentifier { get; }
        bool Native { get; }
        string Description { get; }
        string Filter { get; }
    }
}
