using System;
using System.Collections.Generic;
using System.Linq;
using Components;
using Components.Api.Infrastructure;
using Components.Api;
using Components.Api.Models;
using Components.Calendar.Scheduler.Actions;
using Components.Calendar.Scheduler.Actions.Objects;
using Components.Calendar.Scheduler.DetailPanels;
using Components.Calendar.Scheduler.DetailPanels.Modes.Actions;
using Components.Calendar.Scheduler.DetailPanels.Modes.SpecialDays;
using Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects;
using Components.Calendar.Scheduler.Filters;
using Components.Calendar.Scheduler.Messages;
using Components.Calendar.ModifySchedule;
using Components.Calendar.ModifySchedule.Actions;
using Components.Calendar.ModifySchedule.Services;
using Components.Calendar.ModifySchedule.SpecialDays;
using Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay;
using Components.Calendar.SystemSpecialDays;
using Components.Calendar.SystemSpecialDays.AddEditSpecialDay;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Ioc;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Implementations;
using Components.Framework.Mvvm.Interactions;
using Components.Framework.Validation;
using Xunit;
using ApiAction = Components.Api.Models.Action;
using CalendarRes = Components.Calendar.CalendarRes;

namespace Tests.Components
{
    /// <summary>
    /// The calendar editor's jobs through its view models and services, as ModuleBootstrap joins
    /// them, ending in the host's IMINETECCalendarEvent calls. WPF does not run under Mono, so
    /// windows are replaced by headless screen controllers and message boxes are answered here;
    /// screens holding WPF brushes (month and week views, schedule list, daily plan, schedule
    /// details, the schedule editor's general info, time frames and timetable) cannot load under
    /// Mono and are not reached.
    /// </summary>
    [Collection("Components calendar")]
    public sealed class CalendarComponentTests
    {
        [Fact]
        public void BrowsingSelectedDaysWithFiltersMarksTheObjectsOfTheMatchingSchedules()
        {
            using (var harness = new Harness(new FakeHost()))
            {
                var objects = (SystemObjectsViewModel)harness.Open<ISystemObjectsViewModel>();
                var filters = (FiltersViewModel)harness.Open<IFiltersViewModel>();
                Func<int, int, bool> used = (type, param) => objects.Items.SelectMany(g => g.Items)
                    .Single(i => i.RepresentsActionInfo.ActionTypeId == type && i.RepresentsParamId == param).UsedInSelectedTimeSpan;

                // A week selected in the calendar, as the month view announces it.
                harness.Region.NotifyRegion(new CalendarSelectionChangedMassage(new DateTime(2026, 3, 2), new DateTime(2026, 3, 8)));
                Assert.True(used(1, 1));
                Assert.False(used(1, 2));
                Assert.True(used(6, 1));

                filters.Functions.Single(f => f.Id == 2).IsSelected = true;
                filters.ApplyFiltersCommand.Execute(null);
                Assert.False(used(1, 1));
                Assert.True(used(6, 1));
            }
        }

        [Fact]
        public void AddingAnActionFromTheDetailsPanelIsRefusedUntilValidThenSentToTheHost()
        {
            var host = new FakeHost();
            using (var harness = new Harness(host))
            {
                // The details panel hands its schedule over before it shows the actions.
                var actions = (ActionsViewModel)harness.Open<IActionsViewModel>(
                    _ => harness.Region.NotifyRegion(new ProcessedSchedule(harness.Api.GetSchedule(1))));
                actions.AddNewActionCommand.Execute(null);
                var editor = harness.Opened.OfType<AddEditActionScreenViewModel>().Single();

                editor.SaveCommand.Execute(null);
                Assert.Contains(CalendarRes.ValidationMessage_NoObjectTypeChosen, harness.Messages.Last());
                Assert.Empty(host.Modified);

                editor.Name = "Night set";
                editor.SelectedObjectType = editor.ObjectTypes.Single(t => t.Type == KnownActionTypes.Area);
                var objectScreen = (ObjectScreenViewModelBase)editor.ObjectScreenViewModel;
                objectScreen.SelectedFunction = objectScreen.Functions.Single(f => f.Id == 1);
                objectScreen.Parameters.Single(p => p.Index == 2).IsSelected = true;
                editor.SaveCommand.Execute(null);

                var sent = host.Modified.Single();
                Assert.Equal(1, sent.Key);
                var added = sent.Value.Actions.Single(a => a.Name == "Night set");
                Assert.Equal(1, added.FunctionId);
                Assert.Equal(new[] { 2 }, added.SelectedParam1);
                Assert.Equal(ScreenState.Closed, editor.ScreenState);
            }
        }

