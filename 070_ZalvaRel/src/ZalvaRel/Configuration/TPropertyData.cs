/*
 * Holds one configurable property's description as mutable fields: display texts, bounds kept as
 * strings, editor names, read-only flags, a read query and a protection level, plus internal lists
 * of named values and name types, some grouped by an integer level. Most members are plain get/set
 * pairs with no checks, and the tag is reached only through internal methods. Free-form extra
 * attributes live in a dictionary created on the first AddAttribute, so a property that never gets
 * one carries no dictionary.
 */
using System;
using System.Collections.Generic;

namespace ZalvaRel.Configuration
{
	public class TPropertyData
	{
		internal TUIEditorData editorData;

		internal IList<NameDefValue> definedValues;

		/// <summary>
		/// Same kinds of entries as definedValues, but grouped under an integer level key.
		/// </summary>
		internal IDictionary<int, IList<NameDefValue>> definedValuesByLevel;

		internal IList<NameType> nameTypes;

		internal IDictionary<int, IList<NameType>> nameTypesByLevel;

		private IDictionary<string, string> attributes;

		private string id;

		private string caption;

		private string type;

		private string hint;

		/// <summary>
		/// Min and Max stay strings here; nothing in this class parses or compares them, so any
		/// conversion is up to the caller.
		/// </summary>
		private string min;

		private string max;

		private string editor;

		private string category;

		private int ord;

		private string tag;

		private bool permanentReadOnly;

		private bool readOnly;

		private string readSql;

		private ProtectedLevel protectedLevel;

		private string dataTypeConv;

		private string dropDownEditor;

		private bool upperCase;

		public string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		public string Caption
		{
			get { return this.caption; }
			set { this.caption = value; }
		}

		public string Type
		{
			get { return this.type; }
			set { this.type = value; }
		}

		public string Hint
		{
			get { return this.hint; }
			set { this.hint = value; }
		}

		public string Min
		{
			get { return this.min; }
			set { this.min = value; }
		}

		public string Max
		{
			get { return this.max; }
			set { this.max = value; }
		}

		public string Editor
		{
			get { return this.editor; }
			set { this.editor = value; }
		}

		public string Category
		{
			get { return this.category; }
			set { this.category = value; }
		}

		public int Ord
		{
			get { return this.ord; }
			set { this.ord = value; }
		}

		internal string GetTag() { return this.tag; }
		internal void SetTag(string value) { this.tag = value; }

		public bool PermanentReadOnly
		{
			get { return this.permanentReadOnly; }
			set { this.permanentReadOnly = value; }
		}

		public bool ReadOnly
		{
			get { return this.readOnly; }
			set { this.readOnly = value; }
		}

		public string ReadSQL
		{
			get { return this.readSql; }
			set { this.readSql = value; }
		}

		public ProtectedLevel Protected
		{
			get { return this.protectedLevel; }
			set { this.protectedLevel = value; }
		}

		public string DataTypeConv
		{
			get { return this.dataTypeConv; }
			set { this.dataTypeConv = value; }
		}

		public string DropDownEditor
		{
			get { return this.dropDownEditor; }
			set { this.dropDownEditor = value; }
		}

		public bool UpperCase
		{
			get { return this.upperCase; }
			set { this.upperCase = value; }
		}

		/// <summary>
		/// Keys compare ordinally, so case matters: "A" and "a" are separate keys. Dictionary.Add
		/// throws ArgumentException on a repeated key, so each key can be added only once, and a
		/// null key throws as well.
		/// </summary>
		public void AddAttribute(String key, String value)
		{
			if (this.attributes == null)
			{
				this.attributes = new Dictionary<String, String>(StringComparer.Ordinal);
			}
			this.attributes.Add(key, value);
		}

		/// <summary>
		/// Null comes back both when no attribute was ever added and when the key is absent, so
		/// callers can't tell a stored null from a missing key.
		/// </summary>
		public String GetAttribute(String key)
		{
			if (this.attributes == null)
			{
				return null;
			}
			return this.GetValueOrNull(key);
		}

		private string GetValueOrNull(string key)
		{
			string value;
			if (!this.attributes.TryGetValue(key, out value))
			{
				return null;
			}
			return value;
		}
	}
}
