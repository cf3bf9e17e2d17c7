using Components.Api;

namespace Components.Framework.AtsApiIntegration.Models
{
    /// <summary>
    /// Kind of object an action targets, with the name the panel gives it.
    /// </summary>
    public sealed class ActionType
    {
        public ActionType(KnownActionTypes type)
        {
            Type = type;
        }

        public KnownActionTypes Type { get; private set; }

        public string DisplayName { get; set; }
    }
}
