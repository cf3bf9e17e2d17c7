// Joined from IXRIREL's command and control (044 PirCam/ProgressInfo.cs).
namespace BraleNix.CommandControl.PirCam
{
    /// <summary>
    /// Called with the current step number of a long running operation.
    /// </summary>
    public delegate void ProgressInfo(int step);
}
