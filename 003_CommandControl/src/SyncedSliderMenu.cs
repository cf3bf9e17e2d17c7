/*
 * Keeps any number of menu copies of one slider option in step. Each CreateMenuItem call builds a
 * track bar above a text item. Scrolling any bar updates the shared value, every label and every
 * other bar. Controls are held through weak references so discarded menus can be collected, and
 * dead references are pruned each time the lists are walked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

internal sealed class SyncedSliderMenu
{
	readonly IList<WeakReference> itemCtrls;
	readonly IList<WeakReference> trackCtrls;
	readonly string optionLabel;
	readonly int start;
	readonly int finish;
	int newValue;

	internal SyncedSliderMenu(string label, int start, int finish)
	{
		this.itemCtrls = new List<WeakReference>();
		this.trackCtrls = new List<WeakReference>();
		this.optionLabel = label;
		this.start = start;
		this.finish = finish;
		this.newValue = start;
	}

	internal int GetValue()
	{
		return this.newValue;
	}

	internal ToolStripMenuItem CreateMenuItem()
	{
		var result = new ToolStripMenuItem(this.optionLabel);
		// Make reference to the control
		var item = result.DropDownItems.Add(GetOption(this.newValue));
		this.itemCtrls.Add(new WeakReference(item));
		var control = GetTrackBar(this.start, this.finish);
		this.trackCtrls.Add(new WeakReference(control));
		control.Value = this.newValue;
		control.Scroll += OnScroll;
		// Inserting at index 0 puts the slider above the text item added earlier.
		result.DropDownItems.Insert(0, new ToolStripControlHost(control));
		return result;
	}

	void OnScroll(object sender, EventArgs e)
	{
		var value = (sender as TrackBar).Value;
		var label = GetOption(value);
		this.newValue = value;
		foreach (var item in GetReferencesOf<ToolStripItem>(this.itemCtrls))
		{
			item.Text = label;
		}
		// The sender is skipped because it already shows the new value.
		foreach (var trk in GetReferencesOf<TrackBar>(this.trackCtrls).Where(trk => trk != sender))
		{
			trk.Value = value;
		}
	}

	static IEnumerable<T> GetReferencesOf<T>(IList<WeakReference> refs) where T : class
	{
		var collection = new List<WeakReference>();
		var elements = new List<T>();
		foreach (var reference in refs)
		{
			var control = reference.Target as T;
			if (control == null)
			{
				// Store dead link for later removal.
				collection.Add(reference);
				continue;
			}
			elements.Add(control);
		}
		// Remove dead links
		foreach (var reference in collection)
		{
			refs.Remove(reference);
		}
		return elements;
	}

	static TrackBar GetTrackBar(int start, int finish)
	{
		return new TrackBar
		{
			Minimum = start,
			Maximum = finish,
			TickFrequency = 10,
			AutoSize = false,
			Width = 300
		};
	}

	/// <summary>
	/// Treats the value as minutes of a day, so 90 becomes 1 hour 30 minutes. The value must be 0
	/// to 1439, because DateTime rejects an hour of 24 or more and a negative minute.
	/// </summary>
	static string GetOption(int value)
	{
		return string.Format(ResourceStrings.Get(366790776), new DateTime(2000, 1, 1, (value /60), (value %60), 0), value);
	}
}
