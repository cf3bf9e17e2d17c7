using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Components.Calendar.SystemData.Data;
using Components.Calendar.SystemData.Models;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Commands;

namespace Components.Calendar.SystemData
{
    /// <summary>
    /// Table of every schedule action of the panel, narrowed by the chosen schedules, object
    /// types, functions, parameters, sub-parameters, activity, recurrency and dates.
    /// </summary>
    internal sealed class SystemDataViewModel : ScreenBase, ISystemDataViewModel
    {
        private readonly ISystemDataService systemDataService;
        private readonly IMinetecApiService apiService;
        private bool? recurrent;
        private bool? active;
        private DateTime? from;
        private DateTime? to;

        public SystemDataViewModel(ISystemDataService systemDataService, IMinetecApiService apiService)
        {
            this.systemDataService = systemDataService;
            this.apiService = apiService;
            DisplayName = CalendarRes.SystemData;

            Schedules = apiService.GetSchedules().OrderBy(x => x.Index)
                .Select(x => (SytemDataFilterItemBase)new SytemDataFilterItem { Id = x.Index, DisplayName = x.Name }).ToList();
            ObjectTypes = apiService.AllActionTypes()
                .Select(x => (SytemDataFilterItemBase)new SytemDataFilterItem { Id = (int)x.Type, DisplayName = x.DisplayName }).ToList();
            Functions = apiService.AllActions()
                .Select(x => (SytemDataFilterItemBase)new SytemDataFilterItem { CategoryId = x.ActionTypeId, Id = x.Id, DisplayName = x.Description }).ToList();
            Parameters = ItemsByObjectType(x => x.Param1);
            SubParameters = ItemsByObjectType(x => x.Param2);

            SelectedSchedules = new ObservableCollection<SytemDataFilterItemBase>();
            SelectedObjectTypes = new ObservableCollection<SytemDataFilterItemBase>();
            SelectedFunctions = new ObservableCollection<SytemDataFilterItemBase>();
            SelectedParameters = new ObservableCollection<SytemDataFilterItemBase>();
            SelectedSubParameters = new ObservableCollection<SytemDataFilterItemBase>();
            Rows = new ObservableRangeCollection<GridRow>();

            ApplyFilterCommand = new DelegateCommand(Refresh);
            ClearFiltersCommand = new DelegateCommand(ClearFilters);
            CloseCommand = new DelegateCommand(Close);
        }

        public IList<SytemDataFilterItemBase> Schedules { get; private set; }
        public IList<SytemDataFilterItemBase> ObjectTypes { get; private set; }
        public IList<SytemDataFilterItemBase> Functions { get; private set; }
        public IList<SytemDataFilterItemBase> Parameters { get; private set; }
        public IList<SytemDataFilterItemBase> SubParameters { get; private set; }

        public ObservableCollection<SytemDataFilterItemBase> SelectedSchedules { get; private set; }
        public ObservableCollection<SytemDataFilterItemBase> SelectedObjectTypes { get; private set; }
        public ObservableCollection<SytemDataFilterItemBase> SelectedFunctions { get; private set; }
        public ObservableCollection<SytemDataFilterItemBase> SelectedParameters { get; private set; }
        public ObservableCollection<SytemDataFilterItemBase> SelectedSubParameters { get; private set; }

        public ObservableRangeCollection<GridRow> Rows { get; private set; }

        public ICommand ApplyFilterCommand { get; private set; }
        public ICommand ClearFiltersCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }

        public bool? Recurrent
        {
            get { return recurrent; }
            set
            {
                if (Set(ref recurrent, value))
                {
                    Refresh();
                }
            }
        }

        public bool? Active
        {
            get { return active; }
            set
            {
                if (Set(ref active, value))
                {
                    Refresh();
                }
            }
        }

        public DateTime? From
        {
            get { return from; }
            set
            {
                if (Set(ref from, value))
                {
                    Refresh();
                }
            }
        }

        public DateTime? To
        {
            get { return to; }
            set
            {
                if (Set(ref to, value))
                {
                    Refresh();
                }
            }
        }

        protected override void OnActivateScreen()
        {
            Refresh();
        }

        private void Refresh()
        {
            Rows.ReplaceWith(systemDataService.GetSystemData(new SystemDataFilter
            {
                SelectedSchedules = SelectedSchedules.Select(x => x.Id).ToList(),
                SelectedObjectTypes = SelectedObjectTypes.Select(x => x.Id).ToList(),
                SelectedFunctions = SelectedFunctions.Select(x => x.Id).ToList(),
                SelectedParameters = SelectedParameters.OfType<SytemDataFilterItem>().ToList(),
                SelectedSubParameters = SelectedSubParameters.OfType<SytemDataFilterItem>().ToList(),
                Recurrent = Recurrent,
                Active = Active,
                From = From,
                To = To,
            }));
        }

        private void ClearFilters()
        {
            SelectedSchedules.Clear();
            SelectedObjectTypes.Clear();
            SelectedFunctions.Clear();
            SelectedParameters.Clear();
            SelectedSubParameters.Clear();
            recurrent = null;
            active = null;
            from = null;
            to = null;
            NotifyPropertyChanged(nameof(Recurrent));
            NotifyPropertyChanged(nameof(Active));
            NotifyPropertyChanged(nameof(From));
            NotifyPropertyChanged(nameof(To));
            Refresh();
        }

        /// <summary>
        /// The parameters of each object type, one group after another with a separator between.
        /// </summary>
        private IList<SytemDataFilterItemBase> ItemsByObjectType(Func<Api.Models.ActionInfo, Dictionary<int, string>> parameters)
        {
            var result = new List<SytemDataFilterItemBase>();
            foreach (var group in apiService.AllActions().GroupBy(x => x.ActionTypeId).OrderBy(x => x.Key))
            {
                var items = group
                    .SelectMany(x => parameters(x) ?? new Dictionary<int, string>())
                    .GroupBy(x => x.Key)
                    .OrderBy(x => x.Key)
                    .Select(x => new SytemDataFilterItem { CategoryId = group.Key, Id = x.Key, DisplayName = x.First().Value })
                    .ToList();
                if (items.Count == 0)
                {
                    continue;
                }
                if (result.Count > 0)
                {
                    result.Add(new SystemDataFilterItemSeparator { CategoryId = group.Key });
                }
                result.AddRange(items);
            }
            return result;
        }
    }
}
