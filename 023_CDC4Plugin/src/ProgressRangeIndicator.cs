/*
 * Maps a sub-task's 0 to 100 percent onto the range from minimum to maximum of an outer indicator;
 * Start reports minimum and Finish reports maximum.
 */
using System;
using UdPluginApi.Utilities;

internal sealed class ProgressRangeIndicator
			: IUdProgressIndicator
{
	private readonly IUdProgressIndicator inner;
	private readonly int minimum;
	private readonly int maximum;

	internal ProgressRangeIndicator(IUdProgressIndicator inner, int minimum, int maximum)
	{
		this.inner = inner;
		this.minimum = minimum;
		this.maximum = maximum;
	}

	void IUdProgressIndicator.Cancel()
	{
		inner.Cancel();
	}

	void IUdProgressIndicator.Finish()
	{
		inner.Progress(maximum, null);
	}

	public void Progress(int percent, string text)
	{
		// With minimum 20, maximum 60 and percent 50, this reports 20 + 50*40/100 = 40. Integer
		// division truncates, and results above maximum are capped.
		inner.Progress(Math.Min(minimum + ((percent * (maximum - minimum)) / 100), maximum), text);
	}

	void IUdProgressIndicator.Start(string text, int total)
	{
		inner.Progress(minimum, text);
	}

	void IUdProgressIndicator.Warn(string text, Exception exception)
	{
		inner.Warn(text, exception);
	}
}
