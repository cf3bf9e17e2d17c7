namespace IXRIREL.Utilities
{
    /// <summary>
    /// A picture expansion board (PEB) of the panel, as listed by IControlCamera.GetPebs.
    /// </summary>
    public class PEBData
    {
        public PEBData(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }
    }

    /// <summary>
    /// A camera on a picture expansion board, as listed by IControlCamera.GetCameras.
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
