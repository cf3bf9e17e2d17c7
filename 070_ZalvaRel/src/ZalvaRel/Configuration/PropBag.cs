/*
 * Exposes a tree of PropertySpec entries to the component-model type descriptor system, so that
 * tools like a property grid see them as ordinary properties. A spec either holds a value or,
 * through SubProperty, a nested PropBag, and almost every method walks that tree recursively,
 * matching Ids case-insensitively under the invariant culture. Values are loaded by column
 * position from data rows, and specs with ReadSQL are skipped there. Defaults for the database are
 * derived with text lookups and the type converters held by TypeEditor, and report items flatten
 * the tree into one ordered list. The TypeMaker, panel id, text function and type editor are fixed
 * at construction.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Threading;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
	[TypeConverter(typeof(PropBagConverter))]
	public class PropBag : ICustomTypeDescriptor
	{
	    public Action mOnServiceFun;

        [Obsolete("TODO used only in BraleNix? maybe it can be eliminated")]
        public Action<string> mOnNotifyChanges;


		private readonly TypeEditorClass _TypeEditor;

		private IDbCommand _DBCommand;

		private object _Tag;

		private TTableData _AdditionlData;

		private readonly TypeMaker _TypeMaker;

		private readonly int _PanelID;

		private readonly GetTextDelegate _GetTextFun;

        /// <summary>
        /// Top-level specs in display order. A spec with a non-null SubProperty stands for a nested
        /// bag: the helpers below descend into that bag and never match the spec itself by Id.
        /// </summary>
        public readonly ICollection<PropertySpec> PropertySpecList = new List<PropertySpec>(); 

        public PropBag(
            TypeMaker dynType,
            int panelId,
            GetTextDelegate getTextFunParam,
            TypeEditorClass typeEditorParam
        )
		{
			_TypeMaker = dynType;
            _PanelID = panelId;
            // A null text function becomes the identity, so GetTextFun never needs a null check;
            // for example "Name" comes back as "Name".
            _GetTextFun = getTextFunParam ?? (text => text);
		    _TypeEditor = typeEditorParam;

		}

	    public TypeEditorClass TypeEditor {
	        get { return _TypeEditor; }
	    }

	    public IDbCommand DBCommand {
	        get { return _DBCommand; }
	        set { _DBCommand = value; }
	    }

	    public object Tag {
	        get { return _Tag; }
	        set { _Tag = value; }
	    }

	    /// <summary>
	    /// Returns an empty string, so wherever the bag itself is rendered as text, nothing
	    /// appears.
	    /// </summary>
	    public override string ToString()
        {
            return string.Empty;
        }

        public TTableData AdditionlData
        {
            get
            {
                return _AdditionlData;
            }
            set
            {
                _AdditionlData = value;
            }
        }

		public TypeMaker TypeMaker
		{
			get
			{
				return _TypeMaker;
			}
		}

		public int PanelID
		{
			get
			{
				return _PanelID;
			}
        }

		public GetTextDelegate GetTextFun
        {
			get
			{
                return _GetTextFun;
            }
		}

    	/// <summary>
    	/// Each of these members calls TypeDescriptor with noCustomTypeDesc set to true, which
    	/// reads the class's own metadata instead of calling back into this ICustomTypeDescriptor
    	/// implementation and recursing.
    	/// </summary>
    	string ICustomTypeDescriptor.GetClassName()
        {
			return TypeDescriptor.GetClassName(this, true);
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
			return TypeDescriptor.GetAttributes(this, true);
		}

		string ICustomTypeDescriptor.GetComponentName()
        {
			return TypeDescriptor.GetComponentName(this, true);
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
        {
			return TypeDescriptor.GetConverter(this, true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
			return null;
		}

		object ICustomTypeDescriptor.GetEditor(Type e)
        {
			return TypeDescriptor.GetEditor(this, e, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] e)
        {
			return TypeDescriptor.GetEvents(this, e, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
			return TypeDescriptor.GetEvents(this, true);
		}

		/// <summary>
		/// Returns the bag itself as the owner, whatever descriptor is passed.
		/// </summary>
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor e)
        {
			return this;
		}

		/// <summary>
		/// The attribute filter is ignored, so every spec is returned unfiltered.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] e)
        {
			return ((ICustomTypeDescriptor)this).GetProperties();
		}
        
	    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
			// A new collection is built on each call, with top-level specs only; a nested bag
			// appears as the single property of its spec. Each property gets a
			// ColumnIndexAttribute from the spec's order, and any spec whose Protected is not none
			// is marked as password text so its value is masked.
			PropertyDescriptorCollection value = new PropertyDescriptorCollection(null);
			foreach (PropertySpec current in PropertySpecList) {
			    List<Attribute> item = new List<Attribute>();
				item.Add(new ColumnIndexAttribute(current.GetOrder()));
				if (current.Protected != PropertySpec.PropProtectedClass.none)
				{
					item.Add(new PasswordPropertyTextAttribute(true));
				}
				value.Add(new PropertySpecDescriptor(current, this, item.ToArray(), GetTextFun, TypeEditor));
			}
			return value;
		}

		/// <summary>
		/// Depth-first search in which the first matching leaf wins and a hit in a nested bag ends
		/// the search. For SpecType.value it returns the value, and for hide it returns whether the
		/// spec is protected. Any other type returns true with value left null, and no match
		/// returns false with null.
		/// </summary>
		public static bool GetPropValue(PropBag propBag, string Id, SpecType specType, out object value)
		{
			value = null;
		    foreach (PropertySpec propertySpec in propBag.PropertySpecList)
		    {
		        if (propertySpec.SubProperty == null)
		        {
		            if (!propertySpec.Id.Equals(Id, StringComparison.InvariantCultureIgnoreCase))
		            {
		                continue;
		            }
		            switch (specType)
		            {
		                case SpecType.value:
		                    value = propertySpec.Value;
		                    return true;
		                case SpecType.hide:
		                    value = propertySpec.Protected != PropertySpec.PropProtectedClass.none;
		                    return true;
		                default:
		                    return true;
		            }
		        }
		        if (GetPropValue(propertySpec.SubProperty, Id, specType, out value))
		        {
		            return true;
		        }
		    }
		    return false;
		}

        /// <summary>
        /// Uses the same search rule as GetPropValue; when nothing matches, it sets propertySpec to
        /// null and returns false.
        /// </summary>
        internal static bool FindPropertySpec(PropBag propBag, string id, out PropertySpec propertySpec)
		{
		    foreach (PropertySpec spec in propBag.PropertySpecList)
		    {
		        if (spec.SubProperty == null)
		        {
		            if (!spec.Id.Equals(id, System.StringComparison.InvariantCultureIgnoreCase))
		            {
		                continue;
		            }
		            propertySpec = spec;
		            return true;
		        }
		        if (FindPropertySpec(spec.SubProperty, id, out propertySpec))
		        {
		            return true;
		        }
		    }
		    propertySpec = null;
			return false;
		}

		/// <summary>
		/// Splits leaf specs into Ids without ReadSQL and specs with ReadSQL. The Ids come out in
		/// the same order in which LoadValuesFromRow consumes row columns, because both walks skip
		/// ReadSQL specs identically.
		/// </summary>
		internal static void CollectPropertyIds(PropBag propBag, ICollection<string> ids, ICollection<PropertySpec> sqlSpecs)
		{
		    foreach (PropertySpec spec in propBag.PropertySpecList)
		    {
		        if (spec.SubProperty != null)
		        {
		            CollectPropertyIds(spec.SubProperty, ids, sqlSpecs);
		            continue;
		        }
		        if (spec.ReadSQL == null)
		        {
		            ids.Add(spec.Id);
		            continue;
		        }
		        sqlSpecs.Add(spec);
		    }
		}

		/// <summary>
		/// Flattens the tree into report items in pre-order. idValue is set only from this level,
		/// because the recursive call's out value is discarded. Converters and editors come from
		/// this instance, while enum types come from the TypeMaker of the bag being walked.
		/// </summary>
		internal void FillReportItems(PropBag propBag, ICollection<ReportItem> items, out int? idValue)
		{
			idValue = null;
		    foreach (PropertySpec spec in propBag.PropertySpecList)
		    {
		        int num;
		        if (spec.Id.Equals(StringResources.mp(-649236774), StringComparison.InvariantCultureIgnoreCase) &&
		            int.TryParse(spec.Value.ToString(), out num))
		        {
		            idValue = num;
		        }
		        var reportItem = new ReportItem
				{
					description = spec.GetReportCaption(),
					hide = (spec.Protected != PropertySpec.PropProtectedClass.none),
					sortOrder = spec.GetOrder()
				};
		        // A spec with its own converter is formatted through that converter under the
		        // current UI culture.
		        if (spec.DevTypeConverter != null)
		        {
		            TypeConverter pkTypeConverter = (TypeConverter) this.TypeEditor.GetEditor(spec.DevTypeConverter);
		            TemporaryTypeDescriptor temporaryTypeDescriptor =
		                new TemporaryTypeDescriptor(this, new PropertySpecDescriptor(spec, this, null, this.GetTextFun, TypeEditor));
		            CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
		            reportItem.value = (string) pkTypeConverter.ConvertTo(temporaryTypeDescriptor, currentUICulture, spec.Value, typeof (string));
		        }
		        else if (TypeEditor.GetEditorType(spec.TypeName) == null)
		        {
		            // With no editor type registered for the type name, the value is treated as an
		            // enum. For example, value "2" gives the name of the member whose value is 2,
		            // and a null, DBNull or empty value, or an unknown type, gives an empty
		            // string.
		            Type defType = propBag.TypeMaker.GetDefType(spec.TypeName);
		            reportItem.value = defType == (Type) null || spec.Value == null || spec.Value is System.DBNull ||
		                               spec.Value.ToString() == string.Empty
		                ? string.Empty
		                : Enum.GetName(defType, Convert.ToInt32(spec.Value));
		        }
		        else
		        {
		            reportItem.value = spec.Value.ToString();
		        }
		        // A nested spec is added as a header, and its children follow directly after it.
		        if (spec.SubProperty != null)
		        {
		            reportItem.propHeader = true;
		            items.Add(reportItem);
		            int? _;
		            FillReportItems(spec.SubProperty, items, out _);
		            continue;
		        }
		        items.Add(reportItem);
		    }

		}

        /// <summary>
        /// Gathers non-empty defaults only for ReadSQL specs, which are exactly the specs that
        /// AddDefaultValues skips.
        /// </summary>
        internal void CollectDefaultValueStrings(ICollection<string> defaultValues)
		{
		    foreach (PropertySpec spec in this.PropertySpecList)
		    {
		        if (spec.SubProperty != null)
		        {
		            spec.SubProperty.CollectDefaultValueStrings(defaultValues);
		        }
		        else if (spec.ReadSQL != null && !string.IsNullOrEmpty(spec.DefaultValue))
		        {
		            defaultValues.Add(spec.DefaultValue);
		        }
		    }
		}

        /// <summary>
        /// Keys are spec Ids from the whole tree. Dictionary.Add throws ArgumentException on a
        /// duplicate, and the default comparer is case-sensitive, so Ids that differ only by case
        /// can both be stored.
        /// </summary>
        public IDictionary<string, object> GetDefaultsForDB()
        {
		    Dictionary<string, object> dictionary = new Dictionary<string, object>();
            
            AddDefaultValues(dictionary, PropertySpecList);

		    return dictionary;
        }

        private void AddDefaultValues(IDictionary<string, object> defaults, IEnumerable<PropertySpec> specs)
        {
		    foreach (PropertySpec spec in specs)
		    {
		        if (spec.SubProperty != null)
		        {
		            AddDefaultValues(defaults, spec.SubProperty.PropertySpecList);
		        }
		        else
		        {
		            if (spec.ReadSQL != null)
		            {
		                continue;
		            }
		            object obj = spec.DefaultValue;
		            // A default that begins with the prefix from the string table has its first
		            // character dropped and the remainder looked up through GetTextFun.
		            if (spec.DefaultValue != null && spec.DefaultValue.StartsWith(StringResources.mp(-649236757)))
		            {
		                obj = GetTextFun(spec.DefaultValue.Substring(1));
		            }
		            if (spec.DevTypeConverter != null)
		            {
		                TypeConverter converter = (TypeConverter) TypeEditor.GetEditor(spec.DevTypeConverter);
		                TemporaryTypeDescriptor context = new TemporaryTypeDescriptor(this,
		                    new PropertySpecDescriptor(spec, this, null, GetTextFun, TypeEditor));
		                CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
		                // The converter receives the possibly translated default and converts it
		                // under the current UI culture.
		                obj = converter.ConvertFrom(context, currentUICulture, obj);
		            }
		            else if (obj != null && spec.TypeName != StringResources.mp(-649236765) &&
		                                    spec.TypeName != StringResources.mp(-649236745))
		            {
		                // For the remaining type names, a default that parses as an integer is
		                // stored as int. For example, "5" becomes 5, while "5.5" and "abc" stay
		                // strings.
		                object left = obj;
		                int num;
		                if (int.TryParse(left.ToString(), out num))
		                {
		                    obj = num;
		                }
		            }
		            defaults.Add(spec.Id, obj);
		        }
		    }
		}

        /// <summary>
        /// Assigns row[index] to each leaf spec without ReadSQL, and the shared ref index lets
        /// nested bags continue where the parent left off. For example, specs A, nested {B, C with
        /// ReadSQL}, D take columns 0, 1 and 2 for A, B and D, leaving index at 3.
        /// </summary>
        internal static void LoadValuesFromRow(IUdFailureLog log, PropBag propBag, object[] row, ref int index,
            IList<object[]> rows)
		{
			try
			{
			    foreach (PropertySpec spec in propBag.PropertySpecList)
			    {
			        if (spec.SubProperty != null)
			        {
			            LoadValuesFromRow(log, spec.SubProperty, row, ref index, rows);
			            continue;
			        }
			        if (spec.ReadSQL != null)
			        {
			            continue;
			        }
			        spec.Value = row[index];
			        // Gray-out specs collect the distinct values of the same column across all
			        // rows, in first-seen order, compared by Equals. A null rows list sets the
			        // distinct values to null.
			        if (spec.HasAnyGrayOutData)
			        {
			            if (rows == null)
			            {
			                spec.SetDistinctValues((List<object>)null);
			            }
			            else
			            {
			                spec.SetDistinctValues(new List<object>());
			                for (int i = 0;
			                    i < rows.Count;
			                    i++)
			                {
			                    if (!spec.GetDistinctValues()
			                        .Contains(rows[i][index]))
			                    {
			                        spec.GetDistinctValues()
			                            .Add(rows[i][index]);
			                    }
			                }
			            }
			        }
			        index++;
			    }
			}
			catch (Exception ex)
			{
				// A failure stops loading at the current spec, and earlier values stay assigned.
				// Because each nested call has its own handler, a failure inside a nested bag ends
				// only that bag, and the parent continues from the index reached. Without LogOn,
				// the exception is dropped silently.
				if (log.LogOn)
				{
					log.Write(string.Format(StringResources.mp(-649236711), new object[]
					{
						propBag,
						row,
						index,
						rows,
						ex
					}));
				}
			}
        }

		/// <summary>
		/// Nested bags are searched first, in list order, and the first leaf whose Id matches is
		/// set. The method returns false if no spec matches.
		/// </summary>
		internal static bool SetPropValue(string id, object value, PropBag propBag)
		{
		    foreach (PropertySpec spec in propBag.PropertySpecList)
		    {
		        if (spec.SubProperty != null)
		        {
		            if (!SetPropValue(id, value, spec.SubProperty))
		            {
		                continue;
		            }
		            return true;
		        }
		        if (spec.Id.Equals(id, StringComparison.InvariantCultureIgnoreCase))
		        {
		            spec.Value = value;
		            return true;
		        }
		    }
		    return false;
		}

		/// <summary>
		/// Only propType and propMin are applied. For any other type a matching Id is passed over,
		/// and the search continues.
		/// </summary>
		internal bool SetPropertyAttribute(PropertyType type, string id, string value)
		{
		    foreach (PropertySpec spec in PropertySpecList)
		    {
		        if (spec.SubProperty != null)
		        {
		            if (!spec.SubProperty.SetPropertyAttribute(type, id, value))
		            {
		                continue;
		            }
		            return true;
		        }
		        if (spec.Id.Equals(id, StringComparison.InvariantCultureIgnoreCase))
		        {
		            switch (type)
		            {
		                case PropertyType.propType:
		                    spec.SetTypeName(value);
		                    return true;
		                case PropertyType.propMin:
		                    spec.SetMinValue(value);
		                    return true;
		            }
		        }
		    }
		    return false;
		}
        
        /// <summary>
        /// Workaround for Setting dependend PropertySpec's Readonly
        /// </summary>
        /// <param name="Id">PropertySpec Id</param>
        /// <param name="readOnly">Readonly</param>
        public void SetReadOnly(string Id, bool readOnly)
        {
		    // The nested bags are searched without stopping. The method returns only after a leaf
		    // match at this level, so one Id matching in several places can change more than one
		    // spec.
		    foreach (PropertySpec propertySpec in PropertySpecList)
		    {
		        if (propertySpec.SubProperty != null)
		        {
		            propertySpec.SubProperty.SetReadOnly(Id, readOnly);
		        }
		        else if (propertySpec.Id.Equals(Id, StringComparison.InvariantCultureIgnoreCase))
		        {
		            propertySpec.ReadOnly = readOnly;
		            return;
		        }
		    }

		}
        
		/// <summary>
		/// Applies to the whole tree, but specs flagged PermanentReadOnly keep their current
		/// setting.
		/// </summary>
		internal void SetAllReadOnly(bool readOnly)
		{
		    foreach (PropertySpec spec in PropertySpecList)
		    {
		        if (spec.SubProperty != null)
		        {
		            spec.SubProperty.SetAllReadOnly(readOnly);
		        }
		        else if (!spec.PermanentReadOnly)
		        {
		            spec.ReadOnly = readOnly;
		        }
		    }
        }
    }
}
