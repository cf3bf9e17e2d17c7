/*
 * Plain data describing one function and its parameter lists. Each limit caps how many entries of
 * the matching list may be selected.
 */
using System.Collections.Generic;

namespace Components.Calendar.Scheduler.Actions.Models
{
	public class ActionInfo
    {
        public int FunctionIndex { get; set; }
        public string FunctionName { get; set; }
        public string ActionType { get; set; }
        public List<Parameter> Parameters { get; set; }
        public List<Parameter> SubParameters { get; set; }
        public int SelectedParametersLimit { get; set; }
        public int SelectedSubParametersLimit { get; set; }
	}
}
