using Ace;
using ZENBEZA.Config;
using ZENBEZA.Panel.Connection;
using ZalvaRel.IoC;

/// <summary>
/// Reads a class from the panel and stores the integer value of each readable mapped property.
/// </summary>
sealed class PanelPropertySync : PanelTaskBase
{
    readonly PanelConnection _panelConnection;
    readonly string _classId;
    readonly IIndexedValues _assignSysId;

    /// <summary>
    /// Construct a new command.
    /// </summary>
    /// <param name="assignSysId">  Receives the value of each readable property. </param>
    public PanelPropertySync(PanelConnection panelConnection, string classId, IIndexedValues assignSysId)
        : base(1, CultureResources.GetString(@"$CrcHostingApp_DownloadingMessage___"))
    {
        // Keeps the connection, class id and target; nothing is sent until the task runs.
        _panelConnection = panelConnection;
        _classId = classId;
        _assignSysId = assignSysId;
    }

    #region PanelTaskBase overrides

    /// <summary>
    /// Sends one request for the class and waits for the reply synchronously by ending the begin
    /// call at once.
    /// </summary>
    internal override void ExecuteWorker()
    {
        // Build a request to read info from the class.

        IMessage message = _panelConnection.CreateMessage(_classId);

        // Transact the generic message.

        var result = _panelConnection.EndReceiveMessage(_panelConnection.BeginSendMessage(message, null));

        // The set of properties copied comes from the resolved lookup's keys, not from the reply.
        foreach (string prop in _panelConnection.Resolve<INamedIndexLookup>().GetKeys())
        {
            // Properties whose status is not Good are skipped, so their earlier values in the
            // target are left unchanged.
            if (result.GetPropertyStatus(prop, 0) != PropertyStatus.Good) continue;
            var sysId = (int)result.GetProperty(prop, 0, typeof(int));
            _assignSysId.SetValue(prop, sysId);
        }
    }
    #endregion
}
