using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// One entry of a PropBag: the description read from the XML definition (TPropertyData) and
	/// the current value. A group entry holds its children as a PropBag in Value.
	/// </summary>
	public class PropertySpec
	{
		/// <summary>
		/// Protection levels compared against Protected.
		/// </summary>
		public static class PropProtectedClass
		{
			public const ProtectedLevel none = ProtectedLevel.None;
		}

		/// <summary>
		/// A value that holds selected devices.
		/// </summary>
		public class CollectionTypeDescriptor
		{
			public CollectionTypeDescriptor(DeviceDataCollection collection)
			{
				Collection = collection;
			}

			public DeviceDataCollection Collection { get; }
		}

		private readonly TPropertyData data;
		private readonly GetTextDelegate getTextFun;
		private string typeName;
		private string editorTypeName;
		private string minValue;
		private object additionalObject;
		private IList<UIDeviceData> devList;

		public PropertySpec(TPropertyData data, GetTextDelegate getTextFun)
		{
			this.data = data;
			this.getTextFun = getTextFun ?? (text => text);
			this.typeName = data.Type;
			this.editorTypeName = data.Editor;
			this.minValue = data.Min;
			this.ReadOnly = data.ReadOnly;
			this.PermanentReadOnly = data.PermanentReadOnly;
		}

		public string Id => data.Id;

		public object Value { get; set; }

		public string DefaultValue { get; set; }

		public string TypeName => typeName;

		public string EditorTypeName => editorTypeName;

		public string DevTypeConverter => data.DataTypeConv;

		public string MaxValue => data.Max;

		public string MaxValidateValue { get; set; }

		public string ReadSQL => data.ReadSQL;

		public bool ReadOnly { get; set; }

		public bool PermanentReadOnly { get; set; }

		public ProtectedLevel Protected => data.Protected;

		public string Category => data.Category;

		public string Hint => data.Hint;

		public TUIEditorData ExtEditorData => data.editorData;

		/// <summary>
		/// The child entries of a group entry; null for a plain entry.
		/// </summary>
		public PropBag SubProperty => Value as PropBag;

		/// <summary>
		/// The devices an entry with an extra editor can choose from, as read from its table.
		/// </summary>
		public IList<UIDeviceData> AllValues => devList ?? (IList<UIDeviceData>)data.editorData.devices ?? new UIDeviceData[0];

		/// <summary>
		/// The caption shown for the entry.
		/// </summary>
		public string GetValue()
		{
			return data.Caption ?? data.Id;
		}

		public string GetAttribute(string key)
		{
			return data.GetAttribute(key);
		}

		public string GetMinValue()
		{
			return minValue;
		}

		/// <summary>
		/// The minimum as an integer; an empty minimum gives 0.
		/// </summary>
		public int GetMinIntValue()
		{
			return string.IsNullOrEmpty(minValue) ? 0 : Convert.ToInt32(minValue, CultureInfo.InvariantCulture);
		}

		public object GetAdditionalObject()
		{
			return additionalObject;
		}

		public void SetAdditionalObject(object value)
		{
			additionalObject = value;
		}

		public void SetEditorTypeName(string value)
		{
			editorTypeName = value;
		}

		public void SetDevList(IList<UIDeviceData> value)
		{
			devList = value;
		}

		/// <summary>
		/// True when the definition lists options that depend on this entry's value.
		/// </summary>
		public bool HasAnyGrayOutData => data.definedValuesByLevel != null && data.definedValuesByLevel.Count > 0;

		/// <summary>
		/// The options listed for the given value of this entry; with no value, those listed
		/// without a dependence. Null when there are none.
		/// </summary>
		public IEnumerable<NameDefValue> GetGrayOutData(int? level)
		{
			if (level == null)
				return data.definedValues;
			IList<NameDefValue> values;
			return data.definedValuesByLevel != null && data.definedValuesByLevel.TryGetValue(level.Value, out values)
				? values
				: null;
		}

		public bool HasAnyTypeModifierData => data.nameTypesByLevel != null && data.nameTypesByLevel.Count > 0;

		/// <summary>
		/// The type changes listed for the given value of this entry; with no value, those listed
		/// without a dependence. Null when there are none.
		/// </summary>
		public IEnumerable<NameType> GetTypeModifierData(int? level)
		{
			if (level == null)
				return data.nameTypes;
			IList<NameType> types;
			return data.nameTypesByLevel != null && data.nameTypesByLevel.TryGetValue(level.Value, out types)
				? types
				: null;
		}

		/// <summary>
		/// The distinct values this entry has in all selected rows, kept as the additional object.
		/// </summary>
		internal List<object> GetDistinctValues()
		{
			return additionalObject as List<object>;
		}

		internal void SetDistinctValues(List<object> values)
		{
			additionalObject = values;
		}

		internal void SetTypeName(string value)
		{
			typeName = value;
		}

		internal void SetMinValue(string value)
		{
			minValue = value;
		}

		/// <summary>
		/// The caption, as report text.
		/// </summary>
		internal string GetReportCaption()
		{
			return GetValue();
		}

		/// <summary>
		/// The position of the entry in the definition.
		/// </summary>
		internal int GetOrder()
		{
			return data.Ord;
		}
	}
}
