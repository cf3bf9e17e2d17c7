/*
 * Carries the result of one creator run: a success flag that starts false, plus display lines for
 * the zones, outputs and filters it set up.
 */
using System.Collections.Generic;

namespace EvteTix.ConfigurationControl.Blocklock.Creators
{
    public class CreatedElements
    {
        public CreatedElements()
        {
        }

        public bool success = false;
        public List<string> ZonesCreated = new List<string>();
        public List<string> OutputsCreated = new List<string>();
        public List<string> filtersCreated = new List<string>();
    }
}
