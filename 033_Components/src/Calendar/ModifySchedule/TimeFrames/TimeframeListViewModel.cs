/*
 * Holds the editable list of schedule time frames and copies them into and out of a
 * SchedulePackage. Each added row and its day icons are wired to TimeframeChanged. As a result,
 * any property edit, like a removal from the collection, goes through
 * NotifyRegionTimeframesChanged. That method re-runs validation and broadcasts a
 * TimeframesModified message built by BuildApiTimeFrames. Count changes recolour the rows and
 * refresh whether the add command is enabled, capped at TimeFrameMax. IsRecurrentValueChanged
 * messages park the rows in a cache when recurrence is switched off and put them back when it is
 * switched on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Components.Api.Models;
using Components.Calendar.ModifySchedule.Messages;
using Components.Calendar.ModifySchedule.Services;
using Components.Framework.AtsApiIntegration;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Validation.Extensions;

namespace Components.Calendar.ModifySchedule.TimeFrames
{
	internal class TimeframeListViewModel :
		ScreenBase,
		ITimeframeListViewModel,
		IRegionMessageHandler<IsRecurrentValueChanged>
	{
		private readonly Framework.Validation.IValidator validator;
		private readonly IModifyScheduleService modifyScheduleService;
		private readonly IRegionService regionService;

		/// <summary>
		/// Rows set aside when a non-recurrent message arrives, and re-added when recurrence is
		/// switched back on.
		/// </summary>
		private List<TimeframeViewModel> timeframesCache;

		private bool isExpanded;

		private bool isRecurrent;

		public TimeframeListViewModel(
			Framework.Validation.IValidator validator,
			IModifyScheduleService modifyScheduleService,
			IRegionService regionService,
			IMinetecApiService apiService)
		{
			this.validator = validator;
			this.modifyScheduleService = modifyScheduleService;
			this.regionService = regionService;			
			Timeframes = new ObservableCollection<TimeframeViewModel>();
			AddTimeframeCommand = new DelegateCommand(AddTimeframe, CanAddTimeframe);
			DeleteTimeframeCommand = new DelegateCommand<TimeframeViewModel>(DeleteTimeframe);
			Timeframes.CollectionChanged += TimeframeListChanged;
			// Starts recurrent and collapsed; adding any row expands the list.
			IsRecurrent = true;
			IsExpanded = false;
			TimeFrameMax = apiService.TimeFrameMax;
			// Registers for region messages such as IsRecurrentValueChanged; OnDisposeScreen
			// unregisters.
			regionService.SubscribeToRegion(this);
		}

		public DelegateCommand AddTimeframeCommand { get; private set; }

		public System.Windows.Input.ICommand DeleteTimeframeCommand { get; private set; }

		public bool IsExpanded
		{
			get { return this.isExpanded; }
			set { this.Set(ref this.isExpanded, value, nameof(IsExpanded)); }
		}

		public bool IsRecurrent
		{
			get { return this.isRecurrent; }
			set { this.Set(ref this.isRecurrent, value, nameof(IsRecurrent)); }
		}

		public int TimeFrameMax { get; private set; }

		public ObservableCollection<TimeframeViewModel> Timeframes { get; private set; }

		public void LoadFrom(SchedulePackage requestedSchedulePackage)
		{
			// Clears first, so a non-recurrent package or one with null TimeFrames leaves the list
			// empty.
			this.Timeframes.Clear();
			if (requestedSchedulePackage.IsNonRecurrent || requestedSchedulePackage.Schedule.TimeFrames == null)
			{
				return;
			}
			requestedSchedulePackage.Schedule.TimeFrames
				.ForEach(x => this.AddTimeframe(MapFromApiTimeFrame(x)));

			// A new package with no stored time frames gets one default row: every day, 0 to 1440.
			if (requestedSchedulePackage.IsNew && this.Timeframes.Count == 0)
			{
				this.AddTimeframe();
			}
		}

		public void SaveTo(SchedulePackage schedulePackage)
		{
			// Replaces the schedule's list with a freshly built one, so rows removed in the editor
			// disappear from the package.
			schedulePackage.Schedule.TimeFrames = BuildApiTimeFrames();
		}

		public void HandleRegionMessage(IsRecurrentValueChanged message)
		{
			if (message.IsRecurrent == false)
			{
				// Copies the rows before clearing so they can be restored later; their change
				// handlers stay attached.
				this.timeframesCache = new List<TimeframeViewModel>(this.Timeframes);
				this.Timeframes.Clear();
				this.IsExpanded = false;
				this.IsRecurrent = false;
				QuantityChanged();
				NotifyRegionTimeframesChanged();
				return;
			}
			this.IsRecurrent = true;
			this.IsExpanded = true;
			// Restores the parked rows in their original order and adds a default row if there
			// were none.
			foreach (var timeframe in this.timeframesCache)
			{
				Timeframes.Add(timeframe);
			}

			if (this.Timeframes.Count == 0)
			{
				this.AddTimeframe();
			}

			QuantityChanged();
			// Raised explicitly so bindings to the Timeframes property refresh after the rows are
			// put back.
			NotifyPropertyChanged(nameof(this.Timeframes));
			NotifyRegionTimeframesChanged();
		}

		public Framework.Validation.ValidationResult Validate(Framework.Validation.ValidationMode validationMode)
		{
			return validator.Validate(this, validationMode);
		}

		protected override void OnActivateScreen()
		{
			// no-op
		}

		protected override void OnDeactivateScreen()
		{
			// no-op
		}

		protected override void OnDisposeScreen()
		{
			regionService.UnsubscribeFromRegion(this);
		}

		private TimeframeViewModel MapFromApiTimeFrame(TimeFrame timeFrame)
		{
			// API sentinels become empty fields: a start of 1440 and an end of 0 map to null.
			// BuildApiTimeFrames applies the reverse mapping.
			var timeFrameViewModel = new TimeframeViewModel
			{
				StartTime = timeFrame.StartTime == 1440
						? (int?)null
						: timeFrame.StartTime,
				EndTime = timeFrame.EndTime == 0
						? (int?)null
						: timeFrame.EndTime,
			};

			var dayOfWeekIcons = CreateDayOfWeekIcons();
			// Selects each icon whose day appears in the API time frame's Days; the other icons
			// stay unselected.
			foreach (var dayOfWeekIcon in dayOfWeekIcons)
			{
				var apiDayOfWeek = dayOfWeekIcon.DayOfWeek.ToApiDayOfWeek();
				if (timeFrame.Days.Any(x => x == apiDayOfWeek))
				{
					dayOfWeekIcon.IsSelected = true;
				}
			}

			timeFrameViewModel.DayOfWeekIcons = dayOfWeekIcons;
			return timeFrameViewModel;
		}

		private bool CanAddTimeframe()
		{
			// With a TimeFrameMax of 5, adding is enabled for 0 to 4 rows and disabled at 5.
			return this.Timeframes.Count < TimeFrameMax;
		}

		private void QuantityChanged()
		{
			SetColors();
			AddTimeframeCommand.NotifyCanExecuteChanged();
		}

		private void DeleteTimeframe(TimeframeViewModel toDelete)
		{
			// Detaches both handlers so a deleted row stops notifying the region. The Remove below
			// still notifies once, through TimeframeListChanged.
			toDelete.PropertyChanged -= TimeframeChanged;
			toDelete.DayOfWeekIcons
				.ForEach(x => x.PropertyChanged -= TimeframeChanged);

			Timeframes.Remove(toDelete);

			QuantityChanged();
		}

		private void AddTimeframe()
		{
			var timeframeViewModel = new TimeframeViewModel
			{
				DayOfWeekIcons = CreateDayOfWeekIcons()
			};

			// Only the first row gets defaults: all days selected and the whole day, 0 to 1440.
			// Later rows start blank.
			if (Timeframes.Any() == false)
			{
				timeframeViewModel.DayOfWeekIcons.ForEach(x => x.IsSelected = true);
				timeframeViewModel.StartTime = 0;
				timeframeViewModel.EndTime = 1440;
			}

			AddTimeframe(timeframeViewModel);
		}

		private void AddTimeframe(TimeframeViewModel timeframeViewModel)
		{
			this.IsExpanded = true;

			// Hooks the row and each day icon, so toggling a day or editing a time broadcasts the
			// new list.
			timeframeViewModel.DayOfWeekIcons.ForEach(x => x.PropertyChanged += TimeframeChanged);
			timeframeViewModel.PropertyChanged += TimeframeChanged;

			Timeframes.Add(timeframeViewModel);

			QuantityChanged();
		}

		private List<DayOfWeekIcon> CreateDayOfWeekIcons()
		{
			return modifyScheduleService.GetDayOfWeekAbbreviations()
				.Select(dayOfWeek => new DayOfWeekIcon
				{
					Name = dayOfWeek.Name,
					DayOfWeek = dayOfWeek.DayOfWeek,
				})
				.ToList();
		}

		private void TimeframeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			NotifyRegionTimeframesChanged();
		}

		private void TimeframeListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
		{
			// Only removals are forwarded to the region from here; additions are not.
			if (eventArgs.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				return;
			}
			NotifyRegionTimeframesChanged();
		}

		private void NotifyRegionTimeframesChanged()
		{
			// Re-runs validation on invalid fields before broadcasting, so the message is sent
			// after overlap flags are refreshed.
			this.validator.RevalidateAllInvalid(this);
			var timeframesModified = new TimeframesModified { TimeFrames = BuildApiTimeFrames() };
			this.regionService.NotifyRegion(timeframesModified);
		}

		private List<TimeFrame> BuildApiTimeFrames()
		{
			// Index is 1-based, so the third row gets Index 3. Days holds only the selected days,
			// and empty times map back to their sentinels.
			return Timeframes
				.Select((timeFrame, index) => new TimeFrame
				{
					Days = timeFrame.DayOfWeekIcons
						.Where(x => x.IsSelected)
						.Select(x => x.DayOfWeek.ToApiDayOfWeek())
						.ToList(),
					EndTime = timeFrame.EndTime.GetValueOrDefault(),
					StartTime = timeFrame.StartTime.HasValue
						? (int)timeFrame.StartTime
						: 1440,
					Index = index + 1,
				})
				.ToList();
		}

		private void SetColors()
		{
			// Colours follow list position, so after a deletion the remaining rows are recoloured
			// starting from index 0.
			const int startingColorIndex = 0;
			for (var i = 0; i < Timeframes.Count; i++)
			{
				var colorIndex = startingColorIndex + i;
				Timeframes[i].Color = modifyScheduleService.GetColor(colorIndex);
			}
		}
	}
}
