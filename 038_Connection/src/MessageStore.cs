/*
 * Acts as a device command that, when a message arrives, passes it with a new memory stream to its
 * factory's StoreMessage and then writes one database row from it. The row takes the query result
 * first, then two groups of fields from the message, each a pair of binary fields and an integer
 * property, bound in a fixed order.
 */
using Ace;
using Ace.Ats;
using System.IO;

internal sealed class MessageStore : DeviceCommand
{
    internal MessageStore(IDatabaseContext context, AtsDgpDevice device, System.Action firstCallback, System.Action secondCallback)
        : base(context, device, StringResolver.Lookup(1061117486), firstCallback, secondCallback)
    {
    }

    /// <summary>
    /// Leaves the outgoing message unchanged.
    /// </summary>
    protected internal override void BuildRequest(IMessage message)
    {
    }

    protected internal override void OnReceiving(IMessage message)
    {
        var stream = new MemoryStream();
        message.Factory.StoreMessage(stream, message);
        // The using block disposes the command once the statement runs, even if ExecuteNonQuery
        // throws.
        using (var command = CreateCommand2())
        {
            command.CommandText = StringResolver.Lookup(1061117452);
            AddIntParameter(command, StringResolver.Lookup(1061114460)).Value = GetQueryResult();
            // The string parameters come in pairs sized 12 and 64, each pair followed by an
            // integer property; the second group repeats the first group's layout with other field
            // names.
            AddStringParameter(command, StringResolver.Lookup(1061117751), 12).Value = ReadBinaryField(message, StringResolver.Lookup(1061115478), 0);
            AddStringParameter(command, StringResolver.Lookup(1061117728), 64).Value = ReadBinaryField(message, StringResolver.Lookup(1061115558), 0);
            AddIntParameter(command, StringResolver.Lookup(1061117727)).Value = GetPropertyValue<int>(message, StringResolver.Lookup(1061115633), 0);
            AddStringParameter(command, StringResolver.Lookup(1061117705), 12).Value = ReadBinaryField(message, StringResolver.Lookup(1061115699), 0);
            AddStringParameter(command, StringResolver.Lookup(1061117794), 64).Value = ReadBinaryField(message, StringResolver.Lookup(1061115652), 0);
            AddIntParameter(command, StringResolver.Lookup(1061117777)).Value = GetPropertyValue<int>(message, StringResolver.Lookup(1061115728), 0);
            command.ExecuteNonQuery();
        }
    }
}