        [Fact]
        public void ADoorGroupActionTakesAtMostItsDoorsPerGroupThenSendsItsMatrixToTheHost()
        {
            var host = new FakeHost();
            using (var harness = new Harness(host))
            {
                var actions = (ActionsViewModel)harness.Open<IActionsViewModel>(
                    _ => harness.Region.NotifyRegion(new ProcessedSchedule(harness.Api.GetSchedule(2))));
                actions.AddNewActionCommand.Execute(null);
                var editor = harness.Opened.OfType<AddEditActionScreenViewModel>().Single();
                editor.Name = "Lobby";
                editor.SelectedObjectType = editor.ObjectTypes.Single(t => t.Type == KnownActionTypes.DoorGroup);
                var matrix = (ObjectScreenViewModelBase)editor.ObjectScreenViewModel;
                matrix.SelectedFunction = matrix.Functions.Single(f => f.Id == 3);

                // A door group picked shows its doors; the function allows one door per group.
                matrix.Parameters.Single(p => p.Index == 1).IsSelected = true;
                matrix.ParameterGroups.Single().Parameters.ToList().ForEach(door => door.IsSelected = true);
                editor.SaveCommand.Execute(null);
                Assert.Contains(string.Format(CalendarRes.ValidationMessage_SubParametersCountExceeded, 1), harness.Messages.Last());
                Assert.Empty(host.Modified);

                matrix.ParameterGroups.Single().Parameters.Single(door => door.Index == 1).IsSelected = false;
                editor.SaveCommand.Execute(null);
                var sent = host.Modified.Single().Value.Actions.Single(a => a.Name == "Lobby");
                Assert.Equal("1:2", string.Join(",", sent.Matrix.Select(m => m.SelectedParam1 + ":" + m.SelectedParam2)));
            }
        }

        [Fact]
        public void RemovingAnActionFromTheDetailsPanelAsksFirstThenEditsTheScheduleOnTheHost()
        {
            var host = new FakeHost();
            using (var harness = new Harness(host))
            {
                var actions = (ActionsViewModel)harness.Open<IActionsViewModel>(
                    _ => harness.Region.NotifyRegion(new ProcessedSchedule(harness.Api.GetSchedule(1))));

                harness.Answer = ConfirmationInteraction.ConfirmationType.No;
                actions.RemoveActionCommand.Execute(actions.Actions.Single());
                Assert.Empty(host.Modified);

                harness.Answer = ConfirmationInteraction.ConfirmationType.Yes;
                actions.RemoveActionCommand.Execute(actions.Actions.Single());
                Assert.Empty(host.Modified.Single(m => m.Key == 1).Value.Actions);
            }
        }

        [Fact]
        public void InReadOnlyModeTheDetailsPanelOffersNoChange()
        {
            using (var harness = new Harness(new FakeHost(), readOnly: true))
            {
                var actions = (ActionsViewModel)harness.Open<IActionsViewModel>(
                    _ => harness.Region.NotifyRegion(new ProcessedSchedule(harness.Api.GetSchedule(1))));
                var specialDays = (SpecialDaysViewModel)harness.Open<ISpecialDaysViewModel>(
                    _ => harness.Region.NotifyRegion(new ProcessedSchedule(harness.Api.GetSchedule(2))));

                Assert.False(actions.AddNewActionCommand.CanExecute(null));
                Assert.False(actions.RemoveActionCommand.CanExecute(actions.Actions.Single()));
                Assert.False(specialDays.AddNewSpecialDayCommand.CanExecute(null));
            }
        }

        [Fact]
        public void AddingASpecialDayToAScheduleNeedsBothTimesThenEditsTheScheduleOnTheHost()
        {
            var host = new FakeHost();
            using (var harness = new Harness(host))
            {
                var specialDays = (SpecialDaysViewModel)harness.Open<ISpecialDaysViewModel>(
                    _ => harness.Region.NotifyRegion(new ProcessedSchedule(harness.Api.GetSchedule(1))));
                specialDays.AddNewSpecialDayCommand.Execute(null);
                var editor = harness.Opened.OfType<ModifySpecialDayViewModel>().Single();

                editor.SelectedSpecialDay = editor.SpecialDays.Single(s => s.Id == 1);
                editor.StartTime = 600;
                editor.SaveCommand.Execute(null);
                Assert.Contains(CalendarRes.ValidationMessage_StartAndEndTimeBothFilledOrEmpty, harness.Messages.Last());
                Assert.Empty(host.Modified);

                editor.EndTime = 720;
                editor.SaveCommand.Execute(null);
                var specialDay = host.Modified.Single(m => m.Key == 1).Value.SpecialDays.Single();
                Assert.Equal(new[] { 1, 600, 720 }, new[] { specialDay.Index, specialDay.StartTime, specialDay.EndTime });
            }
        }

