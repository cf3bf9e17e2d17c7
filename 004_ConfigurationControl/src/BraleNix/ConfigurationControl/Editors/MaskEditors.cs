// Written: the bit pickers of AtsDeviceConfigurator's editor map (a checked list of the bits of a number).

/// <summary>Checks the bits of a mask.</summary>
internal sealed class BitMaskEditor : BitMaskEditorBase
{
}

/// <summary>Checks flags kept as bits.</summary>
internal sealed class BitFlagsEditor : BitMaskEditorBase
{
}

/// <summary>Checks the selected bits of a number.</summary>
internal sealed class BitSelectionEditor : BitMaskEditorBase
{
}

/// <summary>Checks devices kept as a bit mask.</summary>
internal sealed class DeviceMaskEditor : BitMaskEditorBase
{
}

/// <summary>Checks slots kept as a bit mask.</summary>
internal sealed class SlotMaskEditor : BitMaskEditorBase
{
}

/// <summary>Checks the rights of a user, one bit a right.</summary>
internal sealed class UserRightsEditor : BitMaskEditorBase
{
}
