/*
 * Observer given to StartCommandAndControl, receiving warnings and panel time updates.
 */
namespace SYTELOR.Utilities
{
    using System;

    public interface IPanelStatusObserver
    {       
        void Warn(Exception warning);

        void UpdateTime(TimeSpan timeSpan);
    }
}
