/*
 * View-model for one object id offered under an action. The service sets HasDefaultAction and
 * IsSelectable when it builds items, and sets UsedInSelectedTimeSpan from the schedules in the
 * chosen range, while the user drives IsSelected. Only IsSelected and UsedInSelectedTimeSpan raise
 * change notifications through Set. RepresentsActionId reads through RepresentsActionInfo, so that
 * must be non-null.
 */
using Components.Api.Models;
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects.Models
{
    public sealed class SystemObjectItem : ViewModelBase
    {
        private bool isSelected;
        private bool usedInSelectedTimeSpan;

        public SystemObjectItem(int representsParamId, string displayName, ActionInfo representsActionInfo)
        {
            DisplayName = displayName;
            RepresentsParamId = representsParamId;
            RepresentsActionInfo = representsActionInfo;
        }

        public string DisplayName { get; private set; }
        
        public bool IsSelected
        {
            get { return isSelected; }
            set { Set(ref isSelected, value); }
        }
        
        public bool HasDefaultAction { get; set; }
        
        public bool IsSelectable { get; set; }
        
        public int RepresentsActionId => RepresentsActionInfo.Id;

        public int RepresentsParamId { get; private set; }
        
        public ActionInfo RepresentsActionInfo { get; private set; }

        public bool UsedInSelectedTimeSpan
        {
            get { return usedInSelectedTimeSpan; }
            set { Set(ref usedInSelectedTimeSpan, value); }
        }
    }
}
