using Ace.Messages;

namespace Ace
{
    /// <summary>
    /// Factories of the link's own messages (probe, status, acknowledge and discovery), from the
    /// message driver file beside the assemblies (Ace.Messages' format; the file's data is not in
    /// the tree, so its name is this part's own).
    /// </summary>
    public static class MessageFactories
    {
        public const string DriverFileName = "Ace.Ats.drv";

        /// <summary>
        /// A new factory of the shared driver (the loader keeps the driver while it is in use).
        /// </summary>
        public static IMessageFactory Create()
        {
            return MessageDriverLoader.LoadDriver(DriverFileName, false).CreateFactory();
        }

        public static IMessageFactory GetDefault()
        {
            return Create();
        }

        public static IMessageFactory ahm()
        {
            return Create();
        }
    }
}
