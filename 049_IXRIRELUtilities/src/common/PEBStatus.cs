/*
 * A picture limit and a picture count held as plain settable ints. Both stay 0 until they are set,
 * and nothing relates one to the other.
 */
namespace IXRIREL.Utilities.common
{
    public class PEBStatus
    {
        int _pictureLimit;
        int _pictureCount;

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
