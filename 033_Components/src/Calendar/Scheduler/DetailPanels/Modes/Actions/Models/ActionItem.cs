/*
 * Display row for one API action: Index and Name are read through from the wrapped action on each
 * access, while the four text fields are filled in by ActionsService when the row is built.
 */
using Components.Api.Models;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.Actions.Models
{
    internal sealed class ActionItem
    {
        public ActionItem(Action relatedAction)
        {
            RelatedAction = relatedAction;
        }

        public Action RelatedAction { get; private set; }

        public int Index => RelatedAction.Index;

        public string Name => RelatedAction.Name;

        public string FunctionName { get; set; }

        public string Parameters { get; set; }

        public string SubParameters { get; set; }

        public string TypeName { get; set; }
    }
}
