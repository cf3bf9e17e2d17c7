/*
 * View-model for one action type's group of selectable objects. The group does not keep Count and
 * SelectedCount current itself; the owning view model recomputes them from Items. The expand and
 * hide commands read IsExpanded to decide whether they are enabled.
 */
using System.Collections.Generic;
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects.Models
{
    public sealed class SystemObjectGroup : ViewModelBase
    {
        private bool isExpanded;

        private int count;
        private int selectedCount;

        public string DisplayName { get; set; }

        public int SelectedCount
        {
            get => selectedCount;
            set => Set(ref selectedCount, value);
        }

        public int Count
        {
            get => count;
            set => Set(ref count, value);
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { Set(ref isExpanded, value); }
        }

        public IList<SystemObjectItem> Items { get; set; }
    }
}
