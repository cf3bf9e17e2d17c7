/*
 * Carries a change to stored connection parameters: which parameter changed, the parameter set
 * after the change, and an action number.
 */
using System;
using UdPluginApi.Data;

namespace UdPluginApi.Events
{
    public class EventUdConfigurationParametersChangedParameters : EventArgs
    {
        public readonly ConfigurationParameter ElementId;
        public readonly IUdConfigurationParameters ConfigurationParameters;
        public readonly int ActionId;
        /// <summary>
        /// The connectionString argument is an IUdConfigurationParameters object, not a string, and
        /// it is stored in ConfigurationParameters.
        /// </summary>
        public EventUdConfigurationParametersChangedParameters(ConfigurationParameter elementId, IUdConfigurationParameters connectionString, int actionId)
        {
            ElementId = elementId;
            ConfigurationParameters = connectionString;
            ActionId = actionId;
        }
    }
}
