namespace ZENBEZA.Utilities.common
{
	/// <summary>
	/// FullUploadPerformed sits at 1000, apart from the data sections numbered 1 to 22, so range
	/// checks over sections should stop at 22.
	/// </summary>
	public enum CDC4Devices
	{
		Undefined = 0,
		MainData = 1,
		AssignedRAS = 2,
		AsssignedDGP = 3,
		MappedInput = 4,
		MappedOutput = 5,
		AlarmControlLevel = 6,
		HSUConfiguration = 7,
		CommPath = 8,
		CommPathIP = 9,
		CommPathEncryption = 10,
		CommEthernet = 11,
		DoorAlarmControl = 12,
		DoorAccess = 13,
		DoorHardware = 14,
		DoorReaders = 15,
		DoorShunt = 16,
		MacroLogic = 17,
		LiftGeneral = 18,
		LiftControlLevel = 19,
		ScheduledAction = 20,
		FloorInputMapping = 21,
		FloorOutputMapping = 22,
		FullUploadPerformed = 1000,
		// Named by 036's dialogs and editors; their numbers are not in the tree (written here,
		// after the existing ones).
		PLUGIN_ID_CONFIGURATIONCONTROL_ACCOUNT = 1001,
		Operations = 1002,
		XTemperature = 1003,
		PassFlow = 1004,
		TACTIC_TAB = 1005,
		Program = 1006,
		RelayCls = 1007,
		SletMini = 1008,
		iVarRecTable = 1009,
		iVarEvTable = 1010,
		CP = 1011,
		System = 1012,
		// Named by 036's DeviceConfigurator, the CDC4 kinds whose references a deleted DGP or terminal clears.
		Door = 1013,
		Reader = 1014,
		DoorGroup = 1015,
		FloorGroup = 1016,
		// ZENBEZA 038 (PanelPollingSession): the controller's record kinds its polling session's
		// modules keep; their numbers are not in the tree.
		Input = FloorGroup + 1,
		Output,
		Schedule,
		Partition,
		Zone,
		AccessTime,
		Keypad,
		Controller,
		Tracker,
		ControllerLink,
		Relay,
		Timestamp,
		Status,
		Card,
		Sensor,
		ReaderLink,
		Label,
		Panel,
		Timer,
		Loop,
		Activation
	};
}
