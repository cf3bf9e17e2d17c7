namespace Classic.CommandControl
{
    /// <summary>
    /// Which locations the device lists show.
    /// </summary>
    internal enum ListMode
    {
        None,
        Enable,
        Seperated,
        All
    }

    /// <summary>
    /// An entry of the list-mode selector: the mode and its text.
    /// </summary>
    internal sealed class ModeMenuItem
    {
        private readonly ListMode mode;
        private readonly string text;

        internal ModeMenuItem(ListMode mode, string text)
        {
            this.mode = mode;
            this.text = text;
        }

        internal ListMode GetMode()
        {
            return mode;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
