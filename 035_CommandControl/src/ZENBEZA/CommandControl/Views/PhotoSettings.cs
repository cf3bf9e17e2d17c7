namespace ZENBEZA.CommandControl.Views
{
    /// <summary>
    /// What AsyncControlUserEditView lets the operator set for the photos of an asynchronous
    /// command: taking a photo every period (TakePhoto) and a remote photo every period (RemotePhoto), each enabled or
    /// not, used or not, with or without its period. Written from the view's calls; the control sends
    /// it as one number, three bits for each (take photo in bits 0 to 2, remote photo in bits 3 to 5).
    /// The view's file named it ColumnState, the name of the phone dialog's columns.
    /// </summary>
    internal struct PhotoSettings
    {
        internal PhotoOption TakePhoto;
        internal PhotoOption RemotePhoto;

        public static explicit operator PhotoSettings(int kind)
        {
            return new PhotoSettings { TakePhoto = new PhotoOption(kind), RemotePhoto = new PhotoOption(kind >> 3) };
        }
    }

    internal struct PhotoOption
    {
        internal PhotoOption(int bits)
        {
            Enabled = (bits & 1) != 0;
            Use = (bits & 2) != 0;
            Period = (bits & 4) != 0;
        }

        internal bool Enabled { get; }

        internal bool Use { get; }

        internal bool Period { get; }
    }
}
