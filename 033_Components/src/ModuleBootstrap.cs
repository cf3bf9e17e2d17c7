/*
 * Builds the dependency-injection container for the calendar scheduler, schedule editing, system
 * data and special-day screens. The one public entry point creates an empty container, and the
 * private constructor fills it in two fluent chains: shared services first, then view models and a
 * few helper services. The using aliases keep apart namespaces whose type names would otherwise
 * clash, such as the DailyPlan view-model and data namespaces and the Actions and SystemObjects
 * ones. The read-only flag is fixed when the container is built and reaches every view model that
 * takes it, so one container serves either an editable or a read-only shell.
 */
using Components.Framework.Ioc;
using Components.Calendar.Scheduler;
using Components.Calendar.Scheduler.Services;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Data;
using Components.Calendar.SystemData.Data;
using Components.Framework.AtsApiIntegration;
using Components.Calendar.Scheduler.Actions.Services;
using Components.Calendar.Scheduler.CalendarScheduler;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Month;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Week;
using Components.Calendar.Scheduler.DetailPanels;
using Components.Calendar.Scheduler.DetailPanels.Modes.Actions;
using Components.Calendar.Scheduler.DetailPanels.Modes.Actions.Data;
using Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan;
using Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan.Data;
using Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList;
using Components.Calendar.Scheduler.DetailPanels.Modes.SpecialDays;
using Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects;
using Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects.Data;
using Components.Calendar.Scheduler.DetailPanels.Modes.Timetable;
using Components.Calendar.Scheduler.Filters;
using Components.Calendar.ModifySchedule;
using Components.Calendar.ModifySchedule.Actions;
using Components.Calendar.ModifySchedule.GeneralInfo;
using Components.Calendar.ModifySchedule.NonRecurrentCalendar;
using Components.Calendar.ModifySchedule.Services;
using Components.Calendar.ModifySchedule.SpecialDays;
using Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay;
using Components.Calendar.ModifySchedule.TimeFrames;
using Components.Calendar.ModifySchedule.Timetable;
using Components.Calendar.Scheduler.Actions;
using Components.Calendar.Scheduler.Actions.Objects.Generic;
using Components.Calendar.SystemData;
using Components.Calendar.SystemSpecialDays;
using Components.Calendar.SystemSpecialDays.AddEditSpecialDay;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Implementations;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Mvvm.Interactions.Implementations;
using Components.Framework.Notifications;
using s = Components.Calendar.Scheduler.Services;
using mD = Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan;
using dD = Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan.Data;
using aA = Components.Calendar.Scheduler.DetailPanels.Modes.Actions;
using aD = Components.Calendar.Scheduler.DetailPanels.Modes.Actions.Data;
using sO = Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects;
using dSO = Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects.Data;
using Components.Api.Infrastructure;

