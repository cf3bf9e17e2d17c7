/*
 * Writes a device status record to the database from a panel message. Acknowledgement does nothing
 * here. SaveStatusRecord builds one parameterized command whose text and parameter names come from
 * the resource lookup, binds the device id and each message property at index 0, and executes it.
 */
using Ace;
using Ace.Ats;
using System;
using System.Data;

internal sealed class PanelStatusWriter : DeviceDataTask
{
    /// <summary>
    /// SaveStatusRecord compares against this status to choose a fallback value.
    /// </summary>
    private const PropertyStatus UnavailableStatus = PropertyStatus.Disabled;

    internal PanelStatusWriter(DeviceContext context, AtsDgpDevice device, Action onCompleted, Action onFailed) : base(context, device, ResourceLookup.String(42281849), onCompleted, onFailed)
    {
    }

    /// <summary>
    /// Empty override, so an acknowledgement alone does no work in this class.
    /// </summary>
    protected internal override void OnAcknowledged(IMessage message)
    {
    }

    protected internal override void SaveStatusRecord(IMessage message)
    {
        // The using block disposes the command even when reading a property or executing the
        // command throws.
        using (IDbCommand command = CreateCommand())
        {
            command.CommandText = ResourceLookup.String(42281823);
            AddParameter(command, ResourceLookup.String(42278198)).Value = GetDeviceId();
            // The first four text parameters are sized 32, 32, 32 and 4, and each value is read as
            // a string at index 0.
            AddParameter(command, ResourceLookup.String(42281036), 32).Value = this.GetProperty<string>(message, ResourceLookup.String(42275300), 0);
            AddParameter(command, ResourceLookup.String(42281026), 32).Value = this.GetProperty<string>(message, ResourceLookup.String(42275267), 0);
            AddParameter(command, ResourceLookup.String(42281048), 32).Value = this.GetProperty<string>(message, ResourceLookup.String(42275237), 0);
            AddParameter(command, ResourceLookup.String(42281006), 4).Value = this.GetProperty<string>(message, ResourceLookup.String(42275204), 0);
            AddParameter(command, ResourceLookup.String(42281634)).Value = this.GetProperty<int>(message, ResourceLookup.String(42275802), 0);
            AddParameter(command, ResourceLookup.String(42281680)).Value = this.GetProperty<int>(message, ResourceLookup.String(42275768), 0);
            AddParameter(command, ResourceLookup.String(42280992)).Value = GetProperty(message, ResourceLookup.String(42276446), 0);
            AddParameter(command, ResourceLookup.String(42281012)).Value = this.GetProperty<int>(message, ResourceLookup.String(42276411), 0);
            AddParameter(command, ResourceLookup.String(42280967)).Value = GetProperty(message, ResourceLookup.String(42276381), 0);
            AddParameter(command, ResourceLookup.String(42280987)).Value = this.GetProperty<int>(message, ResourceLookup.String(42276602), 0);
            AddParameter(command, ResourceLookup.String(42281198)).Value = this.GetProperty<int>(message, ResourceLookup.String(42276571), 0);
            AddParameter(command, ResourceLookup.String(42281827)).Value = this.GetProperty<int>(message, ResourceLookup.String(42274844), 0);
            // If the property's status is not Disabled, its int value is stored; if it is
            // Disabled, the constant 3 is stored, so GetProperty<int> is never called for a
            // disabled property.
            AddParameter(command, ResourceLookup.String(42281186)).Value = message.GetPropertyStatus(ResourceLookup.String(42276529), 0) != UnavailableStatus ? (object)this.GetProperty<int>(message, ResourceLookup.String(42276529), 0) : 3;
            command.ExecuteNonQuery();
        }
    }
}
