/// <summary>
/// Outcome of checking a door-group matrix (DoorScheduleMatrix.ValidateCells), read by FunctionValidator's messages.
/// Written from its callers, in the form of EvteTix's TextRecordPair (012): the first value is the
/// door group, the second the door.
/// </summary>
internal sealed class ValidationResult
{
    private bool allGood;
    private string firstValue;
    private string secondValue;
    private ConflictKind? conflictKind;
    private AccessRecord conflictRecord;

    public void SetAllGood(bool value)
    {
        allGood = value;
    }

    public bool CanProceed()
    {
        return allGood;
    }

    public void SetDoorgroupName(string value)
    {
        firstValue = value;
    }

    public void SetDoorName(string value)
    {
        secondValue = value;
    }

    public string GetFirstValue()
    {
        return firstValue;
    }

    public string GetSecondValue()
    {
        return secondValue;
    }

    public void SetType(ConflictKind value)
    {
        conflictKind = value;
    }

    public ConflictKind? GetConflictKind()
    {
        return conflictKind;
    }

    public void SetScheduleEntity(AccessRecord value)
    {
        conflictRecord = value;
    }

    public AccessRecord GetConflictRecord()
    {
        return conflictRecord;
    }
}

/// <summary>
/// Why a check refuses. A cell taken by one other schedule is a record conflict (its message names
/// that schedule), one taken by several an address conflict (door group and door only).
/// </summary>
internal enum ConflictKind
{
    RecordConflict,
    AddressConflict,
    DuplicateFunction,
    UnsupportedFunction,
    SchedulesSingle = RecordConflict,
    SchedulesMultiple = AddressConflict
}
