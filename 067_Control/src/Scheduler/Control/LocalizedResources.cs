using System.Drawing;

namespace Scheduler.Control
{
    /// <summary>
    /// The screens' numbered texts and images. Their resource table is not in the tree: each text
    /// accessor gives its number ("#" + n), each image a blank placeholder.
    /// </summary>
    internal static class LocalizedResources
    {
        internal static string GetText02()
        {
            return "#" + 2;
        }

        internal static string GetText05()
        {
            return "#" + 5;
        }

        internal static string GetText06()
        {
            return "#" + 6;
        }

        internal static string GetText08()
        {
            return "#" + 8;
        }

        internal static string GetText11()
        {
            return "#" + 11;
        }

        internal static string GetText24()
        {
            return "#" + 24;
        }

        internal static string GetText32()
        {
            return "#" + 32;
        }

        internal static string GetText33()
        {
            return "#" + 33;
        }

        internal static string GetText34()
        {
            return "#" + 34;
        }

        internal static string GetText35()
        {
            return "#" + 35;
        }

        internal static string GetText36()
        {
            return "#" + 36;
        }

        internal static string GetText37()
        {
            return "#" + 37;
        }

        internal static string GetText38()
        {
            return "#" + 38;
        }

        internal static string GetText42()
        {
            return "#" + 42;
        }

        internal static string GetText43()
        {
            return "#" + 43;
        }

        internal static string GetText45()
        {
            return "#" + 45;
        }

        internal static string GetText47()
        {
            return "#" + 47;
        }

        internal static string GetText48()
        {
            return "#" + 48;
        }

        internal static string GetText49()
        {
            return "#" + 49;
        }

        internal static string GetText53()
        {
            return "#" + 53;
        }

        internal static string GetText54()
        {
            return "#" + 54;
        }

        internal static string GetText56()
        {
            return "#" + 56;
        }

        internal static string GetText61()
        {
            return "#" + 61;
        }

        internal static string GetText62()
        {
            return "#" + 62;
        }

        internal static Image GetImage13()
        {
            return new Bitmap(16, 16);
        }
    }
}
