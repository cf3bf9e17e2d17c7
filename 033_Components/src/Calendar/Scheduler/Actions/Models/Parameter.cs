/*
 * A selectable, bindable parameter entry. It starts unselected and available. The validators treat
 * an entry that is selected but not available as an error, whether it sits in a flat list or in a
 * matrix group.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.Actions.Models
{

    public class Parameter : ViewModelBase
    {
        private bool isSelected;
        private bool isAvailable = true;
        /// <summary>
        /// Set only through the property, never in the constructor, so it starts out null.
        /// </summary>
        private string info;
        public int Index { get; set; }
        public string Name { get; set; }
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                Set(ref isSelected, value);
            }
        }

        public bool IsAvailable
        {
            get { return isAvailable; }
            set
            {
                Set(ref isAvailable, value);
            }
        }

        public string Info
        {
            get { return info; }
            set
            {
                Set(ref info, value);
            }
        }
    }
}
