namespace BraleNix.Utilities.common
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
		Calendar = 1001,
		LastNonSpareDevice = 1002,
		OCX = 1003,
		PointLReaction = 1004,
		Schedule = 1005,
		UTX = 1006
	};
}
