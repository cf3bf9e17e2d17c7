// Joined from EvteTix 014 (PanelInfoWriter.cs) into the IXRIREL family for PanelConnection's upload, panel-master synchronization and log upload.
using System;
using System.Data;
using System.Net.NetworkInformation;
using IXRIREL.Config;
using IXRIREL.Panel.Connection;
using ZalvaRel.Extensions;

internal sealed class PanelInfoWriter : IJobStep
{
    private readonly IDbConnection connection;
    private readonly PanelConnection panel;

    internal PanelInfoWriter(IDbConnection connection, PanelConnection panel) : base(1, CultureResources.GetString("UpdateActiveDuplexConnectionDataText"))
    {
        this.connection = connection;
        this.panel = panel;
    }

    internal override void Execute()
    {
        PanelState dd = panel.GetPanelInfo(false);
        using (IDbCommand c = connection.CreateCommand())
        {
            // Writes the panel details into the DuplexConnection row for this panel id; if no row
            // matches, nothing is written.
            c.CommandText = ""
                + "update DuplexConnection "
                + "set RemoteId = :Id"
                + ", ProtocolVersion = :Dataset"
                + ", RelVersion = :Packages"
                + ", SoftVersion = :Features"
                + ", Os = :Irregular"
                + ", Version = :Version"
                + ", SerialNo = :SerialNumber"
                + ", Barcode = :Barcode"
                + ", MAC = :Bytes"
                + ", SetupAllowed = :TransmissionStallRecently"
                + ", ReportRequestRecently = :RejectsParametersByte"
                + ", SetupRequestRecently = :ExceedAllowedParametersByte"
                + ", EventMonitorRecently = :Recently"
                + ", PedningUpdateStatus = :LogStatus"
                + " where PanelId = :PanelId "
                + ";";
            c.AddParameter("Id", DbType.Int32).Value = panel.GetPanelId();
            c.AddParameter("Dataset", DbType.Int32).Value = dd.GetEncryptionLevel();
            c.AddParameter("Packages", DbType.Int32).Value = dd.GetKeyIndex();
            c.AddParameter("Features", DbType.Int32).Value = dd.GetKeyCount();
            c.AddParameter("Irregular", DbType.Int32).Value = dd.GetStatus();
            c.AddParameter("Version", DbType.String, 16).Value = panel.Info.Version;
            c.AddParameter("SerialNumber", DbType.String, 16).Value = panel.Info.SerialNumber;
            // Barcode, MAC and pending status go in as DBNull when missing; the other values are
            // written as they come.
            c.AddParameter("Barcode", DbType.String, 20).Value = panel.Info.Barcode == null ? (object)DBNull.Value : panel.Info.Barcode;
            PhysicalAddress dv = panel.Info.RawMacAddress;
            // Six bytes, the size of a MAC address.
            c.AddParameter("Bytes", DbType.Binary, 6).Value = dv == null ? (object)DBNull.Value : dv.GetAddressBytes();
            c.AddParameter("TransmissionStallRecently", DbType.Boolean).Value = dd.IsAesEnabled();
            c.AddParameter("RejectsParametersByte", DbType.Boolean).Value = dd.IsPrngEnabled();
            c.AddParameter("ExceedAllowedParametersByte", DbType.Int32).Value = dd.GetKeyLength();
            c.AddParameter("Recently", DbType.Boolean).Value = dd.IsTransportEnabled();
            var status = c.AddParameter("LogStatus", DbType.String, 12);
            object o = dd.GetCustomText();
            status.Value = o ?? DBNull.Value;
            c.AddParameter("PanelId", DbType.Int32).Value = panel.GetPanelId();
            c.Prepare();
            c.ExecuteNonQuery();
        }
    }
}
