/*
 * Immutable value describing where a device's items sit: an ELocation, a device number, an item
 * count and two global numbers, all fixed at construction. A default instance has every field
 * zero, including the location.
 */
namespace ZalvaRel.Configuration
{
    public struct DeviceLocation
    {
        private readonly ELocation _location;
        private readonly int _deviceNo;
        private readonly int _itemsCount;
        private readonly int _startGlobalNo;
        private readonly int _secondGlobalNo;

        /// <summary>
        /// The parameters are assigned by name, so the order of assignments inside has no effect.
        /// </summary>
        public DeviceLocation(ELocation location, int deviceNo, int itemsCount, int startGlobalNo, int secondGlobalNo)
        {
            _deviceNo = deviceNo;
            _itemsCount = itemsCount;
            _startGlobalNo = startGlobalNo;
            _location = location;
            _secondGlobalNo = secondGlobalNo;
        }

        public ELocation Location => _location;

        public int DeviceNo => _deviceNo;
        public int ItemsCount => _itemsCount;

        public int StartGlobalNo => _startGlobalNo;

        public int SecondGlobalNo => _secondGlobalNo;
    }
}
