/// <summary>
/// The device's command handlers, as PanelDevicePlugin implements them: PanelCommands runs a command
/// by calling one of these. (Written from PanelDevicePlugin's members; the interface was not in the
/// tree.)
/// </summary>
internal interface ILogSink
{
    /// <summary>Shows the configuration editor.</summary>
    void Append();

    /// <summary>Shows the event log.</summary>
    void Insert();

    /// <summary>Writes the synchronisation report.</summary>
    void Remove();

    /// <summary>Reads the panel into the database.</summary>
    void Send();

    /// <summary>Writes the database to the panel, with or without the users.</summary>
    void Append(bool withUsers);

    /// <summary>Synchronises with the panel as master.</summary>
    void Update();

    /// <summary>Synchronises with the database as master, with or without the users.</summary>
    void Insert(bool withUsers);

    /// <summary>Reads the panel data without the user accounts.</summary>
    void Submit();

    /// <summary>Edits the master encryption keys and sends them to the panel.</summary>
    void Reset();

    /// <summary>Sends the custom identifier to the panel.</summary>
    void Append(string customIdentifier);

    /// <summary>Edits the master encryption keys of the connection.</summary>
    void Flush();

    /// <summary>Writes the panel's XML report and opens it.</summary>
    void Start2();

    /// <summary>Writes the synchronisation report in the background.</summary>
    void Commit2();

    /// <summary>Runs a report command.</summary>
    void Append(object[] parameters);

    /// <summary>Sends the user template report.</summary>
    void Print();

    /// <summary>Arms all areas.</summary>
    void Insert(object[] parameters);

    /// <summary>Arms all areas with their zones.</summary>
    void Remove(object[] parameters);

    /// <summary>Disarms all areas.</summary>
    void Send(object[] parameters);

    /// <summary>Commits an automatic restore point.</summary>
    void Update(object[] parameters);

    /// <summary>Compares with, or deletes, the restore point.</summary>
    void Submit(object[] parameters);
}
