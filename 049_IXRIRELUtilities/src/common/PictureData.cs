/*
 * Metadata for one picture: ids, camera, date, alarm type, size, part number and next image id.
 * The parameterless constructor leaves every field at its default, which is 0 or
 * DateTime.MinValue. The seven-argument constructor fills all fields except SessionId.
 */
using System;

namespace IXRIREL.Utilities.common
{
    public class PictureData
    {
        int _id;
        int _cameraId;
        DateTime _date;
        int _size;
        int _sessionId;
        int _alarmType;
        int _partNumber;
        int _nextImageId;

        public PictureData(){
        }

        /// <summary>
        /// Arguments pass through the setters unchecked. The order differs from
        /// DirectoryChunkDelegate's (pictureId, size, dateTime, zoneIndex, alarmType,
        /// imageSequence): alarmType comes before size here, so positional calls must follow this
        /// list.
        /// </summary>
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
                return _id;
            }
            set
            {
                _id = value;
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
        /// <summary>
        /// Neither constructor sets this value, so it can only be assigned through this property
        /// and otherwise stays 0.
        /// </summary>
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
            get
            {
                return _nextImageId;
            }
            set
            {
                _nextImageId = value;
            }
        }
    }
}
