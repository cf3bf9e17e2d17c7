namespace Components.Calendar.ModifySchedule
{
    using Actions;
    using Components.Framework.Mvvm;
    using GeneralInfo;
    using SpecialDays;
    using TimeFrames;

    /// <summary>
    /// Combines the separate editors for one schedule; each loads from and saves to the same
    /// package.
    /// </summary>
    internal interface IModifyScheduleViewModel : IScreen, IApiScheduleModifier
    {
        ITimeframeListViewModel TimeframeListViewModel { get; }

        IGeneralInfoViewModel GeneralInfoViewModel { get; }

        IActionListViewModel ActionListViewModel { get; }

        ISpecialDayListViewModel SpecialDayListViewModel { get; }

        /// <summary>
        /// Gets an index of the schedule displayed by the current ViewModel.
        /// </summary>
        int ScheduleIndex { get; }
    }
}
