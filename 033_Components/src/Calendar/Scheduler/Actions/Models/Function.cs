/*
 * A bindable wrapper around an API ActionInfo. The selection validator checks its IsAvailable flag
 * to reject a chosen function that is no longer usable.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.Actions.Models
{
    public sealed class Function : ViewModelBase
    {
        private bool isAvailable = true;
        public Function(Api.Models.ActionInfo relatedActionInfo)
        {
            RelatedActionInfo = relatedActionInfo;
        }

        /// <summary>
        /// Id and Name are read from the wrapped info on every access rather than copied.
        /// </summary>
        public int Id
        {
            get { return RelatedActionInfo.Id; }
        }
        public string Name
        {
            get { return RelatedActionInfo.Description; }
        }

        public bool IsAvailable
        {
            get { return isAvailable; }
            set
            {
                Set(ref isAvailable, value);
            }
        }

        public Api.Models.ActionInfo RelatedActionInfo { get; private set; }
    }
}
