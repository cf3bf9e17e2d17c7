using System;

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// A device entry in an editor's device list.
	/// </summary>
	public class UIDeviceData
	{
		/// <summary>
		/// An entry filled through its properties (036's ReportForm).
		/// </summary>
		public UIDeviceData()
		{
		}

		public UIDeviceData(int id, int index, string name)
		{
			Id = id;
			Code = id;
			Index = index;
			Name = name;
		}

		private Int32 deviceId;
		private Int32 deviceIndex;
		private String deviceName;

		public Int32 Id
		{
			get { return this.deviceId; }
			set { this.deviceId = value; }
		}

		public Int32 Index
		{
			get { return this.deviceIndex; }
			set { this.deviceIndex = value; }
		}

		public String Name
		{
			get { return this.deviceName; }
			set { this.deviceName = value; }
		}

		/// <summary>
		/// The device's code, the first value it is made with (012's DeviceListDisplay keys its
		/// devices by it and then sets Id to the device's row id), and its type.
		/// </summary>
		public Int32 Code { get; set; }

		public Int32 Type { get; set; }

		/// <summary>
		/// The format is filled with the index and then the name.
		/// </summary>
		public override string ToString()
		{
			return String.Format(StringTable.mp(-649234443), Index, Name);
		}
	}
}
