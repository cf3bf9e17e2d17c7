/*
 * Keeps one shared integer between minimum and maximum and lets any number of menus edit it. Each
 * BuildMenuItem call adds a submenu that holds a track bar and a text item, and keeps both only
 * through weak references so discarded menus can be collected. Moving any track bar stores the
 * value, sets the text of every live label and moves the other track bars to match. Dead
 * references are pruned along the way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

internal sealed class SliderMenuItem
{
	private readonly IList<WeakReference> labelItems;

	private readonly IList<WeakReference> trackBars;

	private readonly string caption;

	private readonly int minimum;

	private readonly int maximum;

	private int currentValue;

	internal SliderMenuItem(string caption, int minimum, int maximum)
	{
		labelItems = new List<WeakReference>();
		trackBars = new List<WeakReference>();
		this.caption = caption;
		this.minimum = minimum;
		this.maximum = maximum;
		// Starts at minimum, so the first track bar's Value is within its range.
		currentValue = minimum;
	}

	internal int GetValue()
	{
		return currentValue;
	}

	internal ToolStripMenuItem BuildMenuItem()
	{
		ToolStripMenuItem menuItem = new ToolStripMenuItem(caption);
		// The label is added first and the track bar is inserted at index 0 below, so the track
		// bar ends up above the label.
		ToolStripItem labelItem = menuItem.DropDownItems.Add(FormatValue(currentValue));
		labelItems.Add(new WeakReference(labelItem));
		TrackBar trackBar = CreateTrackBar(minimum, maximum);
		trackBars.Add(new WeakReference(trackBar));
		// Value is set after CreateTrackBar has set Minimum and Maximum.
		trackBar.Value = currentValue;
		trackBar.Scroll += OnTrackBarScroll;
		menuItem.DropDownItems.Insert(0, new ToolStripControlHost(trackBar));
		return menuItem;
	}

	private void OnTrackBarScroll(object sender, EventArgs e)
	{
		int trackBarValue = (sender as TrackBar).Value;
		string trackBarValueText = FormatValue(trackBarValue);
		currentValue = trackBarValue;
		foreach (ToolStripItem item in GetLiveTargets<ToolStripItem>(labelItems))
		{
			item.Text = trackBarValueText;
		}
		foreach (TrackBar trackBar in GetLiveTargets<TrackBar>(trackBars))
		{
			// The sender already holds the value.
			if ((object)trackBar != sender)
			{
				trackBar.Value = trackBarValue;
			}
		}
	}

	/// <summary>
	/// Collects the targets that are still alive and of type T, and removes the rest from the list
	/// only after the loop, because removing during foreach would invalidate the enumerator. An
	/// entry whose target is of another type is removed as well.
	/// </summary>
	private static IEnumerable<T> GetLiveTargets<T>(IList<WeakReference> references) where T : class
	{
		List<WeakReference> deadReferences = new List<WeakReference>();
		List<T> liveTargets = new List<T>();
		foreach (WeakReference reference in references)
		{
			T target = reference.Target as T;
			if (target != null)
			{
				liveTargets.Add(target);
			}
			else
			{
				deadReferences.Add(reference);
			}
		}
		foreach (WeakReference deadReference in deadReferences)
		{
			references.Remove(deadReference);
		}
		return liveTargets;
	}

	private static TrackBar CreateTrackBar(int minimum, int maximum)
	{
		TrackBar trackBar = new TrackBar();
		trackBar.Minimum = minimum;
		trackBar.Maximum = maximum;
		trackBar.TickFrequency = 10;
		// AutoSize is off so that the fixed width of 300 pixels is kept.
		trackBar.AutoSize = false;
		trackBar.Width = 300;
		return trackBar;
	}

	private static string FormatValue(int minutes)
	{
		// Splits minutes into the hours and minutes of a DateTime, so 135 gives 2:15, and passes
		// it along with 135 itself. A value of 1440 or more, or a negative value, makes the
		// DateTime constructor throw ArgumentOutOfRangeException.
		return string.Format(StringResolver.GetString(1527015626), new DateTime(2000, 1, 1, minutes / 60, minutes % 60, 0), minutes);
	}
}