        [Fact]
        public void ANewScheduleFromASelectedWeekIsRefusedWhileTwoActionsSetOneAreaThenInsertedOnTheHost()
        {
            var host = new FakeHost();
            using (var harness = new Harness(host))
            {
                // The schedule editor as the week view opens it; ModifyScheduleViewModel itself can't
                // be built under Mono (its general info, time frames and timetable hold WPF brushes),
                // so its action list gets the package and Save's last step is taken here.
                var package = harness.Resolve<ISchedulePackageService>()
                    .FromInteraction(new ModifyScheduleInteraction(new DateTime(2026, 3, 2), new DateTime(2026, 3, 8)));
                Assert.Equal(3, package.Schedule.Index);
                Assert.Equal(new DateTime(2026, 3, 8), package.Schedule.End);
                Assert.False(package.IsNonRecurrent);
                package.Schedule.Actions.Add(new ApiAction { Index = 1, Name = "Day set", FunctionId = 1, SelectedParam1 = new List<int> { 2 } });
                package.Schedule.Actions.Add(new ApiAction { Index = 2, Name = "Late set", FunctionId = 1, SelectedParam1 = new List<int> { 2 } });
                var actions = (ActionListViewModel)harness.Open<IActionListViewModel>(a => a.LoadFrom(package));

                Assert.False(actions.Validate(ValidationMode.Detailed).IsValid);
                Assert.All(actions.Actions, a => Assert.Equal(CalendarRes.ValidationMessege_DuplicatedParameters, a.Error));

                actions.DeleteActionCommand.Execute(actions.Actions[0]);
                Assert.True(actions.Validate(ValidationMode.Detailed).IsValid);
                actions.SaveTo(package);
                Assert.True(harness.Api.AddSchedule(package.Schedule));
                var inserted = host.Inserted.Single();
                Assert.Equal(3, inserted.Index);
                Assert.Equal("Late set", inserted.Actions.Single().Name);
            }
        }

        [Fact]
        public void TheScheduleEditorsSpecialDaysRefuseOneTheScheduleHasThenTakeANewOneToTheHost()
        {
            var host = new FakeHost();
            using (var harness = new Harness(host))
            {
                // The schedule editor's special-day page for schedule 2 (which has Christmas), as
                // the details panel opens it; ModifyScheduleViewModel can't load under Mono, so
                // Save's last step is taken here (as in the new-schedule test).
                var package = harness.Resolve<ISchedulePackageService>().FromInteraction(new ModifyScheduleInteraction(harness.Api.GetSchedule(2)));
                var list = (SpecialDayListViewModel)harness.Open<ISpecialDayListViewModel>(l => l.LoadFrom(package));
                list.AddSpecialDayCommand.Execute(null);
                var editor = harness.Opened.OfType<ModifySpecialDayViewModel>().Single();

                editor.SelectedSpecialDay = editor.SpecialDays.Single(s => s.Id == 1);
                editor.SaveCommand.Execute(null);
                Assert.Contains(CalendarRes.Information_SpecialDayAlreadyInSchedule, harness.Messages.Last());

                editor.AddNewSpecialDayCommand.Execute(null);
                editor.SpecialDayName = "Easter";
                editor.SaveCommand.Execute(null);
                Assert.Equal("2:Easter", host.InsertedSpecialDays.Single());
                Assert.Equal(new[] { "Christmas", "Easter" }, list.SpecialDays.Select(s => s.Name));

                Assert.True(list.Validate(ValidationMode.Detailed).IsValid);
                list.SaveTo(package);
                Assert.True(harness.Api.EditSchedule(package.Schedule));
                Assert.Equal(new[] { 1, 2 }, host.Modified.Single(m => m.Key == 2).Value.SpecialDays.Select(d => d.Index));
            }
        }

