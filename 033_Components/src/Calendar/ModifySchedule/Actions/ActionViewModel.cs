/*
 * Wraps one model Action for the list with display texts and the validation state written by
 * ActionListViewModelValidator. The IDataErrorInfo indexer returns the same Error for every
 * column, so any bound property shows the action-level message. Only Error goes through the base
 * Set helper with its property name, while the other properties are plain auto-properties.
 */
namespace Components.Calendar.ModifySchedule.Actions
{
    using System.ComponentModel;
    using Components.Api;
    using Components.Api.Models;
    using Components.Framework.Mvvm;

    public class ActionViewModel : ViewModelBase, IDataErrorInfo
    {
        private Action action;
        private string error;

        public ActionViewModel(Action action)
        {
            this.Action = action;
        }

        public string ActionTypeDescription { get; set; }

        public string FunctionDescription { get; set; }

        public string ParametersText { get; set; }

        public string OnlyParameters { get; set; }

        public Action Action { get; private set; }

        public KnownActionTypes ActionType { get; set; }

        public bool IsValid { get; set; }

        public string Error
        {
            get => this.error;

            set => this.Set(ref this.error, value, nameof(this.Error));
        }

        public string this[string columnName]
        {
            get
            {
                return this.Error;
            }
        }
    }
}
