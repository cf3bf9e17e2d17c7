/*
 * Holds the month and week calendar views as screens of one container and switches which of them
 * is the ActiveScreen through the two view commands. The "select today" and "remove day selection"
 * requests are not handled here; they go out as region messages to whatever subscribes to the same
 * region. The constructor subscribes to the region and registers the month view first, which makes
 * it the default on the first activation. The region subscription is released only when the
 * container is disposed.
 */
using System.Linq;
using System.Windows.Input;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Month;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Week;
using Components.Calendar.Scheduler.Messages;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;

namespace Components.Calendar.Scheduler.CalendarScheduler
{
    internal sealed class CalendarSchedulerViewModel : SingleActiveScreenBase, ICalendarSchedulerViewModel
    {
        private readonly IWeekViewModel weekViewModel;
        private readonly IMonthViewModel monthViewModel;
        private IRegionService regionService;

        public CalendarSchedulerViewModel(IRegionService regionService, IWeekViewModel weekViewModel, IMonthViewModel monthViewModel)
        {
            this.regionService = regionService;
            this.weekViewModel = weekViewModel;
            this.monthViewModel = monthViewModel;

            this.regionService.SubscribeToRegion(this);

            // Adding order matters: AvailableScreens.First() in OnActivateScreen picks the month
            // view because it is added before the week view.
            AddScreen(monthViewModel);
            AddScreen(weekViewModel);

            GoToMonthViewCommand = new DelegateCommand(GoToMonthView);
            GoToWeekViewCommand = new DelegateCommand(GoToWeekView);
            SelectTodayCommand = new DelegateCommand(SelectToday);
        }

        public ICommand GoToWeekViewCommand { get; private set; }

        public ICommand GoToMonthViewCommand { get; private set; }

        public ICommand SelectTodayCommand { get; private set; }

        public void RequestResettingDaySelection()
        {
            regionService.NotifyRegion(new CalendarRemoveSelection());
        }

        protected override void OnActivateScreen()
        {
            // On the first activation no view has been chosen yet, so the month view is made
            // active. On later activations the view that was active before is reactivated rather
            // than reset to month.
            if (ActiveScreen == null)
            {
                ActiveScreen = AvailableScreens.First();
            }
            else
            {
                ActiveScreen.Activate();
            }
        }

        protected override void OnActiveScreenChanged(IScreen oldScreen, IScreen newScreen)
        {
            // A null new screen returns before the base handling runs, so clearing ActiveScreen
            // does not go through the base change logic.
            if (newScreen == null)
            {
                return;
            }

            base.OnActiveScreenChanged(oldScreen, newScreen);
        }

        protected override void OnDisposeScreenContainer()
        {
            regionService.UnsubscribeFromRegion(this);
        }

        private void GoToMonthView()
        {
            // The view being left is deactivated explicitly before the other one is assigned to
            // ActiveScreen.
            weekViewModel.Deactivate();
            ActiveScreen = monthViewModel;
        }

        private void GoToWeekView()
        {
            monthViewModel.Deactivate();
            ActiveScreen = weekViewModel;
        }

        private void SelectToday()
        {
            regionService.NotifyRegion(new SelectTodayMessage());
        }
    }
}
