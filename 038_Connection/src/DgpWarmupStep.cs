/*
 * A device command whose request is filled from one database row. BuildRequest runs a
 * parameterised query keyed by GetQueryResult and requires a row. It then copies thirteen columns
 * of that row into message fields as strings, integers or addresses. OnReceiving always throws. In
 * PipelineBuilder's detach chain this step runs after DgpCheckStep and before DgpDeviceInfoQuery.
 */
using System;
using System.Data;
using Ace;
using Ace.Ats;
using ZENBEZA.Config;

internal sealed class DgpWarmupStep : DeviceCommand
{
    /// <summary>
    /// Hands a looked-up name, the failure action and the next step to DeviceCommand.
    /// </summary>
    internal DgpWarmupStep(IDatabaseContext context, AtsDgpDevice device, Action onFailure, Action next)
        : base(context, device, StringResolver.Lookup(1061115838), onFailure, next)
    {
    }
    protected internal override void BuildRequest(IMessage message)
    {
        // The using blocks dispose the command and the reader even when a field copy throws.
        using (IDbCommand command = this.CreateCommand2())
        {
            command.CommandText = StringResolver.Lookup(1061115797);
            this.AddIntParameter(command, StringResolver.Lookup(1061114460)).Value = this.GetQueryResult();
            using (IDataReader reader = command.ExecuteReader())
            {
                // An empty result is an error; only the first row is read, and any further rows
                // are ignored.
                if (!reader.Read())
                {
                    throw new InvalidOperationException(StringResolver.Lookup(1061114446));
                }
                // Each call pairs a source column with a message field; the same trailing 0 is
                // passed to all thirteen calls.
                this.ReadStringField(reader, StringResolver.Lookup(1061116087), message, StringResolver.Lookup(1061116089), 0);
                this.ReadStringField(reader, StringResolver.Lookup(1061116054), message, StringResolver.Lookup(1061116056), 0);
                this.ReadStringField(reader, StringResolver.Lookup(1061116040), message, StringResolver.Lookup(1061116154), 0);
                this.ReadStringField(reader, StringResolver.Lookup(1061116139), message, StringResolver.Lookup(1061116121), 0);
                this.ReadIntField(reader, StringResolver.Lookup(1061116107), message, StringResolver.Lookup(1061115009), 0);
                this.ReadIntField(reader, StringResolver.Lookup(1061116199), message, StringResolver.Lookup(1061115119), 0);
                this.ReadAddressFromInt(reader, StringResolver.Lookup(1061116180), message, StringResolver.Lookup(1061116163), 0);
                this.ReadIntField(reader, StringResolver.Lookup(1061116275), message, StringResolver.Lookup(1061116256), 0);
                this.ReadAddressFromInt(reader, StringResolver.Lookup(1061116243), message, StringResolver.Lookup(1061116226), 0);
                this.ReadIntField(reader, StringResolver.Lookup(1061116338), message, StringResolver.Lookup(1061116335), 0);
                this.ReadIntField(reader, StringResolver.Lookup(1061116306), message, StringResolver.Lookup(1061116288), 0);
                this.ReadIntField(reader, StringResolver.Lookup(1061116414), message, StringResolver.Lookup(1061115203), 0);
                this.ReadIntField(reader, StringResolver.Lookup(1061116384), message, StringResolver.Lookup(1061116374), 0);
            }
        }
    }
    protected internal override void OnReceiving(IMessage message)
    {
        // Any incoming message raises an InvalidOperationException with localised text.
        throw new InvalidOperationException(CultureResources.GetString(StringResolver.Lookup(1061049358)));
    }
}
