/*
 * Holds bit flags that can be combined, e.g. ShowAll | AlterProcedureAsBlock is 5.
 */
using System;

namespace UdPluginApi.Data
{
    [Flags]
    public enum UdComparisonFlags
    {
        None = 0,
        ShowAll = 1,
        ShowNothing = 2,
        AlterProcedureAsBlock = 4,
        // Classic (029)
        NONE = None
    }
}
