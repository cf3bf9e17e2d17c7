/*
 * Message carrying a list of time frames; TimeFrames starts null.
 */
using System.Collections.Generic;
using Components.Api.Models;
namespace Components.Calendar.ModifySchedule.Messages
{
    public sealed class TimeframesModified
    {
        public List<TimeFrame> TimeFrames { get; set; }
    }
}