namespace Components
{
  /// <summary>
  /// Holds no state of its own; an instance exists only while its constructor writes registrations
  /// into the container it is given.
  /// </summary>
  internal sealed class ModuleBootstrap
  {
    /// <summary>
    /// Private, so the only way to get these registrations is through BuildShellContainer. Each
    /// factory lambda runs only when its type is resolved, not here, so registration order does not
    /// limit dependencies. For example, the TimetableViewModel factory resolves
    /// INonRecurrentCalendarViewModel and IRecurrentTimetableViewModel, which are registered
    /// further down the second chain.
    /// </summary>
    private ModuleBootstrap(IIocContainer container, bool readOnly)
    {
      // Shared services. Apart from IRegionService, each is registered as a single instance, so
      // every screen resolved from this container talks to the same event aggregator, the same
      // IMinetecApiService and the same schedule service. Dependencies are resolved inside the
      // lambdas, so a service sees the shared instances rather than private copies.
      container
        .Register<IRegionService>(c => new RegionService())
        .RegisterSingleInstance<IEventAggregator>(c => new EventAggregator())
        .RegisterSingleInstance<IWindowService>(c => new WindowService(c))
        .RegisterSingleInstance<IInteractionService>(c => new InteractionService())
        .RegisterSingleInstance<ISchedulerColorService>(c => new SchedulerColorService())
        .RegisterSingleInstance<IModifyScheduleService>(c => new ModifyScheduleService())
        .RegisterSingleInstance<ITimeService>(c => new TimeService())
        .RegisterSingleInstance<IDispatcher>(c => new Dispatcher())
        .RegisterSingleInstance<IMinetecApiService>(c => new MinetecApiService(c.Resolve<IMINETECCalendarEvent>(), c.Resolve<IEventAggregator>(), c.Resolve<ITimeService>()))
        .RegisterSingleInstance<s.IScheduleService>(c => new ScheduleService(c.Resolve<IMinetecApiService>()))
        .RegisterSingleInstance<IMonthViewService>(c => new MonthViewService(c.Resolve<s.IScheduleService>(), c.Resolve<ISchedulerColorService>()))
        .RegisterSingleInstance<ISystemDataService>(c => new SystemDataService(c.Resolve<IMinetecApiService>(), c.Resolve<s.IScheduleService>(), c.Resolve<IModifyScheduleService>()))
        .RegisterSingleInstance<IActionsService>(c => new ActionsService(c.Resolve<IMinetecApiService>()))
        .RegisterSingleInstance<IDailyPlanService>(c => new DailyPlanService(c.Resolve<s.IScheduleService>(), c.Resolve<ISchedulerColorService>()))
        .RegisterSingleInstance<ISystemObjectsService>(c => new SystemObjectsService(c.Resolve<IMinetecApiService>(), c.Resolve<s.IScheduleService>()));
      container
        .Register<IActionAvailabilitySelector>(c => new ActionAvailabilitySelector(c.Resolve<IMinetecApiService>()))
        .Register<IWeekViewModel>(c => new WeekViewModel(readOnly, c.Resolve<IRegionService>(), c.Resolve<ITimeService>(), c.Resolve<ISchedulerColorService>(), c.Resolve<IMinetecApiService>(), c.Resolve<IInteractionService>(), c.Resolve<IEventAggregator>(), c.Resolve<s.IScheduleService>(), c.Resolve<IModifyScheduleService>()))
        .Register<IMonthViewModel>(c => new MonthViewModel(readOnly, c.Resolve<IRegionService>(), c.Resolve<IEventAggregator>(), c.Resolve<IMonthViewService>(), c.Resolve<s.IScheduleService>(), c.Resolve<IInteractionService>(), c.Resolve<ITimeService>(), c.Resolve<IMinetecApiService>()))
        .Register<mD.IDailyPlanViewModel>(c => new mD.DailyPlanViewModel(c.Resolve<IRegionService>(), c.Resolve<dD.IDailyPlanService>(), c.Resolve<IInteractionService>(), c.Resolve<IEventAggregator>()))
        .Register<IGenericObjectScreenViewModel>(c => new GenericObjectScreenViewModel(c.Resolve<IRegionService>(), c.Resolve<IMinetecApiService>(), new GenericObjectScreenViewModelValidator(), c.Resolve<IInteractionService>(), c.Resolve<IActionAvailabilitySelector>()))
        .Register<aA.IActionsViewModel>(c => new aA.ActionsViewModel(readOnly, c.Resolve<IRegionService>(), c.Resolve<aD.IActionsService>(), c.Resolve<IInteractionService>(), c.Resolve<IMinetecApiService>(), c.Resolve<IEventAggregator>()))
        .Register<ISpecialDaysViewModel>(c => new SpecialDaysViewModel(readOnly, c.Resolve<IInteractionService>(), c.Resolve<IMinetecApiService>(), c.Resolve<IRegionService>(), c.Resolve<IEventAggregator>()))
        .Register<ITimetableViewModel>(c => new TimetableViewModel(c.Resolve<IRegionService>(), c.Resolve<INonRecurrentCalendarViewModel>(), c.Resolve<IRecurrentTimetableViewModel>(), c.Resolve<IEventAggregator>(), c.Resolve<IMinetecApiService>()))
        .Register<IScheduleListViewModel>(c => new ScheduleListViewModel(c.Resolve<IRegionService>(), c.Resolve<IEventAggregator>(), c.Resolve<s.IScheduleService>(), c.Resolve<ISchedulerColorService>(), c.Resolve<IInteractionService>()))
        .Register<ICalendarSchedulerViewModel>(c => new CalendarSchedulerViewModel(c.Resolve<IRegionService>(), c.Resolve<IWeekViewModel>(), c.Resolve<IMonthViewModel>()))
        .Register<ISystemObjectsViewModel>(c => new sO.SystemObjectsViewModel(readOnly, c.Resolve<IRegionService>(), c.Resolve<IInteractionService>(), c.Resolve<IEventAggregator>(), c.Resolve<dSO.ISystemObjectsService>()))
        .Register<IQuickInfoViewModel>(c => new QuickInfoViewModel(c.Resolve<IRegionService>(), c.Resolve<mD.IDailyPlanViewModel>(), c.Resolve<IScheduleListViewModel>(), c.Resolve<sO.ISystemObjectsViewModel>()))
        .Register<IScheduleDetailsViewModel>(c => new ScheduleDetailsViewModel(readOnly, c.Resolve<IInteractionService>(), c.Resolve<IMinetecApiService>(), c.Resolve<IEventAggregator>(), c.Resolve<IRegionService>(), c.Resolve<aA.IActionsViewModel>(), c.Resolve<ISpecialDaysViewModel>(), c.Resolve<ITimetableViewModel>(), c.Resolve<ISchedulerColorService>(), c.Resolve<IMinetecApiService>()))
        .Register<IDetailsPanelViewModel>(c => new DetailsPanelViewModel(c.Resolve<IRegionService>(), c.Resolve<IQuickInfoViewModel>(), c.Resolve<IScheduleDetailsViewModel>(), c.Resolve<IEventAggregator>()))
        .Register<IFiltersViewModel>(c => new FiltersViewModel(c.Resolve<IMinetecApiService>(), c.Resolve<IRegionService>(), c.Resolve<IEventAggregator>()))
        .Register<ICalendarSchedulerScreenViewModel>(c => new CalendarSchedulerScreenViewModel(readOnly, c.Resolve<IEventAggregator>(), c.Resolve<IInteractionService>(), c.Resolve<ICalendarSchedulerViewModel>(), c.Resolve<IDetailsPanelViewModel>(), c.Resolve<IFiltersViewModel>(), c.Resolve<IMinetecApiService>()))
        .Register<IGeneralInfoViewModel>(c => new GeneralInfoViewModel(new GeneralInfoViewModelValidator(), c.Resolve<ISchedulerColorService>(), c.Resolve<IInteractionService>(), c.Resolve<IRegionService>(), c.Resolve<IDispatcher>(), c.Resolve<IMinetecApiService>()))
        .Register<ITimeframeListViewModel>(c => new TimeframeListViewModel(new TimeframeListViewModelValidator(), c.Resolve<IModifyScheduleService>(), c.Resolve<IRegionService>(), c.Resolve<IMinetecApiService>()))
        .Register<IRecurrentTimetableViewModel>(c => new RecurrentTimetableViewModel(c.Resolve<IModifyScheduleService>()))

        .Register<IActionListViewModel>(c => new ActionListViewModel(c.Resolve<IRegionService>(), c.Resolve<IInteractionService>(), c.Resolve<IMinetecApiService>(), new ActionListViewModelValidator(c.Resolve<IMinetecApiService>())))
        .Register<INonRecurrentCalendarViewModel>(c => new NonRecurrentCalendarViewModel())
        .Register<ISchedulePackageService>(c => new SchedulePackageService(c.Resolve<IMinetecApiService>()))
        .Register<ISpecialDayListViewModel>(c => new SpecialDayListViewModel(c.Resolve<IMinetecApiService>(), c.Resolve<IInteractionService>(), c.Resolve<IRegionService>(), new SpecialDayListViewModelValidator(c.Resolve<IMinetecApiService>())))
        .Register<IModifySpecialDayViewModel>(c => new ModifySpecialDayViewModel(c.Resolve<IInteractionService>(), new ModifySpecialDayViewModelValidator(), c.Resolve<IMinetecApiService>()))
        .Register<IModifyScheduleViewModel>(
          c => new ModifyScheduleViewModel(readOnly, c.Resolve<IRegionService>(), c.Resolve<IEventAggregator>(), c.Resolve<IInteractionService>(), c.Resolve<IGeneralInfoViewModel>(), c.Resolve<ITimeframeListViewModel>(), c.Resolve<IRecurrentTimetableViewModel>(), c.Resolve<IActionListViewModel>(), c.Resolve<INonRecurrentCalendarViewModel>(), c.Resolve<ISpecialDayListViewModel>(), new ModifyScheduleViewModelValidator(c.Resolve<IMinetecApiService>()), c.Resolve<IMinetecApiService>(), c.Resolve<ISchedulePackageService>()))
        .Register<IAddEditActionScreenViewModel>(c => new AddEditActionScreenViewModel(c.Resolve<IRegionService>(), c.Resolve<IGenericObjectScreenViewModel>(), c.Resolve<IMinetecApiService>(), new AddEditActionScreenViewModelValidator(), c.Resolve<IInteractionService>()))
        .Register<ISystemDataViewModel>(c => new SystemDataViewModel(c.Resolve<ISystemDataService>(), c.Resolve<IMinetecApiService>()))
        .Register<ISystemSpecialDaysViewModel>(c => new SystemSpecialDaysViewModel(readOnly, c.Resolve<IMinetecApiService>(), c.Resolve<IInteractionService>()))
        .Register<IAddEditSpecialDayScreenViewModel>(c => new AddEditSpecialDayScreenViewModel(c.Resolve<IMinetecApiService>(), c.Resolve<IInteractionService>(), new AddEditSpecialDayScreenViewModelValidator()));
    }

    /// <summary>
    /// Each call creates a separate container, so two shells built this way share no single
    /// instances: each has its own event aggregator, API service and schedule service. Messages
    /// published in one shell therefore never reach view models of the other. To change readOnly,
    /// build a new container.
    /// </summary>
    public static IIocContainer BuildShellContainer(bool readOnly)
    {
      // A concrete IocContainer from the framework, returned only through the IIocContainer
      // interface.
      var container = new Components.Framework.Ioc.Implementations.IocContainer();
      // Called only for its side effect: the constructor registers everything on container, and
      // the ModuleBootstrap instance is discarded at once.
      new ModuleBootstrap(container, readOnly);
      // Nothing has been resolved yet, so no service or view model exists until a caller asks the
      // container for one.
      return container;
    }

  }
}
