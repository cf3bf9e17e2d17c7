/*
 * Holds two diagnostic tests that query a panel connection and store what the devices report,
 * using a database command and a header id. In each test, ExecuteOnCommand runs a single statement
 * for the header, and ExecuteForConnection drives the device queries. Both reuse the caller's
 * command, clearing its parameters and setting its text before every execution.
 * DeviceSettingsWriter records an info reply from the controller, from DGP addresses 1 to 15 and
 * from RAS addresses 1 to 16. DeviceCalibrationWriter records scaled summary readings and
 * per-channel values. Each is flagged 0 or 1 against limits held in the engine's static parameter
 * table.
 */
using System;
using System.Data;

using Ace;
using Ace.Ats;
using Classic.Utilities;
using Classic.Panel.Connection;
using Classic.Panel.Diagnostics;

sealed class DeviceSettingsWriter : DiagnosticTestBase
{
    internal DeviceSettingsWriter(DiagnosticsEngine engine)
        : base(engine, StringResolver.ResolveString(-296954012), StringResolver.ResolveString(-296953987))
    { }

    override internal void ExecuteOnCommand(IDbCommand command, int headerId)
    {
        // Parameters are cleared first because the same command object carries every statement
        // these tests run; leftover parameters from a previous statement would otherwise be sent
        // again.
        command.Parameters.Clear();
        command.CommandText = StringResolver.ResolveString(-296954045);
        command.AddParameter(StringResolver.ResolveString(-296954222), DbType.Int32).Value = headerId;
        command.ExecuteNonQuery();
    } // ExecuteOnCommand

    override internal void ExecuteForConnection(ClassicConnection connection, IDbCommand command, int headerId)
    {
        WriteController(connection, command, headerId);
        // Every address in the fixed ranges is queried whether or not a device answers.
        // WriteDeviceInfo simply writes nothing for replies that are not the expected info
        // message.
        for (int address = 1; address <= 15; address++)
        {
            WriteDgpDevice(connection, command, headerId, address);
        }
        for (int address = 1; address <= 16; address++)
        {
            WriteRasDevice(connection, command, headerId, address);
        }
    } // ExecuteForConnection

    void WriteDeviceInfo(IDbCommand command, int headerId, string deviceType, int deviceKind, int? deviceAddress, IMessage message)
    {
        // Only a reply whose Info.Id equals the expected identifier, compared ordinally, is
        // stored. Any other reply leaves no row and raises no error.
        if (!StringComparer.Ordinal.Equals(message.Info.Id, StringResolver.ResolveString(-296947874)))
        {
            return;
        }
        string description = (string)message.GetProperty(StringResolver.ResolveString(-296948055), 0, typeof(string));
        command.CommandText = StringResolver.ResolveString(-296954116);

        command.Parameters.Clear();
        command.AddParameter(StringResolver.ResolveString(-296954222), DbType.Int32).Value = headerId;
        command.AddParameter(StringResolver.ResolveString(-296955480), DbType.String, 50).Value = deviceType;
        // The controller passes a null address, stored as DBNull, while devices pass their own
        // address. A null description is stored as DBNull as well.
        command.AddParameter(StringResolver.ResolveString(-296955460), DbType.Int32).Value = deviceAddress.HasValue ? (object)deviceAddress.Value : DBNull.Value;
        // The kind codes come from the callers: 0 for the controller, 1 for DGP devices and 2 for
        // RAS devices.
        command.AddParameter(StringResolver.ResolveString(-296955471), DbType.Int32).Value = deviceKind;
        command.AddParameter(StringResolver.ResolveString(-296955515), DbType.String, 50).Value = (object)description ?? DBNull.Value;

        command.ExecuteNonQuery();
    } // WriteDeviceInfo

    void WriteController(ClassicConnection connection, IDbCommand command, int headerId)
    {
        IMessage request = connection.CreateMessage(StringResolver.ResolveString(-296947865));
        IMessage reply = connection.ExecuteMessage(request);
        WriteDeviceInfo(command, headerId, StringResolver.ResolveString(-296955500), 0, null, reply);
    } // WriteController

    void WriteDgpDevice(ClassicConnection connection, IDbCommand command, int headerId, int address)
    {
        AtsDgpDevice device = connection.CreateDGPDevice(address);
        IMessage request = connection.CreateMessage(StringResolver.ResolveString(-296955421));
        IMessage reply = connection.SendToDgpDevice(device, request);
        WriteDeviceInfo(command, headerId, StringResolver.ResolveString(-296955450), 1, device.Address, reply);
    } // WriteDgpDevice

