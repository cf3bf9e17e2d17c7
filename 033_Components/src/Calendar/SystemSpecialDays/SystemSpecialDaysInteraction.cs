/*
 * Screen interaction tied to ISystemSpecialDaysViewModel through its base constructor.
 */
using Components.Framework.Mvvm.Interactions;

namespace Components.Calendar.SystemSpecialDays
{
    public class SystemSpecialDaysInteraction : ScreenInteraction
    {
        public SystemSpecialDaysInteraction() : base(typeof(ISystemSpecialDaysViewModel))
        {
        }
    }
}
