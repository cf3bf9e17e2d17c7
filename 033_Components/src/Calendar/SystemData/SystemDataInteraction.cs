/*
 * Builds a screen interaction for the system data screen by handing ISystemDataViewModel to the
 * ScreenInteraction base.
 */
using Components.Framework.Mvvm.Interactions;

namespace Components.Calendar.SystemData
{
    public class SystemDataInteraction : ScreenInteraction
    {
        public SystemDataInteraction()
            : base(typeof(ISystemDataViewModel)) { }
    }
}
