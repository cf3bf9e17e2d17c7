using System.Linq;
using System.Windows.Input;
using Components.Calendar.Scheduler.Filters.Models;
using Components.Calendar.Scheduler.Messages;
using Components.Framework.AtsApiIntegration;
using Components.Framework.AtsApiIntegration.Notifications;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;
using Components.Framework.Notifications;

namespace Components.Calendar.Scheduler.Filters
{
    /// <summary>
    /// Lists the schedules, object types, functions and parameters the user can filter the
    /// calendar by; applying sends the chosen ones to the region as FilterApplied.
    /// </summary>
    internal sealed class FiltersViewModel : ScreenBase, IFiltersViewModel,
        IRegionMessageHandler<RequestFiltersViewClearFilters>,
        IEventHandler<ScheduleAddedOrModifiedEvent>
    {
        private readonly IMinetecApiService apiService;
        private readonly IRegionService regionService;
        private readonly IEventAggregator eventAggregator;

        public FiltersViewModel(IMinetecApiService apiService, IRegionService regionService, IEventAggregator eventAggregator)
        {
            this.apiService = apiService;
            this.regionService = regionService;
            this.eventAggregator = eventAggregator;
            this.regionService.SubscribeToRegion(this);
            this.eventAggregator.Subscribe(this);

            Schedules = new ObservableRangeCollection<FilterItem>();
            ObjectTypes = new ObservableRangeCollection<FilterItem>(apiService.AllActionTypes()
                .Select(x => new FilterItem { Id = (int)x.Type, DisplayName = x.DisplayName }));
            Functions = new ObservableRangeCollection<FilterItem>(apiService.AllActions()
                .Select(x => new FilterItem { CategoryId = x.ActionTypeId, Id = x.Id, DisplayName = x.Description }));
            // Parameters are kept per action type, so the same id of two object types stays apart.
            Parameters = new ObservableRangeCollection<FilterItem>(apiService.AllActions()
                .Where(x => x.Param1 != null)
                .SelectMany(x => x.Param1.Select(p => new { x.ActionTypeId, p.Key, p.Value }))
                .GroupBy(x => new { x.ActionTypeId, x.Key })
                .Select(x => new FilterItem { CategoryId = x.Key.ActionTypeId, Id = x.Key.Key, DisplayName = x.First().Value }));
            LoadSchedules();

            ApplyFiltersCommand = new DelegateCommand(ApplyFilters);
            ClearFiltersCommand = new DelegateCommand(ClearFilters);
        }

        public ObservableRangeCollection<FilterItem> Schedules { get; private set; }

        public ObservableRangeCollection<FilterItem> ObjectTypes { get; private set; }

        public ObservableRangeCollection<FilterItem> Functions { get; private set; }

        public ObservableRangeCollection<FilterItem> Parameters { get; private set; }

        public ICommand ApplyFiltersCommand { get; private set; }

        public ICommand ClearFiltersCommand { get; private set; }

        public void HandleRegionMessage(RequestFiltersViewClearFilters message)
        {
            ClearFilters();
        }

        public void HandleEvent(ScheduleAddedOrModifiedEvent @event)
        {
            LoadSchedules();
        }

        protected override void OnDisposeScreen()
        {
            regionService.UnsubscribeFromRegion(this);
            eventAggregator.Unsubscribe(this);
        }

        private void LoadSchedules()
        {
            var selected = Schedules.Where(x => x.IsSelected).Select(x => x.Id).ToList();
            Schedules.ReplaceWith(apiService.GetSchedules()
                .OrderBy(x => x.Index)
                .Select(x => new FilterItem { Id = x.Index, DisplayName = x.Name, IsSelected = selected.Contains(x.Index) }));
        }

        private void ApplyFilters()
        {
            var filter = new ScheduleFilter
            {
                SelectedSchedules = Schedules.Where(x => x.IsSelected).Select(x => x.Id).ToList(),
                SelectedObjectTypes = ObjectTypes.Where(x => x.IsSelected).Select(x => x.Id).ToList(),
                SelectedFunctions = Functions.Where(x => x.IsSelected).Select(x => x.Id).ToList(),
                SelectedParameters = Parameters.Where(x => x.IsSelected).ToList(),
            };
            regionService.NotifyRegion(new FilterApplied(filter));
        }

        private void ClearFilters()
        {
            foreach (var item in Schedules.Concat(ObjectTypes).Concat(Functions).Concat(Parameters))
            {
                item.IsSelected = false;
            }
            ApplyFilters();
        }
    }
}
