/*
 * A device step that fills a two-entry message from one database row selected by the current panel
 * id. Each of six fields is read twice from differently named columns, once into entry 1 and once
 * into entry 2. Errors are never recovered here.
 */
using System;
using EvteTix.Config;
using Ace;
using Ace.Ats;

internal sealed class DeviceInfoLoader : DeviceStepBase
{
    internal DeviceInfoLoader(IPanelContext context, AtsDgpDevice device, Action done, Action next)
        : base(context, device, StringLookup.abh(1514088540), done, next)
    {
    }

    protected internal override void ReadDeviceInfo(IMessage message)
    {
        // Two entries match the indexes 1 and 2 passed to every read below.
        message.Count = 2;
        using (var command = CreateCommand())
        {
            command.CommandText = StringLookup.abh(1514088564);
            AddParameter(command, StringLookup.abh(1514086585)).Value = GetPanelId();

            using (var reader = command.ExecuteReader())
            {
                // An empty result throws instead of leaving the message unset. Only the first row
                // is used; any further rows are ignored.
                if (!reader.Read())
                {
                    throw new InvalidOperationException(StringLookup.abh(1514086607));
                }

                // The last argument picks the message entry: the first six reads fill entry 1, and
                // the next six fill entry 2 with the same property names.
                ReadString(reader, StringLookup.abh(1514089219), message, StringLookup.abh(1514080236), 1);
                ReadInt32(reader, StringLookup.abh(1514089234), message, StringLookup.abh(1514089251), 1);
                ReadInt32(reader, StringLookup.abh(1514089270), message, "Device", 1);
                ReadInt32(reader, StringLookup.abh(1514089287), message, StringLookup.abh(1514089298), 1);
                ReadBoolean(reader, StringLookup.abh(1514089315), message, StringLookup.abh(1514089331), 1);
                ReadInt32(reader, StringLookup.abh(1514089349), message, StringLookup.abh(1514089365), 1);
                ReadString(reader, StringLookup.abh(1514089375), message, StringLookup.abh(1514080236), 2);
                ReadInt32(reader, StringLookup.abh(1514089390), message, StringLookup.abh(1514089251), 2);
                ReadInt32(reader, StringLookup.abh(1514089407), message, "Device", 2);
                ReadInt32(reader, StringLookup.abh(1514089416), message, StringLookup.abh(1514089298), 2);
                ReadBoolean(reader, StringLookup.abh(1514089435), message, StringLookup.abh(1514089331), 2);
                ReadInt32(reader, StringLookup.abh(1514089451), message, StringLookup.abh(1514089365), 2);
            }
        }
    }

    /// <summary>
    /// Any error reaching this step ends in an InvalidOperationException carrying a localized text.
    /// </summary>
    protected internal override void HandleError(IMessage message)
    {
        throw new InvalidOperationException(CultureResources.GetString(StringLookup.abh(1514095072)));
    }
}
