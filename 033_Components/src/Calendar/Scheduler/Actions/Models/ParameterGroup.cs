/*
 * Groups parameters under a heading parameter for the matrix view. The matrix rules count the
 * selected entries of each group against a per-group maximum.
 */
using System.Collections.ObjectModel;
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.Actions.Models
{
    public sealed class ParameterGroup : ViewModelBase
    {
        private int maxParameters;
        public ParameterGroup(Parameter groupParameter)
        {
            Group = groupParameter;
        }

        public Parameter Group { get; private set; }
        /// <summary>
        /// No value is set at construction, so this stays null until assigned.
        /// </summary>
        public ObservableCollection<Parameter> Parameters { get; set; }
        public int MaxParameters
        {
            get { return maxParameters; }
            set
            {
                Set(ref maxParameters, value);
            }
        }
    }
}
