/*
 * Holds two settable numbers for a PEB, the picture limit and the picture count, both starting at
 * 0.
 */
namespace EvteTix.Utilities.common
{
    public class PEBStatus
    {
        private int _pictureLimit;

        private int _pictureCount;

        public PEBStatus()
        {
        }

        public int PictureLimit
        {
            get { return _pictureLimit; }
            set { _pictureLimit = value; }
        }

        public int PictureCount
        {
            get { return _pictureCount; }
            set { _pictureCount = value; }
        }
    }
}
