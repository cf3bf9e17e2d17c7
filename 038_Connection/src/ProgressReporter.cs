/*
 * Runs a work delegate that reports percentages and turns each rise into steps of this task's
 * weight, then reports 100 once the work returns.
 */
using System;

internal sealed class ProgressReporter : PanelTaskBase
{
    private readonly Action<Action<int>> work;
    private int reported;

    internal ProgressReporter(int weight, string description, Action<Action<int>> action) : base(weight, description)
    {
        work = action;
    }

    internal override void ExecuteWorker()
    {
        reported = 0;
        work(Report);
        Report(100);
    }

    private void Report(int percent)
    {
        // With weight 40, a report of 50 gives 20 units and adds a step; a later report of 45
        // gives 18 and adds nothing.
        int done = GetWeight() * percent / 100;
        if (done > reported)
        {
            _AddStep(done - reported, string.Format(StringResolver.Lookup(1061049717), percent));
            reported = done;
        }
    }
}
