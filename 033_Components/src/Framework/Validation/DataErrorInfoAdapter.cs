using System;
using System.ComponentModel;

namespace Components.Framework.Validation
{
    /// <summary>
    /// Serves IDataErrorInfo from a validator: the indexer gives a target's message, and a changed
    /// result is passed on as a property change so bindings ask again.
    /// </summary>
    public sealed class DataErrorInfoAdapter : IDisposable
    {
        private readonly IValidator validator;
        private readonly Action<string> notifyPropertyChanged;

        public DataErrorInfoAdapter(IValidator validator, Action<string> notifyPropertyChanged)
        {
            this.validator = validator;
            this.notifyPropertyChanged = notifyPropertyChanged;
            this.validator.PropertyChanged += OnValidatorPropertyChanged;
        }

        public string this[string columnName]
        {
            get
            {
                var result = validator[columnName];
                return result == null || result.IsValid ? null : result.ErrorMessage;
            }
        }

        public void Dispose()
        {
            validator.PropertyChanged -= OnValidatorPropertyChanged;
        }

        private void OnValidatorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            notifyPropertyChanged(e.PropertyName);
        }
    }
}
