namespace ZENBEZA.Utilities
{
	/// <summary>
	/// One picture expansion board: its id and name, as IControlCamera.GetPebs reports them.
	/// </summary>
	public class PEBData
	{
		public PEBData(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int Id { get; }

		public string Name { get; }
	}

	/// <summary>
	/// One camera of a picture expansion board, as IControlCamera.GetCameras reports it.
	/// </summary>
	public class CameraData
	{
		public CameraData(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int Id { get; }

		public string Name { get; }
	}
}
