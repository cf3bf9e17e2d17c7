using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.Filters.Models
{
    /// <summary>
    /// One choice of a filter list: an id within its category (for parameters, the action type).
    /// </summary>
    public sealed class FilterItem : ViewModelBase
    {
        private bool isSelected;

        public int CategoryId { get; set; }

        public int Id { get; set; }

        public string DisplayName { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set { Set(ref isSelected, value); }
        }
    }
}
