/*
 * Provides support code for a property grid: an image list built from embedded bitmaps, an editor
 * that picks one time-zone entry for a panel, and a converter between a stored count of seconds
 * and text. The editor reads the property's current value with a SELECT on its column. It builds
 * its entries from the System_Control rows for the same panel and shows them in a drop-down
 * checked list. Only if the user interacted does it write the chosen index back to that row with
 * an UPDATE. The converter's text output uses the colon form that its ConvertFrom reads back into
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;
using SYTELOR.Utilities;
using SYTELOR.Config;


using ZalvaRel.Configuration;
using System.Reflection;


internal class ImageLoader
	{
		/// <summary>
		/// Returns a new Bitmap for the embedded resource named s.
		/// </summary>
		internal static Image LoadImage(string s)
		{
			// Resource names are the namespace prefix plus the bare name with no extension; an
			// unknown name returns a null stream and loading then throws.
			using (var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SYTELOR.ConfigurationControl.Resources."+s))
			{
				// The resource stream is copied into memory that stays open for the Bitmap's
				// lifetime, so the resource stream can be closed.
				var copy = new System.IO.MemoryStream();
				resourceStream.CopyTo(copy);
				// The copy leaves the stream positioned at its end, so it is rewound first;
				// otherwise the Bitmap would find no data to read.
				copy.Position = 0;
				return new Bitmap(copy);
			}
		}

		

		/// <summary>
		/// Builds a fresh ImageList on each call and loads every listed resource again, so callers
		/// own the result. Images are stored under string keys for lookup by key, and a few keys
		/// load a differently named resource: PaintedValid uses AddIconValid, DB_StringValid uses
		/// ValueList, and DialValid uses IOMgrValid. The list keeps ImageList's default ImageSize,
		/// so the images are drawn at that size.
		/// </summary>
		internal static ImageList CreateImageList()
		{
			return new ImageList
					{
						Images =
							{
								{ "AddIconValid", LoadImage("AddIconValid")},
								{ "AddIconValid", LoadImage("AddIconValid")},
								{ "ClearDBValues", LoadImage("ClearDBValues")},
								{ "DeleteValid", LoadImage("DeleteValid")},
								{ "EditIconValid", LoadImage("EditIconValid")},
								{ "RunElementValid", LoadImage("RunElementValid")},
								{ "PortEditorValid", LoadImage("PortEditorValid")},
								{ "SettingsIconValid", LoadImage("SettingsIconValid")},
								{ "StartDebuggerValid", LoadImage("StartDebuggerValid")},
								{ "Valid", LoadImage("Valid")},
								{ "WaitCursorIconValid", LoadImage("WaitCursorIconValid")},
								{ "ProgramGeneralValid", LoadImage("ProgramGeneralValid")},
								{ "ProgramValid", LoadImage("ProgramValid")},
								{ "parameterValid", LoadImage("parameterValid")},
								{ "RemoteTaskValid", LoadImage("RemoteTaskValid")},
								{ "ErrorsValid", LoadImage("ErrorsValid")},
								{ "IOMgrValid", LoadImage("IOMgrValid")},
								{ "EtherNetIpValid", LoadImage("EtherNetIpValid")},
								{ "DBRecipeValid", LoadImage("DBRecipeValid")},
								{ "ReportValid", LoadImage("ReportValid")},
								{ "ReportDefinition", LoadImage("ReportDefinition")},
								{ "ValueList", LoadImage("ValueList")},
								{ "ScheduleErrorValid", LoadImage("ScheduleErrorValid")},
								{ "BroadcastValid", LoadImage("BroadcastValid")},
								{ "ModifiedValid", LoadImage("ModifiedValid")},
								{ "PaintedValid", LoadImage("AddIconValid")},
								{ "ErrorsInvalid", LoadImage("ErrorsInvalid")},
								{ "PaintClrImage", LoadImage("PaintClrImage")},
								{ "ArrayValid", LoadImage("ArrayValid")},
								{ "AssemblyValid", LoadImage("AssemblyValid")},
								{ "BatchValid", LoadImage("BatchValid")},
								{ "BCD_DigitsValid", LoadImage("BCD_DigitsValid")},
								{ "BcdValid", LoadImage("BcdValid")},
								{ "BitArrayFromIntegerValid", LoadImage("BitArrayFromIntegerValid")},
								{ "BooleanValid", LoadImage("BooleanValid")},
								{ "BuiltInFunctionValid", LoadImage("BuiltInFunctionValid")},
								{ "CategoryValid", LoadImage("CategoryValid")},
								{ "ContactValid", LoadImage("ContactValid")},
								{ "CustomGatedValid", LoadImage("CustomGatedValid")},
								{ "CustomImageValid", LoadImage("CustomImageValid")},
								{ "DateBeforeAfterValid", LoadImage("DateBeforeAfterValid")},
								{ "DateRangeValid", LoadImage("DateRangeValid")},
								{ "DateTimeValid", LoadImage("DateTimeValid")},
								{ "DB_DataItemValid", LoadImage("DB_DataItemValid")},
								{ "DB_ProcedureValid", LoadImage("DB_ProcedureValid")},
								{ "DB_StringValid", LoadImage("ValueList")},
								{ "DecimalValid", LoadImage("DecimalValid")},
								{ "DelayOffValid", LoadImage("DelayOffValid")},
								{ "DevAnalogSignalValid", LoadImage("DevAnalogSignalValid")},
								{ "DevAnalogValid", LoadImage("DevAnalogValid")},
								{ "DevBitValid", LoadImage("DevBitValid")},
								{ "DevBufferValid", LoadImage("DevBufferValid")},
								{ "DevControlObjectAssociationValid", LoadImage("DevControlObjectAssociationValid")},
								{ "DevControllerValid", LoadImage("DevControllerValid")},
								{ "DevControlSignalValid", LoadImage("DevControlSignalValid")},
								{ "DevControlValid", LoadImage("DevControlValid")},
								{ "DeviceUnitValid", LoadImage("DeviceUnitValid")},
								{ "DevInputValid", LoadImage("DevInputValid")},
								{ "DevNoDataValid", LoadImage("DevNoDataValid")},
								{ "DevOutputValid", LoadImage("DevOutputValid")},
								{ "DevReportingGroupValid", LoadImage("DevReportingGroupValid")},
								{ "DevReportingTypeValid", LoadImage("DevReportingTypeValid")},
								{ "DevReportingValueAssociationValid", LoadImage("DevReportingValueAssociationValid")},
								{ "DevVirtualValid", LoadImage("DevVirtualValid")},
								{ "DeviceValid", LoadImage("DeviceValid")},
								{ "DevValueListEntryValid", LoadImage("DevValueListEntryValid")},
								{ "DevValueListValid", LoadImage("ReportValid")},
								{ "DialValid", LoadImage("IOMgrValid")},
								{ "DriverImplValid", LoadImage("DriverImplValid")},
								{ "DriverValid", LoadImage("DriverValid")},
								{ "DT_AnalogValid", LoadImage("DT_AnalogValid")},
								{ "DT_BitValid", LoadImage("DT_BitValid")},
								{ "DurationValid", LoadImage("DurationValid")},
								{ "ElementValid", LoadImage("ElementValid")},
								{ "EmitterValid", LoadImage("EmitterValid")},
							}
					};
		}
	}

	internal sealed partial class DeviceEditor : UITypeEditorDisplay
	{
		/// <summary>
		/// Maps database time-zone fields to list indexes and display names, for both reading and
		/// writing.
		/// </summary>
		private readonly IValueTranslator valueTranslator;

		internal DeviceEditor(IValueTranslator translator)
		{
			valueTranslator = translator;
		}

		
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}

		/// <summary>
		/// A null context gets no edit button in the grid; every other case is reported as Modal.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context == null)
			{
				return UITypeEditorEditStyle.None;
			}
			return UITypeEditorEditStyle.Modal;
		}

		[RefreshProperties(RefreshProperties.All)]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without a context, a provider or an edited instance there is no row to read or
			// write, so the base editor handles the value.
			if (context == null || provider == null || context.Instance == null)
			{
				return base.EditValue(provider, value);
			}

			if (provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService service)
			{
				var editorState = new EditorState();
				

				// These casts are preconditions: the property must be described by a
				// PropertySpecDescriptor and the edited object must be a PropBag, or an
				// InvalidCastException is thrown.
				var pdesc = (PropertySpecDescriptor)context.PropertyDescriptor;
				editorState.checkedList = new CheckedListBox();
				editorState.selectionMade = false;
				editorState.checkedList.CheckOnClick = true;
				editorState.checkedList.ItemCheck += editorState.MarkSelectionMade;
				editorState.checkedList.SelectedValueChanged += editorState.MarkSelectionMade;


				var pbag = (PropBag)context.Instance;
				var additionlData = pbag.AdditionlData;
				// Reads the currently stored value from the column named by pSpec.Id. The row is
				// matched on the first key value only, and the first element of the result is
				// converted to int.
				editorState.selectedId = Convert.ToInt32(DBMgr.GetSingleValuesArray(pbag.DBCommand, string.Format("SELECT {0} FROM {1} WHERE {2} = '{3}'", pdesc.pSpec.Id, additionlData.tableName, additionlData.keyFieldName, EscapeLiteral(additionlData.keyValuesList[0])))[0]);

				var array = EnumerateDevices(pbag.DBCommand.Connection, pbag.PanelID, editorState.selectedId).ToArray();
				// Sorting happens before the items are added and before the index lookup. This
				// keeps array positions equal to list positions, so an index from CheckedIndices
				// can be used directly on array.
				Array.Sort(array, default(DeviceComparer));
				editorState.checkedList.Items.AddRange(array);
				var checkedIndex = Array.FindIndex(array, editorState.IsSelectedDevice);
				if (checkedIndex >= 0)
				{
					editorState.checkedList.SetItemChecked(checkedIndex, true);
				}

				// Scrolls so the checked entry sits about two rows below the top; when nothing is
				// checked checkedIndex is -1 and the list starts at the top.
				editorState.checkedList.TopIndex = Math.Max(0, checkedIndex - 2);
				// Blocks until the drop-down closes. selectionMade starts false, and the ItemCheck
				// and SelectedValueChanged events are wired to MarkSelectionMade.
				service.DropDownControl(editorState.checkedList);

				// Closing without interaction leaves the database untouched and returns the value
				// unchanged.
				if (editorState.selectionMade)
				{
					// CheckedIndices is in ascending order, so if several boxes are checked, the
					// lowest checked entry wins. If none is checked, the result is null.
					var udData = editorState.checkedList.CheckedIndices.Count > 0 ? array[editorState.checkedList.CheckedIndices[0]] : null;
					value = udData != null ? udData.Name : CultureResources.GetString("nul_None");
					// With no entry checked, the grid shows the localized "nul_None" text and
					// TimezoneIndexDisabled is stored.
					int timezoneIndex = udData?.Index ?? valueTranslator.TimezoneIndexDisabled;

					// timezoneIndex is an int, so it is written unquoted; the key value is quoted and has
					// its quotes doubled by EscapeLiteral.
					var sqlComand = string.Format("UPDATE {0} SET {1} = {2} WHERE {3} = '{4}'", additionlData.tableName, pdesc.pSpec.Id, timezoneIndex, additionlData.keyFieldName, EscapeLiteral(additionlData.keyValuesList[0]));
					DBMgr.ModifyData(pbag.DBCommand, sqlComand);
				}
			}

			return value;
		}

		/// <summary>
		/// Shows the first column of the first row as a formatted time-zone name.
		/// </summary>
		public override object ToDisplayValue(List<object[]> dbData, TypeMaker nil)
		{
			return valueTranslator.FormatTimezoneName(Convert.ToInt32(dbData[0][0]));
		}

		/// <summary>
		/// Doubles every single quote, so a'b becomes a''b and stays inside the quoted SQL literal.
		/// </summary>
		private static string EscapeLiteral(object value)
		{
			return Convert.ToString(value)?.Replace("'", "''");
		}

		/// <summary>
		/// An iterator, so its query runs only when the caller enumerates it, as ToArray does. The
		/// command is disposed when enumeration finishes.
		/// </summary>
		private IEnumerable<UIDeviceData> EnumerateDevices(IDbConnection connection, int panelID, int selectedIndex)
		{
			// This fixed entry is always first, built with -2 and the localized "lum_noswap" text,
			// whatever the database holds.
			yield return new UIDeviceData(-2, -2, CultureResources.GetString("lum_noswap"));
			using (var sqlComand = new SqlCommands(connection))
			{
				// Fetches all System_Control rows; the panel filter below is applied in memory.
				var result = sqlComand.PopulateResults($"SELECT {"PanelID".ConvertToSql(sqlComand)}, {"HMITimeSourceID".ConvertToSql(sqlComand)}, {"HMITimeZone".ConvertToSql(sqlComand)}, {"HMITimeOffset".ConvertToSql(sqlComand)} FROM {"System_Control".ConvertToSql(sqlComand)}");
				foreach (var item in (from r in result
									  where (int)r[0] == panelID
									  select r).ToList())
				{
					// Rows whose source, zone and offset do not translate to an index (a negative
					// result) yield no entry. A valid index is passed as both constructor
					// arguments.
					int index = valueTranslator.TimeZoneIDtoIndex((int)item[1], item[2].ToString(), (int)item[3]);
					if (index >= 0)
					{
						yield return new UIDeviceData(index, index, valueTranslator.FormatTimezoneName(index, controls: false));
					}
				}
			}
		}

		//............................................Nested Class.....................
		private sealed partial class EditorState
		{
			#region
			/// <summary>
			/// State shared between EditValue and the list's event handlers for one edit session; a
			/// new instance is made per call.
			/// </summary>
			public CheckedListBox checkedList;
			public bool selectionMade;
			public int selectedId;
			
			#endregion
		}
	}

	internal sealed class TimeSpanConverter : StringConverterValidate
	{

		public TimeSpanConverter()
		{ }
		

		/// <summary>
		/// Accepts every string; parse failures show up instead as -1 from ConvertFrom.
		/// </summary>
		public override bool Validate(PropBag pBag, string strValue)
		{
			return true;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo info, object value, Type destinationType)
		{
			if (value is DBNull)
			{
				return string.Empty;
			}
			if (value.ToString() == string.Empty)
			{
				return string.Empty;
			}
			// The stored value is a whole number of seconds, and the parts are written without
			// zero padding. For example, 93784 seconds is 1 day, 2 hours, 3 minutes and 4 seconds,
			// giving "1:2:3:4".
			TimeSpan timeSpan = TimeSpan.FromSeconds(Convert.ToInt32(value));
			// This format contains no dot, so reading it back in ConvertFrom turns its first
			// colon into the day separator.
			return $"{timeSpan.Days}:{timeSpan.Hours}:{timeSpan.Minutes}:{timeSpan.Seconds}";
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
		{
			if (value is string)
			{
				string input = null;
				// TimeSpan.TryParse reads "d.hh:mm:ss", so four-part input without a dot has its
				// first colon turned into the day dot and shorter input gets a zero-day prefix;
				// "0:1:2:3" becomes "0.1:2:3", which parses as 1 hour, 2 minutes and 3 seconds.
				if (!value.ToString().Contains("."))
				{
					string text = value.ToString();
					int colon = text.IndexOf(':');
					// Input with fewer than four parts is treated as having no day part, so "5:30"
					// becomes "00.5:30" and yields 19800 seconds.
					input = text.Split(':').Length == 4 ? text.Substring(0, colon) + "." + text.Substring(colon + 1) : $"00.{value}";
				}
				else
				{
					input = value.ToString();
				}
				if (TimeSpan.TryParse(input, out var result))
				{
					// Fractional seconds are dropped by the int cast, which truncates toward zero.
					return (int)result.TotalSeconds;
				}
				// Text that does not parse yields -1 rather than an exception.
				return -1;
			}
			// Non-string values go to the base converter unchanged.
			return base.ConvertFrom(context, info, value);
		}

	}
