/*
 * Callback type that reports progress as a single integer step.
 */
namespace IXRIREL.CommandControl.PirCam
{
    public delegate void ProgressInfo(int step);
}
