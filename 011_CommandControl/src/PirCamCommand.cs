// Joined from IXRIREL 044 (PirCamCommand.cs) with PirCamDlg.
/// <summary>
/// PIR camera commands.
/// </summary>
internal enum PirCamCommand
{
    /// <summary>
    /// Values run from 0 to 21 without gaps; the progress and complete entries pair with the
    /// command they follow.
    /// </summary>
    None = 0,
    Enabled = 1,
    Start = 2,
    GetPEPs = 3,
    GetCameras = 4,
    GetPicture = 5,
    GetPictureComplete = 6,
    TakePicture = 7,
    GetPictureList = 8,
    GetPictureListCompleted = 9,
    GetPictureListProgress = 10,
    GetPictureProgress = 11,
    /// <summary>
    /// The spelling is part of the member name and must be kept when referring to it.
    /// </summary>
    CanacelOperation = 12,
    TakeAndGetPicture = 13,
    TakeAndGetPictureProgress = 14,
    GetPebStatus = 15,
    ClearPebMemory = 16,
    ClearPebMemoryProgress = 17,
    ClearPebMemoryComplete = 18,
    PirCamError = 19,
    EventArrived = 20,
    Stop = 21,
}
