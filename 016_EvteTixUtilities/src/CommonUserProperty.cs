/*
 * Yields the user property descriptors in a fixed order, each with a running order index. The
 * remote PIN and language entries appear only when Version is 0 or between 1 and 2. The access
 * type entry is produced for every Version.
 */
using System;
using System.Collections.Generic;
using UdPluginApi.Utilities.CommonUsers;

namespace EvteTix.Utilities
{
    public sealed partial class CommonUserProperty : IUdCommonUserProperty
    {
        

        private IEnumerable<IUdCommonUserProperty> GetProperties()
        {
            // Order rises only when an entry is yielded, so indexes stay consecutive: for Version
            // 3, AccessType gets order 0.
            var order = 0;
            if (Version == 0 || (Version >= 1 && Version <= 2))
                yield return new CommonUserProperty(RemotePin, () => "Remote_Pin", () => "Remote_Pin", typeof(string), true, null, order++);
            var type = Type.GetDefType("ATS1UserType");
            // The upper bound here compares Version against a fixed version number.
            if (Version == 0 || (Version >= 1 && Version <= 2))
                yield return new CommonUserProperty(Language, () => "Language", () => "Language", type, false, Enum.ToObject(type, 0), order++);
            type = Type.GetDefType("ATSUserAccess");
            yield return new CommonUserProperty(AccessType, () => "AccessType", () => "AccessType", type, false, Enum.ToObject(type, 0), order++);
        }
    }
}
