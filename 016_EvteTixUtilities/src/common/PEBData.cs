namespace EvteTix.Utilities.common
{
    /// <summary>
    /// PIR-camera expansion board (PEB) known to the panel.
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
}
