/*
 * Describes one action function offered for schedules: its action type, the numbered parameter and
 * subparameter choices with the most of each that may be selected, whether it is the default, its
 * function group and its view type.
 */
namespace Components.Api.Models
{
    using System.Collections.Generic;

    public class ActionInfo
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public int ActionTypeId { get; set; }

        public string ActionTypeDescription { get; set; }

        public Dictionary<int, string> Param1 { get; set; }

        public int SelectedParam1Max { get; set; }

        public Dictionary<int, string> Param2 { get; set; }

        public int SelectedParam2Max { get; set; }

        public bool IsDefault { get; set; }

        public int FunctionGroupId { get; set; }

        public int ActionViewType { get; set; }
    }
}
