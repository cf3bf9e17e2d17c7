using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace ZalvaRel.Configuration
{
	/// <summary>
	/// Shows one PropertySpec of a PropBag in a property grid: its caption, hint, type, editor and
	/// converter come from the definition, and the value is read from and written to the spec.
	/// </summary>
	public class PropertySpecDescriptor : PropertyDescriptor
	{
		private readonly GetTextDelegate getTextFun;
		private readonly TypeEditorClass typeEditor;

		public PropertySpecDescriptor(PropertySpec spec, PropBag bag, Attribute[] attributes, GetTextDelegate getTextFun, TypeEditorClass typeEditor)
			: base(spec.Id, attributes)
		{
			this.pSpec = spec;
			this.pBag = bag;
			this.getTextFun = getTextFun;
			this.typeEditor = typeEditor;
		}

		public PropertySpec pSpec { get; }

		public PropBag pBag { get; }

		public string GetPropId => pSpec.Id;

		public override string DisplayName => pSpec.GetValue();

		public override string Description => pSpec.Hint;

		public override string Category => pSpec.Category;

		public override Type ComponentType => typeof(PropBag);

		public override bool IsReadOnly => pSpec.ReadOnly;

		/// <summary>
		/// A group entry is a PropBag; a type made from the definition's enums comes from the bag's
		/// TypeMaker; any other type name is looked up as a .NET type, and text is the fallback.
		/// </summary>
		public override Type PropertyType
		{
			get
			{
				if (pSpec.SubProperty != null)
					return typeof(PropBag);
				string typeName = pSpec.TypeName;
				if (string.IsNullOrEmpty(typeName))
					return typeof(string);
				Type type = pBag?.TypeMaker?.GetDefType(typeName) ?? Type.GetType(typeName);
				return type ?? typeof(string);
			}
		}

		public override TypeConverter Converter
		{
			get
			{
				if (pSpec.DevTypeConverter != null && typeEditor != null)
				{
					TypeConverter converter = typeEditor.GetEditor(pSpec.DevTypeConverter) as TypeConverter;
					if (converter != null)
						return converter;
				}
				return base.Converter;
			}
		}

		public override object GetEditor(Type editorBaseType)
		{
			if (pSpec.EditorTypeName != null && typeEditor != null && editorBaseType == typeof(UITypeEditor))
			{
				object editor = typeEditor.GetEditor(pSpec.EditorTypeName);
				if (editor is UITypeEditor)
					return editor;
			}
			return base.GetEditor(editorBaseType);
		}

		/// <summary>
		/// A number stored for an enum type is shown as the enum member.
		/// </summary>
		public override object GetValue(object component)
		{
			object value = pSpec.Value;
			Type type = PropertyType;
			if (type.IsEnum && value != null && !(value is DBNull) && !(value is Enum))
			{
				try
				{
					return Enum.ToObject(type, Convert.ToInt32(value));
				}
				catch (FormatException)
				{
					return value;
				}
			}
			return value;
		}

		/// <summary>
		/// An enum member is stored as its number, as the database holds it.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			pSpec.Value = value is Enum ? Convert.ToInt32(value) : value;
			OnValueChanged(component, EventArgs.Empty);
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}
