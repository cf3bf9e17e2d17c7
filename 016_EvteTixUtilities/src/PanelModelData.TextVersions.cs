/*
 * Turns the whitespace-separated text from GetVersions into PanelVersion objects. Blank tokens are
 * skipped, and so is any token whose constructor throws.
 */
using System;
using System.Collections.Generic;

namespace EvteTix.Utilities
{
    public sealed partial class PanelModelData
    {
        

        private IEnumerable<PanelVersion> ParseTextVersions()
        {
            // Splitting on single characters leaves empty tokens between consecutive separators:
            // "1.0  2.0" gives "1.0", "", "2.0", and the empty one is skipped below.
            var vers = GetVersions().Split(new[] { ' ', '\n', '\r', '\t', '\v' });
            foreach(var ver in vers)
            {
                var trimmedVer = ver.Trim();
                if (string.IsNullOrEmpty(trimmedVer))
                    continue;

                PanelVersion p = null;
                try
                { 
                    p = new PanelVersion(trimmedVer);
                } catch (Exception) { }

                if (p == null)
                    continue;
                yield return p;
            }
        }
    }
}