        [Fact]
        public void SystemSpecialDaysAreAddedWithAValidNameAndRemovedAfterConfirmation()
        {
            var host = new FakeHost();
            using (var harness = new Harness(host))
            {
                var systemSpecialDays = (SystemSpecialDaysViewModel)harness.Open<ISystemSpecialDaysViewModel>();
                systemSpecialDays.AddSpecialDayCommand.Execute(null);
                var editor = harness.Opened.OfType<AddEditSpecialDayScreenViewModel>().Single();

                editor.SpecialDayName = "Bank#holiday";
                editor.SaveCommand.Execute(null);
                Assert.Contains(CalendarRes.ValidationMessage_NameWithHash, harness.Messages.Last());
                Assert.Empty(host.InsertedSpecialDays);

                editor.SpecialDayName = "Easter";
                editor.SaveCommand.Execute(null);
                Assert.Equal("2:Easter", host.InsertedSpecialDays.Single());
                Assert.Contains(systemSpecialDays.SystemSpecialDays, s => s.Index == 2 && s.Name == "Easter");

                harness.Answer = ConfirmationInteraction.ConfirmationType.Yes;
                systemSpecialDays.RemoveSpecialDayCommand.Execute(systemSpecialDays.SystemSpecialDays.Single(s => s.Index == 1));
                Assert.Equal(new[] { 1 }, host.DeletedSpecialDays);
                Assert.DoesNotContain(systemSpecialDays.SystemSpecialDays, s => s.Index == 1);
                // Schedules lose the removed special day too.
                Assert.Empty(harness.Api.GetSchedule(2).SpecialDays);
            }
        }

        [Fact]
        public void SettingASpecialDayOnDatesMovesThemFromTheirOldSpecialDayOnTheHost()
        {
            var host = new FakeHost();
            using (var harness = new Harness(host))
            {
                harness.Api.AddSpecialDay("Easter");
                var christmas = new DateTime(2026, 12, 25);

                Assert.True(harness.Api.SetSpecialDayInCalendar(2, christmas, christmas));

                // The old calendar is cleared before the new one is written.
                Assert.Equal(new[] { 1, 2 }, host.ModifiedCalendars.Select(c => c.Index));
                Assert.Empty(host.ModifiedCalendars[0].DaysRecurrent);
                Assert.Equal(2, harness.Api.GetSpecialDayInCalendar(christmas).Index);
            }
        }

        [Fact]
        public void ANewSystemSpecialDayAskedForWhenAllSlotsAreTakenIsAnsweredAfterTheWarning()
        {
            using (var harness = new Harness(new FakeHost()))
            {
                var systemSpecialDays = harness.Open<ISystemSpecialDaysViewModel>();
                new[] { "Easter", "May Day", "Boxing Day" }.ToList().ForEach(name => harness.Api.AddSpecialDay(name));

                var interaction = new AddEditSpecialDayInteraction();
                harness.Resolve<IInteractionService>().Interact(systemSpecialDays, interaction);
                Assert.Contains(CalendarRes.Information_SystemSpecialDayLimitReached, harness.Messages.Last());
                Assert.True(interaction.IsCompleted);
            }
        }

        [Fact]
        public void ANewScheduleSpecialDayAskedForWhenTheScheduleIsFullIsAnsweredAfterTheWarning()
        {
            using (var harness = new Harness(new FakeHost()))
            {
                var package = harness.Resolve<ISchedulePackageService>().FromInteraction(new ModifyScheduleInteraction(harness.Api.GetSchedule(2)));
                var list = harness.Open<ISpecialDayListViewModel>(l => l.LoadFrom(package));
                package.Schedule.SpecialDays = Enumerable.Range(1, 4).Select(i => new SpecialDay { Index = 1 }).ToList();

                var interaction = new ModifySpecialDayInteraction(package.Schedule);
                harness.Resolve<IInteractionService>().Interact(list, interaction);
                Assert.Contains(CalendarRes.Information_SpecialDayLimitReached, harness.Messages.Last());
                Assert.True(interaction.IsCompleted);
            }
        }

        [Fact]
        public void TheDetailsPanelsActionsOpenBeforeAScheduleIsChosenShowNothing()
        {
            using (var harness = new Harness(new FakeHost()))
            {
                var actions = (ActionsViewModel)harness.Open<IActionsViewModel>();
                Assert.Empty(actions.Actions);
            }
        }

