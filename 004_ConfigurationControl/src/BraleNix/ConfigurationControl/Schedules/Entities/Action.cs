// Joined from EvteTix 012 (Schedules/Entities/Action.cs) into the BraleNix family: a schedule's action slot (ScheduleRepository);
// FunctionAreaMapper's default case is written in place (BraleNix has no area mapper).
using System.Collections.Generic;
using BraleNix.ConfigurationControl.DoorGroupsSchedules.Entities;
using BraleNix.ConfigurationControl.Functions;
using BraleNix.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;

namespace BraleNix.ConfigurationControl.Schedules.Entities
{
    ///<summary>
    /// It describes how Action model looks like.
    ///</summary>
    public class Action
    {
        private int _actionId;
        private bool _active;
        private string _name;
        private FunctionData _functionData;
        private List<DoorGroupsData> _doorGroupsData;

        /// <summary>
        /// Action ID.
        /// </summary>
        public int ActionId
        {
            get { return _actionId; }
            set { _actionId = value; }
        }

        /// <summary>
        /// Specifies active status.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// Name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Get the function data.
        /// </summary>
        /// <returns>The FunctionData.</returns>
        public FunctionData GetFunctionData()
        {
            return _functionData;
        }

        /// <summary>
        /// Get the door groups configuration.
        /// </summary>
        /// <returns>Door groups configuration list.</returns>
        public List<DoorGroupsData> GetDoorGroupsData()
        {
            return _doorGroupsData;
        }

        /// <summary>
        /// Sets function data based on the given parameters.
        /// </summary>
        /// <param name="functionType">The function type.</param>
        /// <param name="devices">The devices list.</param>
        /// <param name="mode">The working mode.</param>
        /// <param name="functionModes">The enum with Function modes.</param>
        public void SetFunctionData(FunctionType functionType, List<int> devices, int? mode, FunctionModes functionModes)
        {
            // Function data is always rebuilt from scratch, so earlier areas or modes are
            // discarded.
            var functionData = new FunctionData();
            functionData.Function = (int)functionType;

            // Areas are applied only when the device list is neither null nor empty. BraleNix's functions have none of
            // the area lists of EvteTix's FunctionAreaMapper, so its default applies: no areas, the first device.
            if (!devices.IsNullOrEmpty())
            {
                functionData.Areas = 0;
                functionData.DeviceIndex = devices[0];
            }

            // A null functionModes leaves the data without a mode, and mode is then ignored.
            if (functionModes != null)
            {
                functionData = functionModes.FillFunctionMode(functionData, functionType, mode);
            }

            _functionData = functionData;
        }

        /// <summary>
        /// Sets door groups configuration.
        /// </summary>
        /// <param name="doorGroupsData">The door groups data list.</param>
        public void SetDoorGroupsData(List<DoorGroupsData> doorGroupsData)
        {
            // The list is stored as the caller passed it, and GetDoorGroupsData returns that same
            // list.
            _doorGroupsData = doorGroupsData;
        }
    }
}
