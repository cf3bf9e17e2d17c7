/*
 * Saves a device's status page to the database, as a DeviceDataTask subclass. The base class
 * receives the context, the device config, a procedure name and the two config callbacks. This
 * class supplies only the per-message work: ignored messages do nothing, and each saved page runs
 * one non-query command built from the message's fields.
 */
using System;
using System.Data;
using Ace;
using Ace.Ats;

internal sealed class PageSaveCommand : DeviceDataTask
{
    internal PageSaveCommand(DeviceContext context, AtsDgpDevice deviceConfig, Action onConfigReloaded, Action onConfigModified)
        : base(context, deviceConfig, "AceAtsProc.UpdateDgpDeviceStatus", onConfigReloaded, onConfigModified)
    {
    }

    /// <summary>
    /// An ignored message causes no database work and no callback.
    /// </summary>
    protected internal override void OnIgnored(IMessage message) { }

    protected internal override void SavePage(IMessage message)
    {
        // The using block disposes the command after it runs, or earlier if a field read throws.
        using (IDbCommand command = CreateCommand())
        {
            // The command text comes from ResourceLookup, not from the procedure name passed to
            // the base constructor.
            command.CommandText = ResourceLookup.GetString(42276316);

            // Binding the device key ties each write to this task's device.
            AddParameter(command, "@dataOffsetValue").Value = GetDeviceKey();

            // Each of the eleven parameters below takes both its name and its message field name
            // from ResourceLookup, and every field read passes 0.
            AddParameter(command, ResourceLookup.GetString(42295848)).Value = GetField<int>(message, ResourceLookup.GetString(42297825), 0);
            AddParameter(command, ResourceLookup.GetString(42281722)).Value = GetField(message, ResourceLookup.GetString(42272256), 0);
            AddParameter(command, ResourceLookup.GetString(42281675)).Value = GetField(message, ResourceLookup.GetString(42275615), 0);
            AddParameter(command, ResourceLookup.GetString(42281695)).Value = GetField(message, ResourceLookup.GetString(42275836), 0);
            AddParameter(command, ResourceLookup.GetString(42281680)).Value = GetField<int>(message, ResourceLookup.GetString(42275768), 0);
            AddParameter(command, ResourceLookup.GetString(42281634)).Value = GetField<int>(message, ResourceLookup.GetString(42275802), 0);
            AddParameter(command, ResourceLookup.GetString(42281653)).Value = GetField(message, ResourceLookup.GetString(42275737), 0);
            AddParameter(command, ResourceLookup.GetString(42281609)).Value = GetField<int>(message, ResourceLookup.GetString(42274934), 0);
            AddParameter(command, ResourceLookup.GetString(42281628)).Value = GetField(message, ResourceLookup.GetString(42274904), 0);
            AddParameter(command, ResourceLookup.GetString(42281616)).Value = GetField<int>(message, ResourceLookup.GetString(42274869), 0);
            AddParameter(command, ResourceLookup.GetString(42281827)).Value = GetField<int>(message, ResourceLookup.GetString(42274844), 0);

            // The command runs once per saved page, and any returned rows are discarded.
            command.ExecuteNonQuery();
        }
    }
}