        [Fact]
        public void ActionTypesAreReadAgainWhenTheDeviceAnswersAfterAFailedLoad()
        {
            using (var harness = new Harness(new FakeHost { ActionInfoFailures = 1 }))
            {
                Assert.Equal(string.Empty, harness.Api.ActionTypeDescription(KnownActionTypes.Area));
                Assert.Equal("Area", harness.Api.ActionTypeDescription(KnownActionTypes.Area));
            }
        }

        [Fact]
        public void ADateTheHostRefusedToRemoveIsStillSentWithTheNextCalendarChange()
        {
            var host = new FakeHost();
            using (var harness = new Harness(host))
            {
                var systemSpecialDays = (SystemSpecialDaysViewModel)harness.Open<ISystemSpecialDaysViewModel>();
                var christmas = systemSpecialDays.SystemSpecialDays.Single(s => s.Index == 1).Dates.Single();

                host.RefuseCalendars = true;
                systemSpecialDays.RemoveDateCommand.Execute(christmas);
                host.RefuseCalendars = false;
                systemSpecialDays.ChangeSpecialDayRecurrencyCommand.Execute(christmas);
                Assert.Equal(new[] { 360 }, host.ModifiedCalendars.Single().DaysRecurrent.Keys);
            }
        }

        /// <summary>
        /// The module's container with the host registered; windows are screen controllers
        /// without a window, and message boxes are answered with Answer and kept in Messages.
        /// </summary>
        private sealed class Harness : IDefaultInteractionHandler, IWindowService, IDisposable
        {
            private readonly IIocContainer container;
            private readonly IntegrationShell shell;
            private readonly List<ScreenController> controllers = new List<ScreenController>();

            public Harness(IMINETECCalendarEvent host, bool readOnly = false)
            {
                container = ModuleBootstrap.BuildShellContainer(readOnly);
                container.RegisterInstance(host);
                container.RegisterSingleInstance<IWindowService>(c => this);
                container.RegisterSingleInstance<IShell>(c => new IntegrationShell(c, c.Resolve<IWindowService>()));
                shell = (IntegrationShell)container.Resolve<IShell>();
                Api = container.Resolve<IMinetecApiService>();
                Region = container.Resolve<IRegionService>();
            }

            public IMinetecApiService Api { get; }
            public IRegionService Region { get; }
            public List<IScreen> Opened { get; } = new List<IScreen>();
            public List<string> Messages { get; } = new List<string>();
            public ConfirmationInteraction.ConfirmationType Answer { get; set; } = ConfirmationInteraction.ConfirmationType.Ok;

            public T Resolve<T>() => container.Resolve<T>();

            public TScreen Open<TScreen>(Action<TScreen> beforeActivation = null) where TScreen : IScreen
            {
                var controller = new ScreenController(container.Resolve<TScreen>(), this);
                controllers.Add(controller);
                beforeActivation?.Invoke((TScreen)controller.Screen);
                controller.Activate();
                return (TScreen)controller.Screen;
            }

            public IScreenController BuildWindow(Type screenType)
            {
                var controller = new ScreenController((IScreen)container.Resolve(screenType), this);
                controllers.Add(controller);
                Opened.Add(controller.Screen);
                return controller;
            }

            public bool HandleDefaultInteraction<TInteraction>(TInteraction interaction) where TInteraction : InteractionBase
            {
                if (interaction is MessageBoxInteraction messageBox)
                {
                    Messages.Add(messageBox.Message);
                    messageBox.Confirm(Answer);
                    return true;
                }
                return shell.HandleDefaultInteraction(interaction);
            }

            public void Dispose()
            {
                controllers.ForEach(c => c.Dispose());
                container.Dispose();
            }
        }

        /// <summary>
        /// The host side (012's and 036's adapters): two schedules, an area, a door and a door-group function,
        /// one special day set on 25 December; it records the changes it is sent.
        /// </summary>
        private sealed class FakeHost : IMINETECCalendarEvent
        {
            private readonly Dictionary<int, Schedule> schedules = new Dictionary<int, Schedule>
            {
                [1] = NewSchedule(1, "Office", new ApiAction { Index = 1, Name = "Day set", FunctionId = 1, SelectedParam1 = new List<int> { 1 } }, new List<int> { 0, 1, 2, 3, 4 }),
                [2] = NewSchedule(2, "Doors", new ApiAction { Index = 1, Name = "Open", FunctionId = 2, SelectedParam1 = new List<int> { 1 } }, new List<int> { 0, 1, 2, 3, 4, 5, 6 }, new SpecialDay { Index = 1, StartTime = 1440, EndTime = 0 }),
            };

