// Joined from the EvteTix panel manager (015 LocalizedStrings.cs) into the IXRIREL family.
using System.Globalization;
using System.Resources;

namespace IXRIREL.PanelManager
{
    /// <summary>
    /// Messages of the panel manager from its string resources; a message with no text there comes
    /// back as its resource name.
    /// </summary>
    internal static class LocalizedStrings
    {
        private static readonly ResourceManager Resources =
            new ResourceManager("IXRIREL.PanelManager.LocalizedStrings", typeof(LocalizedStrings).Assembly);

        internal static ResourceManager GetResourceManager()
        {
            return Resources;
        }

        private static string GetString(string name)
        {
            try
            {
                return Resources.GetString(name, CultureInfo.CurrentUICulture) ?? name;
            }
            catch (MissingManifestResourceException)
            {
                return name;
            }
        }

        internal static string GetMessage01()
        {
            return GetString("Message01");
        }

        internal static string GetMessage02()
        {
            return GetString("Message02");
        }

        internal static string GetMessage03()
        {
            return GetString("Message03");
        }

        internal static string GetMessage04()
        {
            return GetString("Message04");
        }

        internal static string GetMessage05()
        {
            return GetString("Message05");
        }

        internal static string GetMessage06()
        {
            return GetString("Message06");
        }

        internal static string GetMessage07()
        {
            return GetString("Message07");
        }

        internal static string GetMessage08()
        {
            return GetString("Message08");
        }

        internal static string GetMessage09()
        {
            return GetString("Message09");
        }

        internal static string GetMessage10()
        {
            return GetString("Message10");
        }

        internal static string GetMessage11()
        {
            return GetString("Message11");
        }

        internal static string GetMessage12()
        {
            return GetString("Message12");
        }

        internal static string GetMessage14()
        {
            return GetString("Message14");
        }

        internal static string GetMessage15()
        {
            return GetString("Message15");
        }

        internal static string GetMessage16()
        {
            return GetString("Message16");
        }

        internal static string GetMessage18()
        {
            return GetString("Message18");
        }

        internal static string GetMessage19()
        {
            return GetString("Message19");
        }

        internal static string GetMessage26()
        {
            return GetString("Message26");
        }
    }
}