    void WriteRasDevice(ClassicConnection connection, IDbCommand command, int headerId, int address)
    {
        AtsRasDevice device = connection.CreateRASDevice(address);
        // A fresh info request is built on every call, whereas DeviceCalibrationWriter builds one
        // and sends it to every device.
        IMessage request = connection.CreateMessage(StringResolver.ResolveString(-296955421));
        IMessage reply = connection.SendToRasDevice(device, request);
        WriteDeviceInfo(command, headerId, StringResolver.ResolveString(-296955431), 2, device.Address, reply);
    } // WriteRasDevice

} // DeviceSettingsWriter

sealed class DeviceCalibrationWriter : DiagnosticTestBase
{
    public DeviceCalibrationWriter(DiagnosticsEngine engine)
        : base(engine, StringResolver.ResolveString(-296953567), StringResolver.ResolveString(-296953546))
    { }

    override internal void ExecuteOnCommand(IDbCommand command, int headerId)
    {
        command.Parameters.Clear();
        command.CommandText = StringResolver.ResolveString(-296953572);
        command.AddParameter(StringResolver.ResolveString(-296954222), DbType.Int32).Value = headerId;
        command.ExecuteNonQuery();
    } // ExecuteOnCommand

    override internal void ExecuteForConnection(ClassicConnection connection, IDbCommand command, int headerId)
    {
        IMessage request = connection.CreateMessage(StringResolver.ResolveString(-296953519));
        IMessage reply = connection.ExecuteMessage(request);
        // The controller's own readings are written under address 0. WriteSummary and WriteChannel
        // treat that as the controller, with a null or zero address.
        WriteSummary(command, headerId, reply, 0);
        // reply.Count gives the number of channels. Channels are numbered from 1, and that same
        // number is the property index passed to GetProperty.
        for (int channel = 1; channel <= reply.Count; channel++)
        {
            WriteChannel(command, headerId, reply, 0, channel);
        }

        IMessage infoRequest = connection.CreateMessage(StringResolver.ResolveString(-296955421));
        // The first address whose info reply or calibration reply has an unexpected id ends the
        // whole method through return, so no later addresses are queried.
        for (int address = 1; address < 15; address++)
        {
            AtsDgpDevice device = connection.CreateDGPDevice(address);
            IMessage info = connection.SendToDgpDevice(device, infoRequest);
            if (!StringComparer.Ordinal.Equals(info.Info.Id, StringResolver.ResolveString(-296947874)))
            {
                return;
            }
            // Devices whose description starts with the given prefix are skipped. A null
            // description is treated as empty.
            if (!((string)info.GetProperty(StringResolver.ResolveString(-296948055), 0, typeof(string)) ?? string.Empty).StartsWith(StringResolver.ResolveString(-296953718)))
            {
                // The calibration request built for the controller is sent again to the device,
                // and reply is overwritten with the device's answer.
                reply = connection.SendToDgpDevice(device, request);
                if (!StringComparer.Ordinal.Equals(reply.Info.Id, StringResolver.ResolveString(-296953725)))
                {
                    return;
                }
                WriteSummary(command, headerId, reply, device.Address);
                for (int channel = 1; channel <= reply.Count; channel++)
                {
                    WriteChannel(command, headerId, reply, device.Address, channel);
                }
            }
        }
    } // ExecuteForConnection

    /// <summary>
    /// Scale codes 254 and 255 stand for 320 and 640. Any other code is used as the scale itself.
    /// </summary>
    static int ReadScale(IMessage message)
    {
        int scale = (int)message.GetProperty(StringResolver.ResolveString(-296953603), 0, typeof(int));
        if (scale == 254)
        {
            return 320;
        }
        if (scale == 255)
        {
            return 640;
        }
        return scale;
    } // ReadScale

