using System;
using System.Collections.Generic;
using System.Linq;

using UdPluginApi.Events;
using UdPluginApi.Utilities;

using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;

/// <summary>
/// Controls the firmware upgrade of a device and reports its state to the view.
/// </summary>
internal sealed class FirmwareUpgradeController : GenericControlBase<IControlFirmwareUpgrade, UpgradeModel, ControlStatus2, UpgradeViewState>
{
	/// <summary>
	/// The first element of every SendViewUpdate array is one of these command numbers, and the
	/// remaining elements depend on it.
	/// </summary>
	private const int StatusMessageCommand = 1;

	private const int DeviceStatusChangedCommand = 2;

	private const int DeviceVersionCommand = 3;

	private const int RefillStatusCommand = 4;

	private const int DateTimeMessageCommand = 5;

	/// <summary>
	/// The highest device number
	/// </summary>
	private const int MaxDeviceNumber = 32;

	private FirmwareUpgradeStatusData upgradeStatus;

	/// <summary>
	/// Index 0 goes with the date and time message, and indexes 1 to MaxDeviceNumber belong to
	/// devices. At least 33 entries are therefore read.
	/// </summary>
	private string[] versions;

	/// <summary>
	/// Initializes a new instance of the <see cref="FirmwareUpgradeController" /> class.
	/// </summary>
	/// <param name="failureLog">The failure log.</param>
	/// <param name="activeSystemControl">The active system control definition.</param>
	/// <param name="deviceIdentifier">The device identifier.</param>
	/// <param name="deviceType">The upgrade model.</param>
	/// <param name="deviceAddresses">The device addresses.</param>
	/// <param name="log">The log handler.</param>
	/// <param name="viewChanged">The view changed handler.</param>
	/// <param name="progressChanged">The progress changed handler.</param>
	internal FirmwareUpgradeController(IUdFailureLog failureLog, IActiveSystemControl activeSystemControl, int deviceIdentifier, UpgradeModel deviceType, int[] deviceAddresses,
		EventHandler<EventUdDeviceLog> log,
		EventHandler<EventUdDeviceControlViewChangedParameters> viewChanged,
		EventHandler<EventUdDeviceControlProgressChangedParameters> progressChanged)
		: base(failureLog, activeSystemControl, deviceIdentifier, deviceType, deviceAddresses, viewChanged, log, null, ControlMode.StatusAsProgress)
	{
		Device = ZENBEZADevices.Firmware;
	}

	#region CPM Control Action Handlers

	/// <summary>
	/// Device state change handler.
	/// </summary>
	/// <param name="controlState">State of the control.</param>
	protected internal override void OnControlState(ControlState controlState)
	{
		// A successful retrieve here rebuilds the whole device list in the view.
		if ( controlState == ControlState.RetrieveSucceeded )
			FirmwareUpgradeStatusChanged();
	}

	/// <summary>
	/// Device operation state change handler.
	/// </summary>
	/// <param name="controlState">State of the control.</param>
	protected internal override void OnControlStateFailed(ControlState controlState)
	{
		// Here a successful retrieve is compared with the previous snapshot, and only the changes
		// are sent.
		if ( controlState == ControlState.RetrieveSucceeded )
			FirmwareUpgradeOperation();
	}

	/// <summary>
	/// Performs the specified service action on the device.
	/// </summary>
	/// <param name="operation">The operation.</param>
	/// <param name="parameters">The operation parameters.</param>
	protected internal override void HandleServiceAction(ServiceActions operation, params object[] parameters)
	{
		try
		{
			switch ( operation )
			{
				case ServiceActions.Begin:
					GetControl().BeginUpdate();
					break;
				case ServiceActions.Abort:
					GetControl().CancelUpdate();
					break;
				case ServiceActions.Execute:
					GetControl().ExecuteUpdate();
					break;
				case ServiceActions.BeginAuto:
					GetControl().BeginAutoUpdate();
					break;
				default:
					break;
			}
		}
		catch ( Exception ex )
		{
			// Any failure from the device is passed to HandleFailure instead of propagating.
			LogError(ex, 2691328);
		}
	}
	#endregion

	#region Support Methods

	/// <summary>
	/// Handles a changed firmware upgrade status.
	/// </summary>
	private void FirmwareUpgradeStatusChanged()
	{
		// The view is cleared first because every device row is sent again below.
		SendViewAction(ControlStatus2.Clear);
		LoadData();
		if ( upgradeStatus == null )
		{
			SendViewUpdate(new object[] { RefillStatusCommand });
			return;
		}
		RefreshVersions(true);
		FirmwareUpgradeDateTimeLogMessage();
		List<DeviceData> deviceNames = GetControl().GetDeviceNames(upgradeStatus.DeviceType);
		bool hasDevices = false;
		for ( int index = 1; index <= MaxDeviceNumber; index++ )
		{
			string version = versions[index];
			// SingleOrDefault throws if two entries share a device number. A number with no entry
			// gives a null name.
			string displayName = deviceNames.SingleOrDefault(x => x.DeviceIndex == index)?.Description;
			// A slot is listed when it has either a version or a name.
			if ( !string.IsNullOrWhiteSpace(version) || !string.IsNullOrWhiteSpace(displayName) )
			{
				SendViewUpdate(new object[] { DeviceVersionCommand,
					upgradeStatus.DeviceType,
					index, displayName, version });
				hasDevices = true;
			}
		}
		if ( !hasDevices )
		{
			SendViewUpdate(new object[] { RefillStatusCommand });
			return;
		}
		// With no previous status, every device status entry is sent.
		RefreshDeviceVersionsLogMessage(null, null);
		FirmwareUpgradeStatusLogMessage();
	}

