/*
 * Builds menu items that host a TrackBar running from 2 to 255 with a label under it, stores the
 * chosen value as minutes, and copies each scroll to every live label and slider through lists of
 * weak references.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

sealed class TimeMenuBuilder
{
    int minutes;
    readonly IList<WeakReference> labels = new List<WeakReference>();
    readonly IList<WeakReference> trackBars = new List<WeakReference>();

    internal TimeMenuBuilder()
    {
        minutes = 2;
    }

    /// <summary>
    /// Top of the slider range; selecting it shows a fixed resource text instead of a time.
    /// </summary>
    static int maximumValue = 255;

    internal int GetMinutes()
    {
        return minutes;
    }

    internal ToolStripMenuItem CreateMenuItem()
    {
        var item = new ToolStripMenuItem(Resources2.GetCancelText());
        var label = item.DropDownItems.Add(LabelFor(minutes));
        labels.Add(new WeakReference(label));

        var trackBar = CreateTrackBar();
        trackBars.Add(new WeakReference(trackBar));
        trackBar.Value = minutes;
        trackBar.Scroll += UpdateValue;

        item.DropDownItems.Insert(0, new ToolStripControlHost(trackBar));
        return item;
    }

    void UpdateValue(object sender, EventArgs e)
    {
        var value = ((TrackBar)sender).Value;
        var text = LabelFor(value);
        minutes = value;
        foreach (var label in Filter<ToolStripItem>(labels))
            label.Text = text;
        foreach (var trackBar in Filter<TrackBar>(trackBars))
            if (trackBar != sender)
                trackBar.Value = value;
    }

    /// <summary>
    /// Returns a separate list, so callers iterate over a snapshot while stale references are
    /// removed from the source list.
    /// </summary>
    static IEnumerable<T> Filter<T>(IList<WeakReference> list) where T : class
    {
        var stale = new List<WeakReference>();
        var live = new List<T>();
        foreach (var wr in list)
        {
            var item = wr.Target as T;
            if (item != null)
                live.Add(item);
            else
                stale.Add(wr);
        }
        foreach (var wr in stale)
            list.Remove(wr);
        return live;
    }

    static TrackBar CreateTrackBar()
    {
        return new TrackBar { Minimum = 2, Maximum = 255, TickFrequency = 10, AutoSize = false, Width = 300 };
    }

    static string LabelFor(int value)
    {
        if (value == maximumValue)
            return Resources2.GetSecondaryText();
        // Shows the minutes as a time of day on a fixed date, followed by the raw count. For
        // example, 90 gives hour 1 and minute 30, followed by 90. Because 255 returns early above,
        // the hour is never more than 4.
        return string.Format("{0}: {1}", new DateTime(2000, 1, 1, value / 60, value % 60, 0), value);
    }
}
