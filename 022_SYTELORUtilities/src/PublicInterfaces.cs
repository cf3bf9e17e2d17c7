/*
 * Declares the get and set operation codes, the CDC4Devices type codes and the IStatusControl grid
 * contract. CDC4Devices runs in three blocks: configuration tables from zero, status device kinds
 * from 1000, and command-control and hardware kinds from 2000. Members without an explicit value
 * take the previous value plus one.
 */
namespace SYTELOR.Utilities
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	public enum GetOperation     
	{
		/// <summary>
		/// Only the first two codes share names and values with SetOperation.
		/// </summary>
		DateTimeOperation = 0,
		PanelStatus = 1
	}

	public enum SetOperation
	{
		DateTimeOperation = 0,
		PanelStatus = 1,
		/// <summary>
		/// Unnumbered members continue from PanelStatus, so EngineerReset is 2 and EngineerWalkTest
		/// is 12.
		/// </summary>
		EngineerReset,
		DevicesIndex,
		PanelBatteryTestStart,
		PanelBatteryTestCancel,
		SetIUMSoftware,
		PanelInhibited,
		PanelUninhibited,
		EnableLiveEventsLog,
		DisableLiveEventsLog,
		UserWalkTest,
		EngineerWalkTest
	}

	public enum CDC4Devices
	{
		NoneDevice = 0,
		PanelDev,
		AssignedRAS,
		AssignedDGP,
		MappedInput,
		MappedOutput,
		AlarmControlLevel,
		HSUConfiguration,
		CommPath,
		CommPathIP,
		/// <summary>
		/// No member takes 10: CommPathIP is 9 and CommEthernet jumps to 11, so DoorAlarmControl is
		/// 12 and Timezones is 24.
		/// </summary>
		CommEthernet = 11,
		DoorAlarmControl,
		DoorAccess,
		DoorHardware,
		DoorReaders,
		DoorShunt,
		MacroLogic,
		LiftGeneral,
		LiftControlLevel,
		ScheduledAction,
		FloorInputMapping,
		FloorOutputMapping,
		Holidays,      
		Timezones,
		/// <summary>
		/// The device kinds after it run from 1001 for DGPDev to 1007 for AreasDev.
		/// </summary>
		FullUploadPerformed = 1000,
		DGPDev,
		RasDev,
		DevDoor,
		DevLift,
		DevFloor,
		RegionListDevice,
		AreasDev,

		// The device types the command control view, the connection and the plug-in name.
		Panel = 2000,
		/// <summary>
		/// Counting on from Panel at 2000, EventLog is 2001 and Unknown is 2026, the largest value.
		/// </summary>
		EventLog,
		EventLogData,
		HardwareConfiguration,
		CdcDeviceStatus,
		CommandControl,
		Cartridge,
		Kdc,
		OutputBoard,
		Module,
		ExternalResource,
		Enclosure,
		BIU,
		CBBM,
		DMC,
		FBC,
		FBC_ISIM,
		FEC,
		CDC11,
		CDC12,
		CDC14,
		CDC16,
		CDC18,
		SYTELOR_df,
		SYTELOR_Infrastructure,
		SYTELOR_Scr_Module,
		Unknown
        }

	/// <summary>
	/// Contract for a status grid with text and status-flag columns, rows keyed by id, and
	/// positive, negative and neutral images for flag cells.
	/// </summary>
	public interface IStatusControl
	{
		void InitControl(bool verticalNames);

		void AddTextColumn(string header, string id);

		void AddStatusColumn(string header, string id);

		/// <summary>
		/// statuses maps status column ids to flag values for the row at rowIndex, the shape that
		/// IFlagsUpdater.GetStatusFlags returns.
		/// </summary>
		void UpdateStatuses(int rowIndex, IDictionary<string, bool> statuses);        
		
		void SetStatusImages(Image positive, Image negative, Image neutral);

		void AddImageRow(string name, int id);

		/// <summary>
		/// ids are row ids as given to AddImageRow or AddTextRow.
		/// </summary>
		void SetRowsToDisable(int[] ids);

		void SetContextMenu(ContextMenuStrip menu);

		void AddTextRow(int rowId, object[] texts);

		void AssignDataSource(IList dataSrc);

		int[] GetSelectedRows();

		void SetColumnsOrderList(List<ColumnOrder> order);

		List<ColumnOrder> GetColumnsOrder();

		void CleanUp();

		void SetEnabled(bool enable);
	}
}
