/*
 * Persists status-view settings as BinaryFormatter object graphs. RecordData describes one device
 * row, StatusData one status column, and StatusDeviceData one device kind with its record, status,
 * location and command lists. Serializer writes a whole graph to a file and reads it back as an
 * untyped object.
 */
namespace SYTELOR.Utilities
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.IO;
	using System.Runtime.Serialization.Formatters.Binary;

	[Serializable]
	public class RecordData
	{
		/// <summary>
		/// Excluded from serialization, so a deserialized record has a null Name until one is
		/// assigned again.
		/// </summary>
		[NonSerialized]
		private string name;

		public RecordData()
		{
		}

		public int Index
		{
			get;
			set;
		}

		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		public bool Show
		{
			get;
			set;
		}

		public bool Enable
		{
			get;
			set;
		}

		/// <summary>
		/// Index 3 with Name North gives 3.North, and a null Name gives 3. with nothing after the
		/// dot.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}.{1}", Index, Name);
		}
	}

	public static class Serializer
	{
		/// <summary>
		/// Every exception is swallowed, so a missing, locked or unreadable file returns null;
		/// callers must cast the result and check it for null.
		/// </summary>
		public static object DeserializeData(string fullPath)
		{
			try
			{
				using (Stream stream = File.Open(fullPath, FileMode.Open))
				{
					BinaryFormatter binaryFormatter = new BinaryFormatter();

					return binaryFormatter.Deserialize(stream);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// FileMode.Create truncates any existing file; each object in the graph must be marked
		/// Serializable or Serialize throws, and all exceptions reach the caller.
		/// </summary>
		public static void SerializeData(object deviceDataList, string fileName)
		{
			try
			{                
				using (Stream stream = File.Open(fileName, FileMode.Create))
				{
					BinaryFormatter bf = new BinaryFormatter();
					bf.Serialize(stream, deviceDataList);
				}
			}
			catch (Exception)
			{            
				throw;
			}
		}
	}

	[Serializable]
	public class StatusData : ICloneable
	{
		/// <summary>
		/// Excluded from serialization, so a deserialized column has a null Name and ToString
		/// returns null.
		/// </summary>
		[NonSerialized]
		private string name;

		public StatusData()
		{
		}

		public StatusData(string id, string name, bool def, bool show)
		{
			Id = id;
			Name = name;
			Default = def;
			Show = show;
		}

		public string Id
		{
			get;
			set;
		}

		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		public bool Default
		{
			get;
			set;
		}

		public bool Show
		{
			get;
			set;
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Copies all four properties; the strings are immutable, so the copy is fully independent
		/// of the original.
		/// </summary>
		public object Clone()
		{
			return new StatusData(this.Id, this.Name, this.Default, this.Show);
		}
	}

	[Serializable]
	public class StatusDeviceData : ICloneable
	{
		public StatusDeviceData()
		{
		}

		public int Id
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public int Min
		{
			get;
			set;
		}

		public int Max
		{
			get;
			set;
		}

		public string TableName
		{
			get;
			set;
		}

		public string IndexField
		{
			get;
			set;
		}

		public string NameField
		{
			get;
			set;
		}

		public List<StatusData> DeviceStatusList
		{
			get;
			set;
		}

		public List<RecordData> DeviceList
		{
			get;
			set;
		}

		public List<LocationData> LocationList
		{
			get;
			set;
		}

		public List<IdName> CommandList
		{
			get;
			set;
		}

		/// <summary>
		/// Returns the Index of each record with Show set, in list order, or null when DeviceList
		/// is null; records 1 shown, 2 hidden and 3 shown give 1 and 3.
		/// </summary>
		public int[] GetFilteredDevices
		{
			get
			{
				if (this.DeviceList == null)
				{
					return null;
				}

				List<int> list = new List<int>();
				foreach (RecordData data in this.DeviceList)
				{
					if (data.Show == true)
					{
						list.Add(data.Index);
					}
				}

				return list.ToArray();
			}
		}

		/// <summary>
		/// DeviceStatusList must not be null, since the loop walks it; the other lists are assigned
		/// by reference and stay shared with the original.
		/// </summary>
		public object Clone()
		{
			StatusDeviceData clone = new StatusDeviceData();

			clone.Id = this.Id;
			clone.IndexField = this.IndexField;
			clone.Name = this.Name;
			clone.Max = this.Max;
			clone.Min = this.Min;
			clone.TableName = this.TableName;
			clone.NameField = this.NameField;
			clone.DeviceList = this.DeviceList;
			// A fresh list, so adding or removing statuses on the clone leaves the original's list
			// alone, and each entry is cloned too.
			clone.DeviceStatusList = new List<StatusData>();
			clone.LocationList = this.LocationList;
			clone.CommandList = this.CommandList;
			foreach (StatusData data in this.DeviceStatusList)
			{
				clone.DeviceStatusList.Add(data.Clone() as StatusData);
			}

			return clone;
		}
	}

}
