using System;
using System.Threading.Tasks;
using UdPluginApi.Data;
using UdPluginApi;
using UdPluginApi.Plugin;

// The members of PanelDevice's interfaces that PanelDevice.cs has under other names or not at all: the command
// sink's Run/Apply/Maintain/RunWith/ResumeWith (see CommandBase.Rest.cs) run the device's public jobs with the
// permission each command asks (upload log, read and write to panel...); the command & control members the
// host's interface has grown since.
internal sealed partial class PanelDevice
{
	void ICommandSink.Run()
	{
		ShowLog();
	}

	void ICommandSink.Apply()
	{
		UploadLog();
	}

	void ICommandSink.Maintain()
	{
		DownloadConfiguration();
	}

	void ICommandSink.RunWith(object[] arguments)
	{
		RunArmAll(arguments);
	}

	void ICommandSink.ResumeWith(object[] arguments)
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

	// An access-control panel: its command & control has door, lift and reader commands (PerformOperation), no
	// arming; these leave the panel as it is.
	void IUdCommandAndControl.PerformArmAll()
	{
	}

	void IUdCommandAndControl.PerformArmWithZones()
	{
	}

	void IUdCommandAndControl.PerformDisarmAll()
	{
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
