using System;

namespace BraleNix.Utilities.common
{
    /// <summary>
    /// One stored camera picture. SessionId is not set by the full constructor.
    /// </summary>
    public class PictureData
    {
        private int _pictureId;
        private int _cameraId;
        private DateTime _date;
        private int _size;
        private int _sessionId;
        private int _alarmType;
        private int _partNumber;
        private int _nextImageId;

        public PictureData()
        {
        }

        public PictureData(int picturId, int cameraId, DateTime date, int alarmType, int size, int partNumber, int nextImageId)
        {
            Id = picturId;
            CameraId = cameraId;
            Date = date;
            Size = size;
            AlarmType = alarmType;
            PartNumber = partNumber;
            NextImageId = nextImageId;
        }

        public int Id
        {
            get
            {
                return _pictureId;
            }
            set
            {
                _pictureId = value;
            }
        }

        public int CameraId
        {
            get
            {
                return _cameraId;
            }
            set
            {
                _cameraId = value;
            }
        }

        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                _date = value;
            }
        }

        public int Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        public int SessionId
        {
            get
            {
                return _sessionId;
            }
            set
            {
                _sessionId = value;
            }
        }

        public int AlarmType
        {
            get
            {
                return _alarmType;
            }
            set
            {
                _alarmType = value;
            }
        }

        public int PartNumber
        {
            get
            {
                return _partNumber;
            }

            set
            {
                _partNumber = value;
            }
        }

        public int NextImageId
        {
            get { return _nextImageId; }
            set { _nextImageId = value; }
        }
    }
}