    void WriteSummary(IDbCommand command, int headerId, IMessage message, int address)
    {
        int firstRaw = (int)message.GetProperty(StringResolver.ResolveString(-296953634), 0, typeof(int));
        int secondRaw = (int)message.GetProperty(StringResolver.ResolveString(-296953813), 0, typeof(int));
        int firstScale = ReadScale(message);
        int secondScale = (int)message.GetProperty(StringResolver.ResolveString(-296953807), 0, typeof(int));
        // The product and the division by 51 are integer arithmetic, and only the division by 100
        // is floating point. The result is then rounded to hundreds, with midpoints going to even.
        // Example: raw 100, scale 320 gives 640000/51 = 12549, then 125.49, rounded to 125, stored
        // as 12500.
        double firstValue = Math.Round(firstRaw * firstScale * 20 / 51 / 100d, 0) * 100d;
        // Adding 5 before dividing shifts the rounding to tens upward by half a step. Example: raw
        // 50, scale 10 gives 10000/51 = 196, then 201/10 = 20.1, rounded to 20, stored as 200.
        // Integer results from 195 to 204 all land on 200.
        double secondValue = Math.Round((secondRaw * secondScale * 20 / 51 + 5) / 10d) * 10d;

        command.CommandText = StringResolver.ResolveString(-296953838);

        command.Parameters.Clear();
        command.AddParameter(StringResolver.ResolveString(-296954222), DbType.Int32).Value = headerId;
        command.AddParameter(StringResolver.ResolveString(-296952990), DbType.String, 50).Value =
                    address == 0 ? StringResolver.ResolveString(-296955500) : StringResolver.ResolveString(-296955450);
        // Address 0 means the controller, so the address is stored as DBNull and the type text is
        // the controller's.
        command.AddParameter(StringResolver.ResolveString(-296952976), DbType.Int32).Value = address == 0 ? DBNull.Value : (object)address;
        command.AddParameter(StringResolver.ResolveString(-296952993), DbType.Int32).Value = firstRaw;
        command.AddParameter(StringResolver.ResolveString(-296953175), DbType.Int32).Value = secondRaw;
        command.AddParameter(StringResolver.ResolveString(-296953164), DbType.Int32).Value = firstScale;
        command.AddParameter(StringResolver.ResolveString(-296953209), DbType.Int32).Value = secondScale;
        command.AddParameter(StringResolver.ResolveString(-296953193), DbType.Int32).Value = (int)firstValue;
        command.AddParameter(StringResolver.ResolveString(-296953120), DbType.Int32).Value = (int)secondValue;
        // Each pass flag is 0 when the rounded value lies within the inclusive lower and upper
        // limits read from the engine parameters, otherwise 1. The raw values are not checked.
        command.AddParameter(StringResolver.ResolveString(-296953139), DbType.Int32).Value =
                    ReadLimit(StringResolver.ResolveString(-296953129)) <= firstValue && firstValue <= ReadLimit(StringResolver.ResolveString(-296953281)) ? 0 : 1;
        command.AddParameter(StringResolver.ResolveString(-296953337), DbType.Int32).Value =
                    ReadLimit(StringResolver.ResolveString(-296953327)) <= secondValue && secondValue <= ReadLimit(StringResolver.ResolveString(-296953223)) ? 0 : 1;

        command.ExecuteNonQuery();
    } // WriteSummary

    void WriteChannel(IDbCommand command, int headerId, IMessage message, int address, int channel)
    {
        int raw = (int)message.GetProperty(StringResolver.ResolveString(-296953279), channel, typeof(int));
        double value;
        // A raw reading of 255 is stored as 2600 without being computed, which also keeps the
        // divisor 255 − raw below from reaching zero.
        if (raw < 255)
        {
            // When the engine parameter selects mode 1, the reading is converted with
            // 4.5·raw/(255−raw). Results above 10 keep no decimals and smaller ones keep one.
            // Example: raw 200 gives 900/55 ≈ 16.36, stored as 16; raw 100 gives 450/155 ≈ 2.90,
            // stored as 2.9. Any other mode stores the raw count.
            if ((int)DiagnosticsEngine.mParameters[StringResolver.ResolveString(-296966745)] == 1)
            {
                double computed = 4.5 * raw / (255d - raw);
                value = Math.Round(computed, computed > 10d ? 0 : 1);
            }
            else
            {
                value = raw;
            }
        }
        else
        {
            value = 2600d;
        }

        command.CommandText = StringResolver.ResolveString(-296966771);

        command.Parameters.Clear();
        command.AddParameter(StringResolver.ResolveString(-296954222), DbType.Int32).Value = headerId;
        // The channel id packs address and channel as address·16 + channel, so device 3 channel 5
        // becomes 53. Ids stay distinct while each reply has at most 16 channels.
        command.AddParameter(StringResolver.ResolveString(-296966989), DbType.Int32).Value = address * 16 + channel;
        command.AddParameter(StringResolver.ResolveString(-296952976), DbType.Int32).Value = address;
        command.AddParameter(StringResolver.ResolveString(-296967040), DbType.Int32).Value = channel;
        command.AddParameter(StringResolver.ResolveString(-296966930), DbType.Int32).Value = raw;
        command.AddParameter(StringResolver.ResolveString(-296966922), DbType.Decimal).Value = value;
        command.AddParameter(StringResolver.ResolveString(-296952670), DbType.Int32).Value =
                    ReadLimit(StringResolver.ResolveString(-296966968)) <= value && value <= ReadLimit(StringResolver.ResolveString(-296966958)) ? 0 : 1;
        command.AddParameter(StringResolver.ResolveString(-296967108), DbType.String).Value =
                    DiagnosticsEngine.mParameters[StringResolver.ResolveString(-296967164)];
        command.AddParameter(StringResolver.ResolveString(-296967057), DbType.Int32).Value =
                    DiagnosticsEngine.mParameters[StringResolver.ResolveString(-296966745)];

        command.ExecuteNonQuery();
    } // WriteChannel

    double ReadLimit(string name)
    {
        return Convert.ToDouble(DiagnosticsEngine.mParameters[name]);
    } // ReadLimit

} // DeviceCalibrationWriter
