/*
 * Exposes three fixed GUIDs only through explicit IExternalGuids members, so callers must go
 * through that interface. Each value is parsed once in the constructor and never changes
 * afterwards.
 */
using System;

internal sealed class ExternalGuidProvider : ZENBEZA.Utilities.IExternalGuids
{
    private readonly Guid pluginGuid;

    private readonly Guid activateEditorGuid;

    private readonly Guid findDevicesBySerialNoGuid;

    Guid ZENBEZA.Utilities.IExternalGuids.CDC4Plugin => pluginGuid;
    Guid ZENBEZA.Utilities.IExternalGuids.CDC4Plugin_ActivateEditor => activateEditorGuid;
    Guid ZENBEZA.Utilities.IExternalGuids.CDC4Plugin_FindDevicesBySerialNo => findDevicesBySerialNoGuid;

    public ExternalGuidProvider()
    {
        // The Guid string constructor throws FormatException on malformed text.
        pluginGuid = new Guid("A9417605-C8FC-44BD-811F-D3EF4F78B02E");
        activateEditorGuid = new Guid("BA7C0BC7-3D22-4748-A244-BC0289D76E70");
        findDevicesBySerialNoGuid = new Guid("ace8316b-c9b8-4c7b-8fad-19a0a3b49c64");
    }
}
