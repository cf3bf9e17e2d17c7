/*
 * Sets the status of functions and parameters against an API schedule. Every method returns void,
 * so it changes the items it is passed instead of returning new ones.
 */
using Components.Calendar.Scheduler.Actions.Models;
using Components.Api.Models;
using System.Collections.Generic;

namespace Components.Calendar.Scheduler.Actions.Services
{
    public interface IActionAvailabilitySelector
    {
        void SetFunctionStatus(IEnumerable<Function> functions, Schedule apiSchedule, int scheduleActionId);

        void SetParameterStatus(IEnumerable<Parameter> parameters, Schedule apiSchedule, int scheduleActionId, int functionId);

        /// <summary>
        /// The global variants take no schedule action id. Instead they take a blockInvalid flag
        /// that decides how invalid parameters are handled.
        /// </summary>
        void SetGlobalParameterStatus(IEnumerable<Parameter> parameters, Schedule apiSchedule, int functionId, bool blockInvalid);

        void SetGlobalGroupParameterStatus(Parameter groupParameter, IEnumerable<Parameter> parameters, Schedule apiSchedule, int functionId, bool blockInvalid);

        /// <summary>
        /// The group variants also receive the group parameter that contains the given parameters.
        /// </summary>
        void SetGroupParmeterStatus(Parameter groupParameter, IEnumerable<Parameter> parameters, Schedule apiSchedule, int scheduleActionId, int functionId);
    }
}