	/// <summary>
	/// Handles a firmware upgrade operation update.
	/// </summary>
	private void FirmwareUpgradeOperation()
	{
		// The previous status and versions are kept before LoadData so the changes below can be
		// detected. A null snapshot counts as a change everywhere.
		FirmwareUpgradeStatusData upgradeStatus = this.upgradeStatus;
		string[] versions = this.versions;
		LoadData();
		if ( this.upgradeStatus == null )
		{
			// Cleared so that the next RefreshVersions fetches the versions again.
			this.versions = null;
			return;
		}
		int? lastOverallStatus = upgradeStatus?.OverallStatus;
		int overallStatus = this.upgradeStatus.OverallStatus;
		// Versions are fetched again only when the overall status changed or there was no previous
		// status. For example, 3 then 3 keeps them, and null then 3 fetches.
		RefreshVersions(!(lastOverallStatus.GetValueOrDefault() == overallStatus & lastOverallStatus.HasValue));
		DateTime? lastTimeStamp = upgradeStatus?.Timestamp;
		DateTime timeStamp = this.upgradeStatus.Timestamp;
		// This is equivalent to lastTimeStamp != timeStamp. It is true when there is no previous
		// status or the timestamp differs.
		if ( (lastTimeStamp.HasValue ? (lastTimeStamp.HasValue ? (lastTimeStamp.GetValueOrDefault() != timeStamp) : false) : true) )
		{
			FirmwareUpgradeDateTimeLogMessage();
		}
		if ( upgradeStatus == null || upgradeStatus.OverallStatus != this.upgradeStatus.OverallStatus || upgradeStatus.Progress != this.upgradeStatus.Progress || upgradeStatus.RemainingTime != this.upgradeStatus.RemainingTime || !(upgradeStatus.Automatic == this.upgradeStatus.Automatic) )
		{
			SendViewUpdate(new object[] { StatusMessageCommand,
				this.upgradeStatus.OverallStatus,
				this.upgradeStatus.Progress, this.upgradeStatus.RemainingTime, this.upgradeStatus.Automatic });
		}
		// Passing the snapshot limits the device rows sent to those whose status or version
		// changed.
		RefreshDeviceVersionsLogMessage(upgradeStatus, versions);
		lastOverallStatus = upgradeStatus?.OverallStatus;
		overallStatus = this.upgradeStatus.OverallStatus;
		// The status indicator is sent only when the overall status changed or there was no
		// previous status.
		if ( !(lastOverallStatus.GetValueOrDefault() == overallStatus & lastOverallStatus.HasValue) )
		{
			FirmwareUpgradeStatusLogMessage();
		}
	}

	/// <summary>
	/// Reports the overall firmware upgrade status.
	/// </summary>
	private void FirmwareUpgradeStatusLogMessage()
	{
		switch ( upgradeStatus.OverallStatus )
		{
			//0 == CCUF_NORMAL
			case 0:
				SendViewAction(ControlStatus2.None);
				break;

			//3 == CCUF_UPDATING
			case 3:
				SendViewAction(ControlStatus2.UnitDeviceFirmwarePgrsMsg);
				break;

			//4 == CCUF_UPDATE_FAIL
			case 4:
				SendViewAction(ControlStatus2.UnitDeviceFirmwareFailMsg);
				break;

			//5 == CCUF_CANCEL
			case 5:
				SendViewAction(ControlStatus2.None);
				break;

			// Any other value, such as 1 or 2, shows the ready message.
			default:
				SendViewAction(ControlStatus2.UnitDeviceFirmwareReadyMsg);
				break;
		}
	}

	private void FirmwareUpgradeDateTimeLogMessage()
	{
		SendViewUpdate(new object[] { DateTimeMessageCommand,
			upgradeStatus.DeviceType, versions[0], upgradeStatus.Timestamp });
	}

	/// <summary>
	/// Refreshes the device versions log message.
	/// </summary>
	/// <param name="lastStatus">The last upgrade status.</param>
	/// <param name="lastVersions">The last versions.</param>
	private void RefreshDeviceVersionsLogMessage(FirmwareUpgradeStatusData lastStatus, string[] lastVersions)
	{
		foreach ( KeyValuePair<int, int> status in upgradeStatus.DevicesStatus )
		{
			int lastState;
			// lastVersions is tested for null before it is indexed. Keys of DevicesStatus must be
			// valid indexes into both version arrays.
			if ( lastStatus == null || !lastStatus.DevicesStatus.TryGetValue(status.Key, out lastState)
				 // A status value has changed.
				 || status.Value != lastState
				 // A version string has changed
				 || lastVersions == null || !StringComparer.Ordinal.Equals(lastVersions[status.Key], versions[status.Key]) )
			{
				SendViewUpdate(new object[] { DeviceStatusChangedCommand,
					upgradeStatus.DeviceType,
					status.Key, status.Value, versions[status.Key] });
			}
		}
	}

	/// <summary>
	/// Loads the firmware upgrade status.
	/// </summary>
	private void LoadData()
	{
		try
		{
			// If this throws, upgradeStatus keeps the value from the previous load.
			upgradeStatus = GetControl().GetUpgradeStatus();
		}
		catch ( Exception ) // Exception ignored - firmware state not captured
		{
		}
	}

	/// <summary>
	/// Refreshes the versions.
	/// </summary>
	/// <param name="update">if set to <c>true</c> [update].</param>
	private void RefreshVersions(bool update)
	{
		// Versions are fetched when none are held or an update is requested. A failed fetch keeps
		// the old array, or gives empty entries when none is held.
		if ( versions == null | update )
		{
			try
			{
				versions = GetControl().GetVersionStatus();
			}
			catch ( Exception ) // Exception ignored - version status not captured
			{
				versions = versions ?? new string[MaxDeviceNumber + 1];
			}
		}
	}
	#endregion
}
