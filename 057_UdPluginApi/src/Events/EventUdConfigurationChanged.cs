/*
 * Carries a configuration change: which entity type changed, the indexes touched, the action type
 * and the panel.
 */
using System;
using System.Collections.Generic;

namespace UdPluginApi.Events
{
    public class EventUdConfigurationChanged : EventArgs
    {
        public readonly string EntityType;
        /// <summary>
        /// The constructor stores the caller's list itself, so later changes to that list show
        /// through this event.
        /// </summary>
        public readonly List<int> EntityIndex;
        public readonly int ActionType;
        public readonly int PanelId;

        /// <summary>
        /// The action types a configuration editor reports: records changed, added or deleted.
        /// </summary>
        public enum ReasonValue
        {
            Change = 201,
            Insert = 202,
            Delete = 203
        }

        public EventUdConfigurationChanged(string entityType, List<int> entityIndex, int actionType, int panelId)
        {
            EntityType = entityType;
            EntityIndex = entityIndex;
            ActionType = actionType;
            PanelId = panelId;
        }
    }
}