            public List<Schedule> Inserted { get; } = new List<Schedule>();
            public List<KeyValuePair<int, Schedule>> Modified { get; } = new List<KeyValuePair<int, Schedule>>();
            public List<string> InsertedSpecialDays { get; } = new List<string>();
            public List<int> DeletedSpecialDays { get; } = new List<int>();
            public List<SpecialDayCalendar> ModifiedCalendars { get; } = new List<SpecialDayCalendar>();

            // Calls to GetActionInfo that throw first, as when the device is briefly unreachable.
            public int ActionInfoFailures { get; set; }

            public Dictionary<int, ActionInfo> GetActionInfo() => ActionInfoFailures-- > 0 ? throw new InvalidOperationException() : new Dictionary<int, ActionInfo>
            {
                [1] = new ActionInfo { Id = 1, Description = "Set", ActionTypeId = 1, ActionTypeDescription = "Area", IsDefault = true, FunctionGroupId = 1, SelectedParam1Max = 2, Param1 = new Dictionary<int, string> { [1] = "Area 1", [2] = "Area 2" }, Param2 = new Dictionary<int, string>() },
                [2] = new ActionInfo { Id = 2, Description = "Unlock", ActionTypeId = 6, ActionTypeDescription = "Door", IsDefault = true, FunctionGroupId = 12, SelectedParam1Max = 1, Param1 = new Dictionary<int, string> { [1] = "Front door" }, Param2 = new Dictionary<int, string>() },
                [3] = new ActionInfo { Id = 3, Description = "Open", ActionTypeId = 5, ActionTypeDescription = "Door group", IsDefault = true, FunctionGroupId = 13, ActionViewType = 2, SelectedParam1Max = 1, Param1 = new Dictionary<int, string> { [1] = "Lobby" }, SelectedParam2Max = 1, Param2 = new Dictionary<int, string> { [1] = "Front door", [2] = "Back door" } },
            };

            public ScheduleInfo GetScheduleInfo() => new ScheduleInfo
            {
                ScheduleMax = 10, ActionMax = 5, TimeFrameMax = 6, SpecialDaysMax = 4,
                Filters = new Dictionary<int, string>(),
                SpecialDays = new Dictionary<int, string> { [1] = "Christmas" },
            };

            // The hosts load a fresh dictionary from their database on each call.
            public Dictionary<int, Schedule> GetSchedules() => new Dictionary<int, Schedule>(schedules);

            public bool DeleteSchedule(int key) => schedules.Remove(key);

            public bool InsertSchedule(Schedule schedule)
            {
                Inserted.Add(schedule);
                schedules[schedule.Index] = schedule;
                return true;
            }

            public bool ModifySchedule(int key, Schedule schedule)
            {
                Modified.Add(new KeyValuePair<int, Schedule>(key, schedule));
                return true;
            }

            public bool DeleteSpecialDay(int key)
            {
                DeletedSpecialDays.Add(key);
                return true;
            }

            public bool InsertSpecialDay(int index, string name)
            {
                InsertedSpecialDays.Add(index + ":" + name);
                return true;
            }

            public List<SpecialDayCalendar> GetSpecialDayCalendar() => new List<SpecialDayCalendar>
            {
                new SpecialDayCalendar { Index = 1, DaysRecurrent = new Dictionary<int, bool> { [360] = true } },
            };

            public bool RefuseCalendars { get; set; }

            public bool ModifySpecialDayCalendar(SpecialDayCalendar specialDay)
            {
                if (RefuseCalendars)
                {
                    return false;
                }
                ModifiedCalendars.Add(new SpecialDayCalendar { Index = specialDay.Index, DaysRecurrent = new Dictionary<int, bool>(specialDay.DaysRecurrent) });
                return true;
            }

            private static Schedule NewSchedule(int index, string name, ApiAction action, List<int> days, params SpecialDay[] specialDays) => new Schedule
            {
                Index = index,
                Name = name,
                Active = true,
                Start = new DateTime(2026, 1, 1),
                End = new DateTime(2099, 12, 31),
                TimeFrames = new List<TimeFrame> { new TimeFrame { Index = 1, StartTime = 480, EndTime = 1020, Days = days } },
                Actions = new List<ApiAction> { action },
                SpecialDays = specialDays.ToList(),
            };
        }
    }
}
