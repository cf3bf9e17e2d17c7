// Joined from BraleNix 004 (BraleNix/ConfigurationControl/Reports/Framework/ObservableObject.cs) into ZENBEZA's report designer.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZENBEZA.ConfigurationControl.Reports.Framework
{

    /// <summary>
    /// A base class for objects of which the properties must be observable.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        protected ObservableObject()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this with no
        /// argument.
        /// </summary>
        protected void RaisePropertyChangedEvent([CallerMemberName] string propertyName = "")
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot cause a null call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
