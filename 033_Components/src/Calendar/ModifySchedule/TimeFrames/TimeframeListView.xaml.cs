/*
 * Moves keyboard focus after a time frame is removed from the Timeframes items control. If rows
 * remain, focus goes to the start-time text box of a neighbouring row. If none remain, focus goes
 * to the add button.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Components.Framework.Wpf.Controls;

namespace Components.Calendar.ModifySchedule.TimeFrames
{
	internal partial class TimeFrameListView : UserControl
	{
		public TimeFrameListView()
		{
			InitializeComponent();

			((System.Collections.Specialized.INotifyCollectionChanged)Timeframes.Items).CollectionChanged += OnCollectionChanged;
		}

		private void OnCollectionChanged(
			object sender,
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				return;
			}
			if (Timeframes.HasItems)
			{
				// Picks the row just above the removed one, or index 0 when the first row was
				// removed. Example: removing index 3 focuses index 2, and removing index 0 focuses
				// the row that is now first.
				var index = (e.OldStartingIndex > 0) ? e.OldStartingIndex - 1 : e.OldStartingIndex;
				var container = (ContentPresenter)Timeframes.ItemContainerGenerator.ContainerFromIndex(index);
				if (!(container.ContentTemplate.FindName("StartTimeTimePicker", container) is TimePicker timePicker))
				{
					return;
				}
				if (!(timePicker.FindName("TextInput") is TextBox setFocusControl))
				{
					return;
				}
				setFocusControl.Focus();
				return;
			}
			if (!(TimeframesExpander.FindName("AddNewTimeframeButton") is Button setFocusControl2))
			{
				return;
			}
			setFocusControl2.Focus();
		}

		/// <summary>
		/// Marks the mouse button event handled so it stops bubbling up to parent elements.
		/// </summary>
		private void PreventBubblingEvent(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
		}
	}
}
