// Joined from EvteTix 014 (PropertyReader.cs) into the IXRIREL family for PanelConnection's upload, panel-master synchronization and log upload.
using Ace;
using IXRIREL.Config;
using IXRIREL.Panel.Connection;

internal sealed class PropertyReader : IJobStep
{
    private readonly PanelConnection panel;
    private readonly string messageName;
    private readonly FieldIdTable fields;

    public PropertyReader(PanelConnection panel, string messageName, FieldIdTable fields) : base(1, CultureResources.GetString("ReadPanelPropertiesText"))
    {
        this.panel = panel;
        this.messageName = messageName;
        this.fields = fields;
    }

    internal override void Execute()
    {
        IMessage request = panel.CreateMessage(messageName);
        IMessage response = panel.EndSendRequest(panel.BeginSendRequest(request, null));
        foreach (string name in FieldIdTable.GetNames())
        {
            // Only fields whose status is the default value are read and registered; all others
            // are skipped.
            if (response.GetPropertyStatus(name, 0) == default(PropertyStatus))
            {
                int value = (int)response.GetProperty(name, 0, typeof(int));
                fields.Register(name, value);
            }
        }
    }
}
