/*
 * Draws a vertical 24-hour timetable of hour labels and schedule bars. Each one is placed by
 * converting minutes of the day into a fraction of BarContainer's rendered height. Both handlers
 * re-run on SizeChanged, because the positions depend on actual heights that are only known after
 * layout.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
namespace Components.Calendar.ModifySchedule.Timetable
{
	internal partial class RecurrentTimetableView : UserControl
	{
		/// <summary>
		/// Minimum bar height in pixels, used for points in time and very short ranges.
		/// </summary>
		private int _pointInTimeRectangleHeight = 5;

		public RecurrentTimetableView()
		{
			InitializeComponent();
			LabelContainer.ItemsSource = CreateTimeLabels();
		}

		private List<TimeLabel> CreateTimeLabels()
		{
			// Times are in minutes: 18 becomes 1080, labelled 18:00.
			return new List<int>() { 0, 6, 12, 18, 24 }.Select(x => new TimeLabel()
			{
				Label = $"{x}:00",
				Time = 60 * x,
			}).ToList();
		}

		private void SetRectanglePositionAndHeight(Rectangle rectangle)
		{
			var timetableHeight = BarContainer.ActualHeight;
			var rectangleModel = rectangle.DataContext as RectangleModel;

			// A start of 1440 stands for a missing start time, so the bar is hidden.
			if (rectangleModel.StartTime == 1440)
			{
				rectangle.Height = 0;
				return;
			}

			double positionTop = rectangleModel.StartTime / 1440 * timetableHeight;
			rectangle.Margin = new Thickness(0, positionTop, 0, 0);

			double height = (rectangleModel.EndTime - rectangleModel.StartTime) / 1440 * timetableHeight;
			// Short or point bars get the minimum height. They are pulled up if they would run
			// past the bottom of the bar area.
			if (rectangleModel.PointInTime || height < _pointInTimeRectangleHeight)
			{
				rectangle.Height = _pointInTimeRectangleHeight;
				if (positionTop > timetableHeight - _pointInTimeRectangleHeight)
				{
					positionTop = timetableHeight - _pointInTimeRectangleHeight;
					rectangle.Margin = new Thickness(0, positionTop, 0, 0);
				}
				return;
			}

			// A reversed range draws nothing rather than a negative height.
			if (height < 0)
			{
				height = 0;
			}

			rectangle.Height = height;
		}

		private void RectangleContainer_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var itemsControl = sender as ItemsControl;

			if (itemsControl == null)
			{
				return;
			}

			foreach (var item in itemsControl.Items)
			{
				// Looks up each item's generated container and the Rectangle named in its
				// template, so every bar is repositioned.
				var itemsPresenter = (ContentPresenter)itemsControl.ItemContainerGenerator.ContainerFromItem(item);
				var rectangle = itemsPresenter.ContentTemplate.FindName("Rectangle", itemsPresenter) as Rectangle;
				SetRectanglePositionAndHeight(rectangle);
			}
		}

		private void LabelContainer_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var itemsControl = sender as ItemsControl;

			if (itemsControl == null)
			{
				return;
			}

			foreach (var item in itemsControl.Items)
			{
				var itemsPresenter = (ContentPresenter)itemsControl.ItemContainerGenerator.ContainerFromItem(item);
				var textBlock = itemsPresenter.ContentTemplate.FindName("Label", itemsPresenter) as TextBlock;
				SetLabelPosition(textBlock);
			}
		}

		private void SetLabelPosition(TextBlock textBlock)
		{
			if (textBlock == null)
			{
				return;
			}

			double timetableHeight = BarContainer.ActualHeight;
			var timeLabel = textBlock.DataContext as TimeLabel;
			if (timeLabel == null)
			{
				return;
			}

			double positionTop = timeLabel.Time / 1440 * timetableHeight;
			// The 0:00 label sits at the top edge, and 24:00 is raised by its full height to stay
			// inside. Other labels are centred on their line: 360 minutes on a 480-pixel bar gives
			// 120, minus half the label height.
			switch ((int)timeLabel.Time)
			{
				case 0:
					break;
				case 1440:
					positionTop -= textBlock.ActualHeight;
					break;
				default:
					positionTop -= textBlock.ActualHeight / 2;
					break;
			}

			textBlock.Margin = new Thickness(0, positionTop, 0, 0);
		}

		private class TimeLabel
		{
			public string Label { get; set; }

			public double Time { get; set; }
		}
	}
}
