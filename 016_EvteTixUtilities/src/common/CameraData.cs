namespace EvteTix.Utilities.common
{
    /// <summary>
    /// Camera attached to a PIR-camera expansion board.
    /// </summary>
    public class CameraData
    {
        public CameraData(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }
    }
}
