/// <summary>
/// Reads settings of a single slot: counts, limits, position, size, flags, label, timeout, capacity
/// and state checks. No parameter selects the slot.
/// </summary>
internal interface IPanelSettingsReader
{
    int GetSlotCount();
    int GetSlotLimit();
    int GetSlotIndex();
    int GetSlotOffset();
    int GetSlotSize();
    bool IsSlotEnabled();
    bool IsSlotLocked();
    int GetSlotFlags();
    bool IsSlotValid();
    string GetSlotLabel();
    int GetSlotTimeout();
    int GetSlotCapacity();
    bool IsSlotReadOnly();
    bool IsSlotHidden();
}
