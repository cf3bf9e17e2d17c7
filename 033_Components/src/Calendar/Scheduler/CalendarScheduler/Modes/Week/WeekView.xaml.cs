/*
 * Code-behind for a week calendar view. It fills a label column with thirteen two-hour marks from
 * 0:00 to 24:00, spaces them down the column whenever its size changes, stops mouse presses on the
 * grid from bubbling up, and has the view model rebuild its special-days menu before the context
 * menu opens.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Week
{
	internal partial class WeekView
	{
		public WeekView()
		{
			InitializeComponent();

			CreateHourLabelList();
		}

		private void CalendarGridOnMouseDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
		}

		private void CalendarGrid_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			var vm = DataContext as WeekViewModel;
			vm?.RecalculateSpecialDaysMenu();
		}

		private void CreateHourLabelList()
		{
			// Indices 0 to 12 are doubled into hours, so the labels run 0:00, 2:00 and so on up to
			// 24:00.
			var list = Enumerable.Range(0, 13).Select(GetHourLabel).ToList();
			HourLabels.ItemsSource = list;
		}

		private string GetHourLabel(int hour)
		{
			return string.Format("{0}:00", hour * 2);
		}

		private void HourLabels_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var itemsControl = sender as ItemsControl;
			if (itemsControl == null)
				return;

			for (var i = 0; i < itemsControl.Items.Count; i++)
			{
				// Each item's container must already be generated, or the cast result is null.
				var container = (ContentPresenter)HourLabels.ItemContainerGenerator.ContainerFromItem(itemsControl.Items[i]);
				var textBlock = container.ContentTemplate.FindName("HourLabel", container) as TextBlock;
				SetHourLabelPosition(textBlock, i);
			}
		}

		private void SetHourLabelPosition(TextBlock textBlock, int itemIndex)
		{
			if (textBlock == null)
				return;

			var rowHeight = HourLabels.ActualHeight / HourLabels.Items.Count;
			var heightDifference = rowHeight - textBlock.ActualHeight;
			// Example: a 650-high column with 13 items gives rows of 50; a 14-high label adds
			// 36/12 = 3, so label 2 sits at 106.
			if (heightDifference > 0)
				rowHeight += (heightDifference / 12);

			var topSpacing = rowHeight * itemIndex;
			textBlock.Margin = new Thickness(0, topSpacing, 0, 0);
		}
	}
}
