/// <summary>
/// DeviceMappingEditor's members its EditValue calls and its subclasses (DeviceDataLoader, DeviceLinkStore)
/// override: the text of the missing-data message and whether the mapping form is read-only.
/// </summary>
internal abstract partial class DeviceMappingEditor
{
    protected virtual string Title
    {
        get { return null; }
    }

    protected virtual string Subtitle
    {
        get { return null; }
    }

    protected virtual bool IsEditable
    {
        get { return true; }
    }

    protected virtual bool HasFunctionMapping
    {
        get { return false; }
    }

    /// <summary>
    /// The editor's own text (Title, else Subtitle) is the message shown when devices or records are missing.
    /// </summary>
    protected virtual string GetMissingDataMessage()
    {
        return Title ?? Subtitle;
    }

    /// <summary>
    /// A read-only editor opens the form with its rows locked.
    /// </summary>
    protected virtual bool AreUpdatesSuspended()
    {
        return !IsEditable;
    }
}
