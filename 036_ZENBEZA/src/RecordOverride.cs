using System.Collections;

/// <summary>
/// Outcome of FunctionValidator's duplicate and conflict checks: whether the function may be saved and,
/// where not, which kind of conflict, the conflicting record, its device id and flags, and the door group and door
/// names its messages show. Written from its callers in FunctionValidator.cs, in the form of the calendar's ValidationResult.
/// </summary>
internal sealed class RecordOverride
{
    private bool canProceed;
    private ConflictKind? conflictKind;
    private int? recordId;
    private BitArray flags;
    private AccessRecord conflictRecord;
    private string firstValue;
    private string secondValue;

    public void SetCanProceed(bool value)
    {
        canProceed = value;
    }

    public bool CanProceed()
    {
        return canProceed;
    }

    /// <summary>
    /// FunctionSettingsForm's check before it saves: the function may be saved (no duplicate or conflict found).
    /// </summary>
    public bool IsValid()
    {
        return canProceed;
    }

    public void SetConflictKind(ConflictKind value)
    {
        conflictKind = value;
    }

    public ConflictKind? GetConflictKind()
    {
        return conflictKind;
    }

    public void SetRecordId(int? value)
    {
        recordId = value;
    }

    public int? GetRecordId()
    {
        return recordId;
    }

    public void SetFlags(BitArray value)
    {
        flags = value;
    }

    public BitArray GetFlags()
    {
        return flags;
    }

    public void SetConflictRecord(AccessRecord value)
    {
        conflictRecord = value;
    }

    public AccessRecord GetConflictRecord()
    {
        return conflictRecord;
    }

    public string GetFirstValue()
    {
        return firstValue;
    }

    public string GetSecondValue()
    {
        return secondValue;
    }
}
