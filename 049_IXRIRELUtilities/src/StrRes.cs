using IXRIREL.Config;

namespace IXRIREL.Utilities
{
    /// <summary>
    /// The messages IntegerCollection's checks give (an index list that can't be read): the
    /// family's localized texts, by name, as Dl500Resources gives its own. Written from their caller.
    /// </summary>
    internal static class StrRes
    {
        internal static string IDXC_MSG1
        {
            get { return CultureResources.GetString("IDXC_MSG1"); }
        }

        internal static string IDXC_MSG2
        {
            get { return CultureResources.GetString("IDXC_MSG2"); }
        }

        internal static string IDXC_MSG5
        {
            get { return CultureResources.GetString("IDXC_MSG5"); }
        }

        internal static string IDXC_MSG6
        {
            get { return CultureResources.GetString("IDXC_MSG6"); }
        }

        internal static string IDXC_MSG7
        {
            get { return CultureResources.GetString("IDXC_MSG7"); }
        }
    }
}
