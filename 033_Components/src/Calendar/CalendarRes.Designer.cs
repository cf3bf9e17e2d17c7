namespace Components.Calendar {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CalendarRes {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CalendarRes() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Components.Calendar.CalendarRes", typeof(CalendarRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default name.
        /// </summary>
        public static string ActionDefaultName {
            get {
                return ResourceManager.GetString("ActionDefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Actions.
        /// </summary>
        public static string Actions {
            get {
                return ResourceManager.GetString("Actions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select parameters.
        /// </summary>
        public static string ActionStringEmpty {
            get {
                return ResourceManager.GetString("ActionStringEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active.
        /// </summary>
        public static string Active {
            get {
                return ResourceManager.GetString("Active", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Activate this object..
        /// </summary>
        public static string ActiveTooltip {
            get {
                return ResourceManager.GetString("ActiveTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Activity.
        /// </summary>
        public static string Activity {
            get {
                return ResourceManager.GetString("Activity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add new action.
        /// </summary>
        public static string AddNewAction {
            get {
                return ResourceManager.GetString("AddNewAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add new schedule.
        /// </summary>
        public static string AddNewSchedule {
            get {
                return ResourceManager.GetString("AddNewSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add new special day.
        /// </summary>
        public static string AddNewSpecialDay {
            get {
                return ResourceManager.GetString("AddNewSpecialDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add new timeframe.
        /// </summary>
        public static string AddNewTimeframe {
            get {
                return ResourceManager.GetString("AddNewTimeframe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add schedule.
        /// </summary>
        public static string AddSchedule {
            get {
                return ResourceManager.GetString("AddSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add schedule with selected elements.
        /// </summary>
        public static string AddScheduleWithSelectedElements {
            get {
                return ResourceManager.GetString("AddScheduleWithSelectedElements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add special day.
        /// </summary>
        public static string AddSpecialDay {
            get {
                return ResourceManager.GetString("AddSpecialDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add system special day.
        /// </summary>
        public static string AddSystemSpecialDay {
            get {
                return ResourceManager.GetString("AddSystemSpecialDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All.
        /// </summary>
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear.
        /// </summary>
        public static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear filters.
        /// </summary>
        public static string ClearFilters {
            get {
                return ResourceManager.GetString("ClearFilters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color:.
        /// </summary>
        public static string ColorLabel {
            get {
                return ResourceManager.GetString("ColorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Daily plan.
        /// </summary>
        public static string DailyPlan {
            get {
                return ResourceManager.GetString("DailyPlan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date from.
        /// </summary>
        public static string DateFrom {
            get {
                return ResourceManager.GetString("DateFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dates.
        /// </summary>
        public static string Dates {
            get {
                return ResourceManager.GetString("Dates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dates count.
        /// </summary>
        public static string DatesCount {
            get {
                return ResourceManager.GetString("DatesCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date to.
        /// </summary>
        public static string DateTo {
            get {
                return ResourceManager.GetString("DateTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit action.
        /// </summary>
        public static string EditAction {
            get {
                return ResourceManager.GetString("EditAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit schedule.
        /// </summary>
        public static string EditSchedule {
            get {
                return ResourceManager.GetString("EditSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        public static string EditScheduleButton {
            get {
                return ResourceManager.GetString("EditScheduleButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit special day.
        /// </summary>
        public static string EditSpecialDay {
            get {
                return ResourceManager.GetString("EditSpecialDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit system special day.
        /// </summary>
        public static string EditSystemSpecialDay {
            get {
                return ResourceManager.GetString("EditSystemSpecialDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End.
        /// </summary>
        public static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End date.
        /// </summary>
        public static string EndDateLong {
            get {
                return ResourceManager.GetString("EndDateLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End date.
        /// </summary>
        public static string EndDateShort {
            get {
                return ResourceManager.GetString("EndDateShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End time.
        /// </summary>
        public static string EndTime {
            get {
                return ResourceManager.GetString("EndTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error_OnSaving.
        /// </summary>
        public static string Error_OnSaving {
            get {
                return ResourceManager.GetString("Error_OnSaving", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand all.
        /// </summary>
        public static string ExpandAll {
            get {
                return ResourceManager.GetString("ExpandAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter.
        /// </summary>
        public static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filtered out.
        /// </summary>
        public static string FilteredOut {
            get {
                return ResourceManager.GetString("FilteredOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filters.
        /// </summary>
        public static string Filters {
            get {
                return ResourceManager.GetString("Filters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Function.
        /// </summary>
        public static string Function {
            get {
                return ResourceManager.GetString("Function", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Function:.
        /// </summary>
        public static string FunctionLabel {
            get {
                return ResourceManager.GetString("FunctionLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide all.
        /// </summary>
        public static string HideAll {
            get {
                return ResourceManager.GetString("HideAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Don&apos;t activate this object.
        /// </summary>
        public static string InActiveTooltip {
            get {
                return ResourceManager.GetString("InActiveTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Can&apos;t create new action because up to 30 actions can be created.
        /// </summary>
        public static string Information_ActionLimitReached {
            get {
                return ResourceManager.GetString("Information_ActionLimitReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bolded objects are those used in other items..
        /// </summary>
        public static string Information_BoldedObjects {
            get {
                return ResourceManager.GetString("Information_BoldedObjects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Special days can only be set in recurrent schedules..
        /// </summary>
        public static string Information_CanNotSetNonrecurrentSpecialDay {
            get {
                return ResourceManager.GetString("Information_CanNotSetNonrecurrentSpecialDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select objects first to display the daily plan..
        /// </summary>
        public static string Information_ChooseParametersFirst {
            get {
                return ResourceManager.GetString("Information_ChooseParametersFirst", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is no schedule defined for chosen object and date making daily plan useless..
        /// </summary>
        public static string Information_DailyPlanNotAvaliable {
            get {
                return ResourceManager.GetString("Information_DailyPlanNotAvaliable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New end date is earlier than start date so it&apos;s been moved to start date..
        /// </summary>
        public static string Information_EndDateBeChangedToStartDate {
            get {
                return ResourceManager.GetString("Information_EndDateBeChangedToStartDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ??No Action:{0}.
        /// </summary>
        public static string Information_NoAction {
            get {
                return ResourceManager.GetString("Information_NoAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No matching schedule found..
        /// </summary>
        public static string Information_NoMatchingSchedulesFound {
            get {
                return ResourceManager.GetString("Information_NoMatchingSchedulesFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No schedules defined. To add schedule click &apos;Add schedule &apos; button..
        /// </summary>
        public static string Information_NoSchedules {
            get {
                return ResourceManager.GetString("Information_NoSchedules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No special days defined. To add special day click &apos;Add special day &apos; button..
        /// </summary>
        public static string Information_NoSpecialDays {
            get {
                return ResourceManager.GetString("Information_NoSpecialDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No parameters/subparameters defined..
        /// </summary>
        public static string Information_NothingDefined {
            get {
                return ResourceManager.GetString("Information_NothingDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No timeframe defined. To add timeframe click &apos;Add timeframet &apos; button..
        /// </summary>
        public static string Information_NoTimeframe {
            get {
                return ResourceManager.GetString("Information_NoTimeframe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One of the parameters that you are trying to delete is used in schedules. To remove dependency between this parameter and those schedules, open those schedules and do the selected modifications..
        /// </summary>
        public static string Information_ParameterUsedInSchedule {
            get {
                return ResourceManager.GetString("Information_ParameterUsedInSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Can&apos;t delete schedule that is assigned to action.
        /// </summary>
        public static string Information_ScheduleCantBeRemoved {
            get {
                return ResourceManager.GetString("Information_ScheduleCantBeRemoved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Can&apos;t create new schedule because up to 50 schedules can be created.
        /// </summary>
        public static string Information_ScheduleLimitReached {
            get {
                return ResourceManager.GetString("Information_ScheduleLimitReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This Special day is already used in schedule..
        /// </summary>
        public static string Information_SpecialDayAlreadyInSchedule {
            get {
                return ResourceManager.GetString("Information_SpecialDayAlreadyInSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Can&apos;t create new special day because up to 20 special days can be created.
        /// </summary>
        public static string Information_SpecialDayLimitReached {
            get {
                return ResourceManager.GetString("Information_SpecialDayLimitReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Special days can only be set in recurrent schedules.
        /// </summary>
        public static string Information_SpecialDaysOnlyInRecurrent {
            get {
                return ResourceManager.GetString("Information_SpecialDaysOnlyInRecurrent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Can&apos;t create new system special day because up to 50 can be created.
        /// </summary>
        public static string Information_SystemSpecialDayLimitReached {
            get {
                return ResourceManager.GetString("Information_SystemSpecialDayLimitReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Can&apos;t create new timeframe because up to 6 timeframes can be created.
        /// </summary>
        public static string Information_TimeframeLimitReached {
            get {
                return ResourceManager.GetString("Information_TimeframeLimitReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum number of actions to be created has been reached..
        /// </summary>
        public static string Inofrmation_MaximumNumberOfActionsToBeCreatedHasBeenReached {
            get {
                return ResourceManager.GetString("Inofrmation_MaximumNumberOfActionsToBeCreatedHasBeenReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mode:.
        /// </summary>
        public static string Mode {
            get {
                return ResourceManager.GetString("Mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Monthly view.
        /// </summary>
        public static string MonthlyView {
            get {
                return ResourceManager.GetString("MonthlyView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to More items.
        /// </summary>
        public static string More {
            get {
                return ResourceManager.GetString("More", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add new action.
        /// </summary>
        public static string NewAction {
            get {
                return ResourceManager.GetString("NewAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}/{1} selected items.
        /// </summary>
        public static string NFromKSelectedItems {
            get {
                return ResourceManager.GetString("NFromKSelectedItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Non-recurrent.
        /// </summary>
        public static string NonRecurrent {
            get {
                return ResourceManager.GetString("NonRecurrent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Schedule without recurring effect..
        /// </summary>
        public static string NonRecurrentTooltip {
            get {
                return ResourceManager.GetString("NonRecurrentTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No parameters available.
        /// </summary>
        public static string NoParametersAvailable {
            get {
                return ResourceManager.GetString("NoParametersAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to n/a.
        /// </summary>
        public static string NotAvailable {
            get {
                return ResourceManager.GetString("NotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Objects.
        /// </summary>
        public static string Objects {
            get {
                return ResourceManager.GetString("Objects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Object type.
        /// </summary>
        public static string ObjectType {
            get {
                return ResourceManager.GetString("ObjectType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Object type:.
        /// </summary>
        public static string ObjectTypeLabel {
            get {
                return ResourceManager.GetString("ObjectTypeLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        public static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ok.
        /// </summary>
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On.
        /// </summary>
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameters.
        /// </summary>
        public static string Parameters {
            get {
                return ResourceManager.GetString("Parameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameters:.
        /// </summary>
        public static string ParametersLabel {
            get {
                return ResourceManager.GetString("ParametersLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove actiom?
        ///To remove selected action click &apos;Yes&apos; button..
        /// </summary>
        public static string Question_RemoveAction {
            get {
                return ResourceManager.GetString("Question_RemoveAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove schedule
        ///{0} ? 
        ///To remove schedule click &apos;Yes&apos; button..
        /// </summary>
        public static string Question_RemoveSchedule {
            get {
                return ResourceManager.GetString("Question_RemoveSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove special day
        ///{0} ? 
        ///To remove special day click &apos;Yes&apos; button..
        /// </summary>
        public static string Question_RemoveSpecialDay {
            get {
                return ResourceManager.GetString("Question_RemoveSpecialDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to remove system special day
        ///{0}?
        ///To remove system special day click &apos;Yes&apos; button..
        /// </summary>
        public static string Question_RemoveSystemSpecialDay {
            get {
                return ResourceManager.GetString("Question_RemoveSystemSpecialDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want disable recurrency for {0}
        ///and remove all special days and timeframes?.
        /// </summary>
        public static string Question_SetToNonRecurent {
            get {
                return ResourceManager.GetString("Question_SetToNonRecurent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to switch between recurrent and nonrecurrent schedule. Data in chosen schedule type will be lost and those type of schedule will be replaced with new one..
        /// </summary>
        public static string Question_SpecialDaysChange {
            get {
                return ResourceManager.GetString("Question_SpecialDaysChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recurrency:.
        /// </summary>
        public static string Recurrency {
            get {
                return ResourceManager.GetString("Recurrency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recurrent.
        /// </summary>
        public static string Recurrent {
            get {
                return ResourceManager.GetString("Recurrent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Schedule with recurring effect..
        /// </summary>
        public static string RecurrentTooltip {
            get {
                return ResourceManager.GetString("RecurrentTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Schedule.
        /// </summary>
        public static string Schedule {
            get {
                return ResourceManager.GetString("Schedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default name.
        /// </summary>
        public static string ScheduleDefaultName {
            get {
                return ResourceManager.GetString("ScheduleDefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Schedules.
        /// </summary>
        public static string Schedules {
            get {
                return ResourceManager.GetString("Schedules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Schedules count.
        /// </summary>
        public static string SchedulesCount {
            get {
                return ResourceManager.GetString("SchedulesCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select date.
        /// </summary>
        public static string SelectDate {
            get {
                return ResourceManager.GetString("SelectDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected items.
        /// </summary>
        public static string SelectedItems {
            get {
                return ResourceManager.GetString("SelectedItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected parameters.
        /// </summary>
        public static string SelectedParameters {
            get {
                return ResourceManager.GetString("SelectedParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected subparameters.
        /// </summary>
        public static string SelectedSubParameters {
            get {
                return ResourceManager.GetString("SelectedSubParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default name.
        /// </summary>
        public static string SpecialDayDefaultName {
            get {
                return ResourceManager.GetString("SpecialDayDefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Special days.
        /// </summary>
        public static string SpecialDays {
            get {
                return ResourceManager.GetString("SpecialDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Special days:.
        /// </summary>
        public static string SpecialDaysLabel {
            get {
                return ResourceManager.GetString("SpecialDaysLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add special day.
        /// </summary>
        public static string SpecialDaysMenu {
            get {
                return ResourceManager.GetString("SpecialDaysMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start.
        /// </summary>
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start date.
        /// </summary>
        public static string StartDateLong {
            get {
                return ResourceManager.GetString("StartDateLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start date.
        /// </summary>
        public static string StartDateShort {
            get {
                return ResourceManager.GetString("StartDateShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start time.
        /// </summary>
        public static string StartTime {
            get {
                return ResourceManager.GetString("StartTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subparameters.
        /// </summary>
        public static string SubParameters {
            get {
                return ResourceManager.GetString("SubParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subparameters:.
        /// </summary>
        public static string SubParametersLabel {
            get {
                return ResourceManager.GetString("SubParametersLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System data.
        /// </summary>
        public static string SystemData {
            get {
                return ResourceManager.GetString("SystemData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System data table.
        /// </summary>
        public static string SystemDataTable {
            get {
                return ResourceManager.GetString("SystemDataTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System details.
        /// </summary>
        public static string SystemDetails {
            get {
                return ResourceManager.GetString("SystemDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System special days.
        /// </summary>
        public static string SystemSpecialDays {
            get {
                return ResourceManager.GetString("SystemSpecialDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timeframes.
        /// </summary>
        public static string Timeframes {
            get {
                return ResourceManager.GetString("Timeframes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timetable.
        /// </summary>
        public static string Timetable {
            get {
                return ResourceManager.GetString("Timetable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Today.
        /// </summary>
        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unhandled exception occurred:
        ///{0}.
        /// </summary>
        public static string UnhandledException {
            get {
                return ResourceManager.GetString("UnhandledException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Groups have to contain at least one parameter.
        /// </summary>
        public static string ValidationMesage_EmptyGroup {
            get {
                return ResourceManager.GetString("ValidationMesage_EmptyGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description can not be longer than 250 characters..
        /// </summary>
        public static string ValidationMessage_DescriptionMaxLenghtExceeded {
            get {
                return ResourceManager.GetString("ValidationMessage_DescriptionMaxLenghtExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected Special day is already used in schedule..
        /// </summary>
        public static string ValidationMessage_DuplicatedSpecialDay {
            get {
                return ResourceManager.GetString("ValidationMessage_DuplicatedSpecialDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End date can&apos;t be empty..
        /// </summary>
        public static string ValidationMessage_EmptyEndDate {
            get {
                return ResourceManager.GetString("ValidationMessage_EmptyEndDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start date can&apos;t be empty..
        /// </summary>
        public static string ValidationMessage_EmptyStartDate {
            get {
                return ResourceManager.GetString("ValidationMessage_EmptyStartDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start time can&apos;t be empty..
        /// </summary>
        public static string ValidationMessage_EmptyStartTime {
            get {
                return ResourceManager.GetString("ValidationMessage_EmptyStartTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End date can&apos;t be earlier than start date..
        /// </summary>
        public static string ValidationMessage_EndDateBeforeStartDate {
            get {
                return ResourceManager.GetString("ValidationMessage_EndDateBeforeStartDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End time cant&apos;t be earlier than start time..
        /// </summary>
        public static string ValidationMessage_EndTimeBeforeStartTime {
            get {
                return ResourceManager.GetString("ValidationMessage_EndTimeBeforeStartTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time has to be between 00:00 and 23:59..
        /// </summary>
        public static string ValidationMessage_EndTimeInRange {
            get {
                return ResourceManager.GetString("ValidationMessage_EndTimeInRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid time range. To create an action correct one time range..
        /// </summary>
        public static string ValidationMessage_InvalidActions {
            get {
                return ResourceManager.GetString("ValidationMessage_InvalidActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid date range..
        /// </summary>
        public static string ValidationMessage_InvalidDateRange {
            get {
                return ResourceManager.GetString("ValidationMessage_InvalidDateRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid function chosen.
        /// </summary>
        public static string ValidationMessage_InvalidFunctionChosen {
            get {
                return ResourceManager.GetString("ValidationMessage_InvalidFunctionChosen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid parameters.
        /// </summary>
        public static string ValidationMessage_InvalidParameters {
            get {
                return ResourceManager.GetString("ValidationMessage_InvalidParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid subparameters.
        /// </summary>
        public static string ValidationMessage_InvalidSubParameters {
            get {
                return ResourceManager.GetString("ValidationMessage_InvalidSubParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid timeframe..
        /// </summary>
        public static string ValidationMessage_InvalidTimeframes {
            get {
                return ResourceManager.GetString("ValidationMessage_InvalidTimeframes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name can&apos;t be empty..
        /// </summary>
        public static string ValidationMessage_NameEmpty {
            get {
                return ResourceManager.GetString("ValidationMessage_NameEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name can&apos;t be longer than 150 characters..
        /// </summary>
        public static string ValidationMessage_NameMaxLenghtExceeded {
            get {
                return ResourceManager.GetString("ValidationMessage_NameMaxLenghtExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name couldn&apos;t contain symbol &apos;#&apos;..
        /// </summary>
        public static string ValidationMessage_NameWithHash {
            get {
                return ResourceManager.GetString("ValidationMessage_NameWithHash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No function chosen.
        /// </summary>
        public static string ValidationMessage_NoFunctionChosen {
            get {
                return ResourceManager.GetString("ValidationMessage_NoFunctionChosen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No mode chosen.
        /// </summary>
        public static string ValidationMessage_NoModeChosen {
            get {
                return ResourceManager.GetString("ValidationMessage_NoModeChosen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No object type chosen.
        /// </summary>
        public static string ValidationMessage_NoObjectTypeChosen {
            get {
                return ResourceManager.GetString("ValidationMessage_NoObjectTypeChosen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No parameters chosen.
        /// </summary>
        public static string ValidationMessage_NoParametersChosen {
            get {
                return ResourceManager.GetString("ValidationMessage_NoParametersChosen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No subparameters chosen.
        /// </summary>
        public static string ValidationMessage_NoSubParametersChosen {
            get {
                return ResourceManager.GetString("ValidationMessage_NoSubParametersChosen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max (#parameters) count is 100.
        /// </summary>
        public static string ValidationMessage_ParametersCountExceeded {
            get {
                return ResourceManager.GetString("ValidationMessage_ParametersCountExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One of the parameters that you are trying to delete is used in schedules. To remove dependency between this parameter and those schedules, open those schedules and do the selected modifications..
        /// </summary>
        public static string ValidationMessage_ParameterUsedInSchedules {
            get {
                return ResourceManager.GetString("ValidationMessage_ParameterUsedInSchedules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recurent schedule with special days must have at least one timeframe..
        /// </summary>
        public static string ValidationMessage_RecurentScheduleWithoutTimeframes {
            get {
                return ResourceManager.GetString("ValidationMessage_RecurentScheduleWithoutTimeframes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recurrent schedule must have at least one special day selected..
        /// </summary>
        public static string ValidationMessage_SpecialDayIsNotSelected {
            get {
                return ResourceManager.GetString("ValidationMessage_SpecialDayIsNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start time and End time both has to be filled or empty..
        /// </summary>
        public static string ValidationMessage_StartAndEndTimeBothFilledOrEmpty {
            get {
                return ResourceManager.GetString("ValidationMessage_StartAndEndTimeBothFilledOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time has to be between 00:00 and 23:59.
        /// </summary>
        public static string ValidationMessage_StartTimeInRange {
            get {
                return ResourceManager.GetString("ValidationMessage_StartTimeInRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Max (#subparameters) count is 100.
        /// </summary>
        public static string ValidationMessage_SubParametersCountExceeded {
            get {
                return ResourceManager.GetString("ValidationMessage_SubParametersCountExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New timeframe overlaps another one..
        /// </summary>
        public static string ValidationMessage_TimeframeOverlapAnother {
            get {
                return ResourceManager.GetString("ValidationMessage_TimeframeOverlapAnother", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timeframe with no day selected..
        /// </summary>
        public static string ValidationMessage_TimeframeWithNoDaySelected {
            get {
                return ResourceManager.GetString("ValidationMessage_TimeframeWithNoDaySelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Function has to have {0} parameters selected and another null..
        /// </summary>
        public static string ValidationMessage_WrongNumberOfParameters {
            get {
                return ResourceManager.GetString("ValidationMessage_WrongNumberOfParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Function has to have {0} subparameters selected and another {1} null..
        /// </summary>
        public static string ValidationMessage_WrongNumberOfSubparameters {
            get {
                return ResourceManager.GetString("ValidationMessage_WrongNumberOfSubparameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicated parameters.
        /// </summary>
        public static string ValidationMessege_DuplicatedParameters {
            get {
                return ResourceManager.GetString("ValidationMessege_DuplicatedParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End date can&apos;t be earlier than {0}.
        /// </summary>
        public static string ValidatonMessage_EndDateCantBeEarlierThan {
            get {
                return ResourceManager.GetString("ValidatonMessage_EndDateCantBeEarlierThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End date can&apos;t be later than {0}.
        /// </summary>
        public static string ValidatonMessage_EndDateCantBeLaterThan {
            get {
                return ResourceManager.GetString("ValidatonMessage_EndDateCantBeLaterThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One of the parameters chosen overlaps with an already selected group..
        /// </summary>
        public static string ValidatonMessage_ParameterOverlapsWithSchedule {
            get {
                return ResourceManager.GetString("ValidatonMessage_ParameterOverlapsWithSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start date can&apos;t be earlier than {0}.
        /// </summary>
        public static string ValidatonMessage_StartDateCantBeEarlierThan {
            get {
                return ResourceManager.GetString("ValidatonMessage_StartDateCantBeEarlierThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start date can&apos;t be later than {0}.
        /// </summary>
        public static string ValidatonMessage_StartDateCantBeLaterThan {
            get {
                return ResourceManager.GetString("ValidatonMessage_StartDateCantBeLaterThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Weekly view.
        /// </summary>
        public static string WeeklyView {
            get {
                return ResourceManager.GetString("WeeklyView", resourceCulture);
            }
        }
    }
}
