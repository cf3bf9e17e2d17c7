using System;

namespace Components.Framework.Infrastructure
{
    internal sealed class TimeService : ITimeService
    {
        public const int MinutesInADay = 1440;

        public DateTime CurrentDay => DateTime.Today;
    }
}
