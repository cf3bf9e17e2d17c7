/*
 * Moves a panel's settings between one database row and a message. LoadState reads the row for the
 * device key into message properties, and SaveState writes the same properties back through a
 * write command. Both methods get their connection and device key from the base class. Before
 * touching the database, both leave the two Sec properties at true and zero. Three values are
 * addresses stored as one integer column each, and WriteAddress and ReadAddress convert each one
 * using two property names.
 */
using System;
using System.Data;
using Ace;
using Ace.Ats;
using IXRIREL.Panel.Connection;
using global::IXRIREL.Utils.Compliance;

/// <summary>
/// Loads the state of a panel from the database into a message and
/// writes the state held by a message back to the database.
/// </summary>
internal sealed class DatabaseStateStore : PanelStateBase
{
    /// <summary>
    /// Passes every argument to the base class along with the fixed value 15.
    /// </summary>
    internal DatabaseStateStore(
        Action<Exception> defaultHandler,
        IDbConnection conn,
        int level,
        PanelConnection deviceConn,
        AtsDgpDevice device,
        IMessage message
        )
        : base(defaultHandler, conn, level, deviceConn, device, message, 15) { }

    internal static readonly string[] KeyNames =
    {
        ParameterNamesAndValues.Controller.DhcpMode
    };

    internal override void LoadState(IMessage message)
    {
        // These are set before the database read, so they keep these values even if the read below
        // throws.
        message.SetProperty(ParameterNamesAndValues.Controller.SecWriteEnabled, 0, true);
        message.SetProperty(ParameterNamesAndValues.Controller.SecSendResult, 0, 0);

        using (ReadCommand command = new ReadCommand(GetConnection()))
        {
            command.SetDeviceKey(GetDeviceKey());
            using (IDataReader reader = command.ExecuteReader())
            {
                // Only the first row is read, and the getters below depend on the command
                // returning a row for this device key.
                reader.Read();
                // Each column is found by name through GetOrdinal, so the order of columns in the
                // query does not matter.
                message.SetProperty(
                    ResourceLookup.GetString(42295586),
                    0,
                    reader.GetBoolean(reader.GetOrdinal(ResourceLookup.GetString(42295600)))
                    );
                message.SetProperty(
                    ResourceLookup.GetString(42297825),
                    0,
                    reader.GetInt32(reader.GetOrdinal(ResourceLookup.GetString(42295582)))
                    );
                // Each address column is read as an integer and given to WriteAddress with two
                // names. SaveState passes the same name pairs to ReadAddress in the same order.
                WriteAddress(
                    message,
                    reader.GetInt32(reader.GetOrdinal(ResourceLookup.GetString(42295791))),
                    ResourceLookup.GetString(42295800),
                    ResourceLookup.GetString(42295745)
                    );
                WriteAddress(
                    message,
                    reader.GetInt32(reader.GetOrdinal(ResourceLookup.GetString(42295714))),
                    ResourceLookup.GetString(42295690),
                    ResourceLookup.GetString(42296940)
                    );
                WriteAddress(
                    message,
                    reader.GetInt32(reader.GetOrdinal(ResourceLookup.GetString(42296908))),
                    ResourceLookup.GetString(42296916),
                    ResourceLookup.GetString(42296886)
                    );
                message.SetProperty(
                    ResourceLookup.GetString(42296854),
                    0,
                    reader.GetBoolean(reader.GetOrdinal(ResourceLookup.GetString(42297060)))
                    );
            }
        }
    } // end of LoadState

    internal override void SaveState(IMessage message)
    {
        // Sets each Sec property only when it differs, so after this step they match what
        // LoadState sets.
        if (!((bool)message.GetProperty(ParameterNamesAndValues.Controller.SecWriteEnabled, 0, typeof(bool))))
            message.SetProperty(ParameterNamesAndValues.Controller.SecWriteEnabled, 0, true);
        if ((int)message.GetProperty(ParameterNamesAndValues.Controller.SecSendResult, 0, typeof(int)) != 0)
            message.SetProperty(ParameterNamesAndValues.Controller.SecSendResult, 0, 0);

        // Values are added in a fixed order that differs from the read order in LoadState: the
        // integer, two booleans, then three addresses, with the last one added through
        // AddLastAddress.
        using (WriteCommand command = new WriteCommand(GetConnection()))
        {
            command.SetDeviceKey(GetDeviceKey());
            command.AddValue((int)message.GetProperty(ResourceLookup.GetString(42297825), 0, typeof(int)));
            command.AddValue((bool)message.GetProperty(ResourceLookup.GetString(42295586), 0, typeof(bool)));
            command.AddFlag((bool)message.GetProperty(ResourceLookup.GetString(42296854), 0, typeof(bool)));
            command.AddAddress(ReadAddress(message, ResourceLookup.GetString(42295800), ResourceLookup.GetString(42295745)));
            command.AddAddress(ReadAddress(message, ResourceLookup.GetString(42295690), ResourceLookup.GetString(42296940)));
            command.AddLastAddress(ReadAddress(message, ResourceLookup.GetString(42296916), ResourceLookup.GetString(42296886)));
            // Execute runs only after all six values are added, so a throw while reading message
            // properties above stops before it.
            command.Execute();
        }
    } // end of SaveState
} // end of DatabaseStateStore
