using System;
using System.Collections.Generic;
using System.Windows.Forms;

internal sealed class TimeOffsetMenuBuilder
{
    /// <summary>
    /// Weak references let menus that are thrown away be collected; entries whose target is dead
    /// are pruned on the next scroll.
    /// </summary>
    private readonly IList<WeakReference> _labels;
    private readonly IList<WeakReference> _trackBars;
    private readonly string _title;
    private readonly int _minimum;
    private readonly int _maximum;
    private int _value;

    internal TimeOffsetMenuBuilder(string title, int minimum, int maximum)
    {
        this._labels = new List<WeakReference>();
        this._trackBars = new List<WeakReference>();
        this._title = title;
        this._minimum = minimum;
        this._maximum = maximum;
        // The value starts at the minimum and is shared by every menu item this object builds.
        this._value = minimum;
    }

    internal int GetCurrentValue()
    {
        return this._value;
    }

    internal ToolStripMenuItem BuildMenuItem()
    {
        ToolStripMenuItem menuItem = new ToolStripMenuItem(this._title);
        ToolStripItem label = menuItem.DropDownItems.Add(FormatValue(this._value));
        this._labels.Add(new WeakReference(label));
        TrackBar trackBar = CreateTrackBar(this._minimum, this._maximum);
        this._trackBars.Add(new WeakReference(trackBar));
        trackBar.Value = this._value;
        trackBar.Scroll += new EventHandler(this.TrackBar_Scroll);
        // The track bar is placed above the value label.
        menuItem.DropDownItems.Insert(0, new ToolStripControlHost(trackBar));
        return menuItem;
    }

    private void TrackBar_Scroll(object sender, EventArgs e)
    {
        int value = (sender as TrackBar).Value;
        string text = FormatValue(value);
        this._value = value;
        foreach (ToolStripItem label in AliveTargets<ToolStripItem>(this._labels))
        {
            label.Text = text;
        }

        foreach (TrackBar trackBar in AliveTargets<TrackBar>(this._trackBars))
        {
            // The bar that raised the event is skipped; setting Value from code does not raise
            // Scroll, so there is no feedback loop.
            if (trackBar != sender)
            {
                trackBar.Value = value;
            }
        }
    }

    private static IEnumerable<T> AliveTargets<T>(IList<WeakReference> references) where T : class
    {
        List<WeakReference> dead = new List<WeakReference>();
        List<T> alive = new List<T>();
        foreach (WeakReference reference in references)
        {
            T target = reference.Target as T;
            if (target != null)
            {
                alive.Add(target);
            }
            else
            {
                dead.Add(reference);
            }
        }

        foreach (WeakReference reference in dead)
        {
            references.Remove(reference);
        }

        return alive;
    }

    private static TrackBar CreateTrackBar(int minimum, int maximum)
    {
        return new TrackBar
                   {
                       Minimum = minimum,
                       Maximum = maximum,
                       TickFrequency = 10,
                       AutoSize = false,
                       Width = 300
                   };
    }

    private static string FormatValue(int value)
    {
        return value.ToString(System.Globalization.CultureInfo.CurrentCulture);
    }
}
