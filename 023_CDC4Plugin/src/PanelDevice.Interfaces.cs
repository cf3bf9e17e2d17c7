using System;
using System.Threading.Tasks;
using UdPluginApi.Data;
using UdPluginApi;
using UdPluginApi.Plugin;
using SYTELOR.Utilities;

// The members of PanelDevice's interfaces that PanelDevice.cs has under other names or not at all: the command
// sink's ShowLog/UploadLog/DownloadConfiguration/RunArmAll/RunDisarmAll (see CommandBase.CommandInfos.cs) run the device's public jobs with the
// permission each command asks (upload log, read and write to panel...); the command & control members the
// host's interface has grown since.
internal sealed partial class PanelDevice
{
	void ICommandSink.ShowLog()
	{
		ShowLog();
	}

	void ICommandSink.UploadLog()
	{
		UploadLog();
	}

	void ICommandSink.DownloadConfiguration()
	{
		DownloadConfiguration();
	}

	void ICommandSink.RunArmAll(object[] arguments)
	{
		RunArmAll(arguments);
	}

	void ICommandSink.RunDisarmAll(object[] arguments)
	{
		RunDisarmAll(arguments);
	}

	void IUdCommandAndControl.ReconnectCommandAndControl(string login)
	{
		(this as IUdCommandAndControl).StopCommandAndControl();
		(this as IUdCommandAndControl).StartCommandAndControl();
	}

	/// <summary>
	/// The panel has no reset code to request.
	/// </summary>
	int IUdCommandAndControl.RequestResetCode()
	{
		return 0;
	}

	void IUdCommandAndControl.PerformCommandReport(DocumentType docType, params object[] args)
	{
		PerformReport(docType, args);
	}

	// Arm all and disarm all go through the family's command & control to the connection as Classic's device sends
	// them (the areas' command 1 to arm, 3 to disarm, on all the panel's areas). The connection's route table (020
	// OperationDispatcher) has door, lift and reader commands and none for areas, so it refuses them with a warning.
	void IUdCommandAndControl.PerformArmAll()
	{
		if (m_commandControlController != null)
		{
			m_commandControlController.PerformOperation((int)CDC4Devices.AreasDev, 1, m_commandControlController.GetAllAreas(), 0, null);
		}
	}

	void IUdCommandAndControl.PerformArmWithZones()
	{
	}

	void IUdCommandAndControl.PerformDisarmAll()
	{
		if (m_commandControlController != null)
		{
			m_commandControlController.PerformOperation((int)CDC4Devices.AreasDev, 3, m_commandControlController.GetAllAreas(), 0, null);
		}
	}

	/// <summary>
	/// The connect attempt EnsureConnection starts (the half of ConnectionInit that PanelDevice.cs lacks): opens the
	/// panel connection; a failure is reported through OnError. The device's state and activity are set by its caller
	/// (ConnectionStateChanged) from the discovery info.
	/// </summary>
	private sealed partial class ConnectionInit
	{
		internal void ReportError(string message)
		{
			Owner.GetFailureLog().Log(UdLogSeverity.Warning, 0, message);
		}

		internal async Task Connect()
		{
			try
			{
				await Owner.m_panelConnection.OpenConnection(OnError);
			}
			catch (Exception exception)
			{
				OnError(exception.Message);
			}
		}
	}
}

/// <summary>
/// What a file handed to the device is for (PanelDevice's firmware command checks it); written from its uses.
/// </summary>
internal enum ConnectionTarget
{
	None,
	Firmware
}
