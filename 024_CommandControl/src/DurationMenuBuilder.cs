/*
 * Builds drop-down menu items that each host a TrackBar running from 1 to 252, together with a
 * label that shows the chosen timeout, and keeps every copy it creates in sync. Values below 128
 * mean seconds; from 128 up, the value minus 125 gives minutes. Labels and track bars are held
 * only through weak references, so discarded menus can be collected, and UpdateValue removes dead
 * entries as it passes a scroll on to the others.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

sealed class DurationMenuBuilder
{
    int loadTimeoutSeconds;
    readonly IList<WeakReference> labels = new List<WeakReference>();
    readonly IList<WeakReference> trackBars = new List<WeakReference>();
    
    internal DurationMenuBuilder()
    {
        loadTimeoutSeconds = 1;
    }
    
    internal int GetDisplayIndex()
    {
        var seconds = loadTimeoutSeconds;
        // For example, 130 gives 5, the same number that LabelFor shows as minutes; below 128 the
        // value comes back unchanged.
        if (seconds >= 128)
            return seconds - 128 + 3;
        return seconds - 1 + 1;
    }
    
    internal int IsMinutesMode()
    {
        return loadTimeoutSeconds >= 128 ? 1 : 0;
    }

    internal ToolStripMenuItem CreateMenuItem()
    {
        var item = new ToolStripMenuItem(Resources2.GetCloseText());
        var label = item.DropDownItems.Add(LabelFor(loadTimeoutSeconds));
        labels.Add(new WeakReference(label));

        var trackBar = CreateTrackBar();
        trackBars.Add(new WeakReference(trackBar));
        trackBar.Value = loadTimeoutSeconds;
        trackBar.Scroll += UpdateValue;

        // Inserted at index 0 so that the slider sits above the label that was added earlier.
        item.DropDownItems.Insert(0, new ToolStripControlHost(trackBar));
        return item;
    }

    void UpdateValue(object sender, EventArgs e)
    {
        var value = ((TrackBar)sender).Value;
        var text = LabelFor(value);
        loadTimeoutSeconds = value;
        foreach (var label in Filter<ToolStripItem>(labels))
            label.Text = text;
        // The sender is skipped because it already holds the new value.
        foreach (var trackBar in Filter<TrackBar>(trackBars))
            if (trackBar != sender)
                trackBar.Value = value;
    }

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
        return new TrackBar { Minimum = 1, Maximum = 252, TickFrequency = 10, AutoSize = false, Width = 300 };
    }

    static string LabelFor(int value)
    {
        int seconds = value - 1 + 1;
        int minutes = value - 128 + 3;
        return (value < 128 ? TimeSpan.FromSeconds(seconds) : TimeSpan.FromMinutes(minutes)).ToString();
    }
}
