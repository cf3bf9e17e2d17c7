// The cameras a range test (RangeTestControl) tests and how it tests one, which no part holds:
// written from the control's calls. The controller gives the panel's own range test
// (CommandControlController.RangeTestCameras).
using System;

/// <summary>
/// The range test's cameras: the ones the panel reports, each camera's time window and its test.
/// </summary>
internal abstract class DeviceModel
{
    internal abstract int[] Cameras();

    internal abstract RangeTestTime GetRangeTestTimeOfDay(int cameraId);

    internal abstract void Test(int cameraId, TimeSpan begin, TimeSpan end, int step);
}

/// <summary>
/// The time of day a camera is tested in, and the step (in minutes) between its tests.
/// </summary>
internal struct RangeTestTime
{
    internal TimeSpan TimeOfDayBegin;
    internal TimeSpan TimeOfDayEnd;
    internal long TimeOfDayStep;
}
