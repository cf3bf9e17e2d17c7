/// <summary>
/// Declares sequence and cursor contracts: a sequence hands out a cursor that is advanced with
/// MoveNext, read with GetCurrent and rewound with Reset, and the typed pair extends the untyped
/// one and adds Update. Delegate signatures, a bit-flag permission set and a record change status
/// enum sit alongside.
/// </summary>
internal interface IItemSequence {
    IItemCursor GetCursor();
}

internal interface IGenericSequence<T0> :
    IItemSequence {
    IGenericCursor<T0> GetEnumerator();
}

internal interface IUpdatable {
    void Update();
}

internal interface IItemCursor {
    bool MoveNext();

    object GetCurrent();

    void Reset();
}

internal interface IGenericCursor<T0> :
    IItemCursor,
    IUpdatable {
    /// <summary>
    /// This typed GetCurrent hides the object-returning one from IItemCursor, so an implementer
    /// must supply both.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    new T0 GetCurrent();
}

internal delegate void Callback();

internal delegate void ChangeHandler(object sender, db args);

internal delegate IXRIREL.Utilities.IPanelControl ControlFactory(
    ControlPort port,
    int[] values);

internal delegate object ValueProvider();

[System.Flags]
internal enum PermissionFlags {
    None = 0,
    Upload = 1,
    Download = 2,
    LogRead = 4,
    Control = 8,
    Diagnostics = 16,
    Monitor = 32,
    /// <summary>
    /// Composite values are bitwise ORs: Programming is 1|2 = 3 and CommandAndControl is 1|8 = 9.
    /// </summary>
    Programming = Upload | Download,
    CommandAndControl = Upload | Control,
    SkipChangeEncryption = 128,
}

internal interface IActionDecorator {

    System.Action Wrap(System.Action action);
    System.Action Unwrap(System.Action action);
}

namespace IXRIREL.Panel.Connection.Synchronization {
    #region Types

    /// <summary>
    /// This enum type defines the different codes that define how a <see cref="P:IXRIREL.Panel.Connection.Synchronization.ConfigRecord.ChangedStatus"/> combines
    /// versions from <see cref="T:IXRIREL.Panel.Connection.Synchronization.RecordType.Database"/> and <see cref="T:IXRIREL.Panel.Connection.Synchronization.RecordType.PanelData"/>
    /// of a given record.
    /// </summary>
    public enum RecordChangedStatus {
        Normal,
        Database,
        Panel,
        Both
    }

    #endregion
}
