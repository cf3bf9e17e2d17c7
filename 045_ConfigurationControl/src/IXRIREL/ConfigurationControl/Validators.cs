using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace IXRIREL.ConfigurationControl
{
	// TYPE CONVERTERS AND RELATED ITEMS

	#region SensorValueEditor
	/// <summary>
	/// Creates a type to be collected by the designer.
	/// </summary>
	internal sealed class SensorValueEditor : UITypeEditorDisplay
	{
		private readonly IUdFailureLog mLogger;

		internal SensorValueEditor(IUdFailureLog logger)
		{
			mLogger = logger;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false; // no need to display image here
		}

		/// <summary>
		/// Gets the editor style used by the EditValue 
		/// method.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <returns>A UITypeEditorEditStyle value that indicates the
		/// style of editor used by the EditValue method. If the
		/// UITypeEditor does not support this method, then
		/// GetEditStyle will return None.
		/// </returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null)
				return UITypeEditorEditStyle.Modal;

			return UITypeEditorEditStyle.None;
		}

		/// <summary>
		/// This method is called by the property grid control when the 
		/// user clicks the browse button.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <param name="provider">An IServiceProvider that this editor can use to obtain services.</param>
		/// <param name="value">The object to edit.</param>
		/// <returns>This method always
		/// returns the original value because nothing was edited
		/// here.</returns>
		[RefreshProperties(RefreshProperties.All)]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without a context, provider or grid object there is no PropBag to read keys from, so
			// the base editor handles the value.
			if (context == null || provider == null || context.Instance == null)
				return base.EditValue(provider, value);

			var selectedPropBag = (PropBag)context.Instance;
			var selectedProperty = (PropertySpecDescriptor)context.PropertyDescriptor;
			// Build dictionary to pass to generic entry UI
			var keyFieldsData = new Dictionary<string, int>();
			// Strongly typed PropBag name accessor
			var dataPropBag = selectedPropBag.AdditionlData;
			// Only the first key value is passed on; an empty keyValuesList throws here.
			keyFieldsData.Add(dataPropBag.keyFieldName, (int)dataPropBag.keyValuesList[0]); // add the key
			// Both entries use Dictionary.Add, so the key field and the selected field must have
			// different names or Add throws.
			keyFieldsData.Add(dataPropBag.selectedFieldName, Convert.ToInt32(selectedProperty.GetPropId));
			var rangeForm = new DgpSensorForm(mLogger, keyFieldsData, "linkqueuing", selectedPropBag.DBCommand, selectedPropBag.TypeMaker, selectedPropBag.mOnServiceFun)
			{
				StartPosition = FormStartPosition.CenterParent
			};
			rangeForm.ShowDialog();
			// The dialog saves its own data, so the grid value is returned unchanged whatever the
			// dialog result.
			return value;
		} // EditValue

	} // Class SensorValueEditor

	/// <summary>
	/// Same flow as SensorValueEditor, but it opens SensorIdDialog instead of DgpSensorForm.
	/// </summary>
	internal sealed class SensorFieldEditor : UITypeEditorDisplay
	{
		private readonly IUdFailureLog mLogger;

		internal SensorFieldEditor(IUdFailureLog logger)
		{
			mLogger = logger;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false; // no need to display image here
		}

		/// <summary>
		/// Gets the editor style used by the EditValue 
		/// method.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <returns>A UITypeEditorEditStyle value that indicates the
		/// style of editor used by the EditValue method. If the
		/// UITypeEditor does not support this method, then
		/// GetEditStyle will return None.
		/// </returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null)
				return UITypeEditorEditStyle.Modal;

			return UITypeEditorEditStyle.None;
		}

		/// <summary>
		/// This method is called by the property grid control when the 
		/// user clicks the browse button.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <param name="provider">An IServiceProvider that this editor can use to obtain services.</param>
		/// <param name="value">The object to edit.</param>
		/// <returns>This method always
		/// returns the original value because nothing was edited
		/// here.</returns>
		[RefreshProperties(RefreshProperties.All)]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || provider == null || context.Instance == null)
				return base.EditValue(provider, value);

			var selectedPropBag = (PropBag)context.Instance;
			var selectedProperty = (PropertySpecDescriptor)context.PropertyDescriptor;
			// Build dictionary to pass to generic entry UI
			var keyFieldsData = new Dictionary<string, int>();
			// Strongly typed PropBag name accessor
			var dataPropBag = selectedPropBag.AdditionlData;
			// Only the first key value is used; an empty list throws, and equal field names make
			// Add throw.
			keyFieldsData.Add(dataPropBag.keyFieldName, (int)dataPropBag.keyValuesList[0]); // add the key
			keyFieldsData.Add(dataPropBag.selectedFieldName, Convert.ToInt32(selectedProperty.GetPropId));
			var rangeForm = new SensorIdDialog(mLogger, keyFieldsData, "linkqueuing", selectedPropBag.DBCommand, selectedPropBag.TypeMaker, selectedPropBag.mOnServiceFun)
			{
				StartPosition = FormStartPosition.CenterParent
			};
			rangeForm.ShowDialog();
			return value;
		} // EditValue

	} // Class SensorFieldEditor

	#endregion SensorValueEditor

	#region LabeledValue
	/// <summary>
	/// Class to be used as pair for combobox lists.
	/// </summary>
	internal sealed class LabeledValue
	{
		private string mIndexerName;
		private int mIndexerValue;

		/// <summary>
		/// Constructor for index name.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="name"></param>
		public LabeledValue(int value, string name)
		{
			SetLabel(name);
			SetValue(value);
		}

		/// <summary>
		/// Method to set the displayed name (returned by ToString()).
		/// </summary>
		/// <param name="s"></param>
		public void SetLabel(string s)
		{
			mIndexerName = s;
		}

		public string GetLabel()
		{
			return mIndexerName;
		}

		/// <summary>
		/// Method to get the index value.
		/// </summary>
		/// <returns></returns>
		public int GetValue()
		{
			return mIndexerValue;
		}

		/// <summary>
		/// Method to set the index value.
		/// </summary>
		/// <param name="i"></param>
		public void SetValue(int i)
		{
			mIndexerValue = i;
		}

		/// <summary>
		/// Method to indentify this instance.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return GetLabel();
		}
	}
	#endregion LabeledValue


	/// <summary>
	/// Stores a time of day as a whole number of minutes and shows it as hours and minutes.
	/// </summary>
	internal sealed class HoursMinutesConverter : StringConverterValidate
	{
		public HoursMinutesConverter()
		{
		}

		public override bool Validate(PropBag context, string aStringValue)
		{
			var value = Regex.IsMatch(aStringValue, StringConstants.strTimeHHMMRegEx);
			return value;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is DBNull)
			{
				return string.Empty;
			}
			else if (value.ToString() == string.Empty) return string.Empty;
			// Hours wrap at 24, since TimeSpan.Hours drops whole days: 1500 minutes shows as 1
			// hour 0 minutes.
			var ts = TimeSpan.FromMinutes(Convert.ToInt32(value));
			return string.Format(StringConstants.timeFormat, ts.Hours, ts.Minutes);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string inputValue = null;
				if (!value.ToString().Contains(StringConstants.dateDummy))
				{
					// Input without the marker gets ":00" appended before TimeSpan parsing.
					inputValue = string.Format("{0}:00", value);
				}
				else
				{
					inputValue = value.ToString();
				}
				TimeSpan ts;
				if (TimeSpan.TryParse(inputValue, out ts))
				{
					return (int)ts.TotalMinutes;
				}
				// Text that does not parse gives -1 rather than an exception.
				return -1;
			}
			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// Stores signed seconds and shows them as minutes and seconds, with a sign format for negative
	/// values.
	/// </summary>
	internal sealed class MinutesSecondsConverter : StringConverterValidate
	{
		public MinutesSecondsConverter()
		{
		}

		public override bool Validate(PropBag context, string aStringValue)
		{
			var value = Regex.IsMatch(aStringValue, StringConstants.strTimeRegEx);
			return value;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			try
			{
				if (value is DBNull)
				{
					return string.Empty;
				}
				// Minutes wrap at 60 because TimeSpan.Minutes drops hours: 3725 seconds shows as 2
				// minutes 5 seconds.
				var ts = TimeSpan.FromSeconds(Convert.ToInt32(value));
				var time = Convert.ToInt32(value);
				// int.MaxValue is what ConvertFrom returns for unparsable text, so it is passed
				// through as the raw number.
				if (time == Int32.MaxValue)
					return int.MaxValue;
				if (time < 0)
					return string.Format(StringConstants.timeFormatSigned, System.Math.Abs(ts.Minutes), System.Math.Abs(ts.Seconds));
				return string.Format(StringConstants.timeFormat, ts.Minutes, ts.Seconds);
			}
			catch (Exception)
			{
				// Any conversion error shows the raw value instead of failing the grid.
				return value;
			}
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				var timeString = value.ToString();
				// Empty text throws here, because index 0 is read before any length check.
				if (value.ToString()[0] == '+' || value.ToString()[0] == '-')
				{
					// The sign is cut off before parsing and applied again to the parsed total.
					timeString = value.ToString().Substring(1);
				}
				TimeSpan ts;
				if (TimeSpan.TryParse(string.Format(StringConstants.timeFormatTimeSpan, timeString), out ts))
				{
					if (value.ToString()[0] == '-')
						return -(int)ts.TotalSeconds;
					else
						return (int)ts.TotalSeconds;
				}
				return int.MaxValue;
			}
			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// Stores seconds and shows them as hours, minutes and seconds; hours wrap at 24 as in
	/// HoursMinutesConverter.
	/// </summary>
	internal sealed class HoursMinutesSecondsConverter : StringConverterValidate
	{
		public HoursMinutesSecondsConverter()
		{
		}

		public override bool Validate(PropBag context, string aStringValue)
		{
			var value = Regex.IsMatch(aStringValue, StringTable.qj(-877437464));
			return value;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is DBNull)
			{
				return string.Empty;
			}
			else if (value.ToString() == string.Empty) return string.Empty;
			var ts = TimeSpan.FromSeconds(Convert.ToInt32(value));
			return string.Format(StringTable.qj(-877437544), ts.Hours, ts.Minutes, ts.Seconds);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string inputValue = null;
				if (!value.ToString().Contains(StringConstants.dateDummy))
				{
					inputValue = string.Format("{0}:00", value);
				}
				else
				{
					inputValue = value.ToString();
				}
				TimeSpan ts;
				if (TimeSpan.TryParse(inputValue, out ts))
				{
					return (int)ts.TotalSeconds;
				}
				// Text that does not parse gives -1 rather than an exception.
				return -1;
			}
			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// Checks that encrypted codes are not already in pessoa.cfg2, optionally together with codes
	/// whose last digit differs by one.
	/// </summary>
	internal sealed class CipherRecordChecker
	{
		public CipherRecordChecker()
		{
		}

		/// <summary>
		/// Skips the first two characters and reads pairs of hex digits into a 16-byte array; more
		/// than 32 digits after the prefix overflow the array.
		/// </summary>
		private static byte[] strToGuid(string target)
		{
			var coverted = new byte[16];
			var convertedCounter = 0;
			for (var counter = 2; counter < target.Length; counter++)
			{
				var twoHex = string.Format("{0}{1}", target[counter], target[++counter]);
				coverted[convertedCounter] = Convert.ToByte(twoHex, 16);
				convertedCounter++;
			}
			return coverted;
		}

		/// <summary>
		/// Shifts the last digit by one and wraps it: with down set, '9' becomes '0' and other
		/// digits go up; otherwise '0' becomes '9' and other digits go down.
		/// </summary>
		private static string adjustHexValues(string source, bool down)
		{
			var temp = new char[source.Length];
			var lastnumber = source[source.Length - 1];
			// All but the last character are copied, and the last slot is filled in below.
			source.CopyTo(0, temp, 0, source.Length - 1);
			if (down)
			{
				if (lastnumber == '9')
					temp[temp.Length - 1] = '0';
				else
				{
					var tempNumber = (byte)lastnumber;
					temp[temp.Length - 1] = Convert.ToChar(++tempNumber);
				}
			}
			else
			{
				if (lastnumber == '0')
					temp[temp.Length - 1] = '9';
				else
				{
					var tempNumber = (byte)lastnumber;
					temp[temp.Length - 1] = Convert.ToChar(--tempNumber);
				}
			}
			return new string(temp);
		}

		/// <summary>
		/// Returns false at the first query that finds a match: same parent type, then the shifted
		/// code in any type when adjhexflag is 1, then rows with no type.
		/// </summary>
		public static bool IsCodeUnique(IUdPocketCipher cipher, string cfg2data, int cfg, int adjhexflag, object parentGuid, IDbConnection conn)
		{
			using (var cmd1 = conn.CreateCommand())
			{
				cmd1.CommandText = "select count(cfg2id) from pessoa.cfg2 where cfg2data =:data and cfgtype =:cfgtype and cfg2type =:guidtype";
				cmd1.AddParameter("data", DbType.Binary, 32).Value = cipher.EncryptData(cfg2data);
				cmd1.AddParameter("cfgtype", DbType.Int32).Value = cfg;
				cmd1.AddParameter("guidtype", DbType.Int32).Value = parentGuid;
				var count = Convert.ToInt32(cmd1.ExecuteScalar());
				if (count > 0)
					return false;
			}
			if (adjhexflag == 1)
			{
				using (var cmd1 = conn.CreateCommand())
				{
					cmd1.CommandText = "select count(cfg2id) from pessoa.cfg2 where cfg2data =:data and cfgtype =:cfgtype";
					cmd1.AddParameter("data", DbType.Binary, 32).Value = cipher.EncryptData(adjustHexValues(cfg2data, false));
					cmd1.AddParameter("cfgtype", DbType.Int32).Value = cfg;
					var count = Convert.ToInt32(cmd1.ExecuteScalar());
					if (count > 0)
						return false;
				}
			}
			using (var cmd1 = conn.CreateCommand())
			{
				cmd1.CommandText = "select count(cfg2id) from pessoa.cfg2 where cfg2data =:data and cfgtype =:cfgtype and cfg2type IS NULL";
				cmd1.AddParameter("data", DbType.Binary, 32).Value = cipher.EncryptData(cfg2data);
				cmd1.AddParameter("cfgtype", DbType.Int32).Value = cfg;
				// The query text has no :guidtype placeholder, so this parameter is not used by
				// the statement.
				cmd1.AddParameter("guidtype", DbType.Int32).Value = parentGuid;
				var count = Convert.ToInt32(cmd1.ExecuteScalar());
				if (count > 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Checks rows with no type for the code and for both one-off neighbours, then the parent
		/// type, then the shifted-up neighbour.
		/// </summary>
		public static bool IsCodeAvailable(IUdPocketCipher cipher, string cfg2data, int cfg, int adjhexflag, object parentGuid, IDbConnection conn)
		{
			using (var cmd1 = conn.CreateCommand())
			{
				cmd1.CommandText = "select count(cfg2id) from pessoa.cfg2 where cfg2data =:data and cfgtype =:cfgtype and cfg2type IS NULL";
				// The data parameter is kept so the same command can be run again with each
				// neighbouring code.
				var dataParameter = cmd1.AddParameter("data", DbType.Binary, 32);
				dataParameter.Value = cipher.EncryptData(cfg2data);
				cmd1.AddParameter("cfgtype", DbType.Int32).Value = cfg;
				cmd1.AddParameter("guidtype", DbType.Int32).Value = parentGuid;
				if (Convert.ToInt32(cmd1.ExecuteScalar()) > 0)
					return false;
				if (adjhexflag == 1)
				{
					dataParameter.Value = cipher.EncryptData(adjustHexValues(cfg2data, true));
					if (Convert.ToInt32(cmd1.ExecuteScalar()) > 0)
						return false;
					dataParameter.Value = cipher.EncryptData(adjustHexValues(cfg2data, false));
					if (Convert.ToInt32(cmd1.ExecuteScalar()) > 0)
						return false;
				}
			}
			using (var cmd1 = conn.CreateCommand())
			{
				cmd1.CommandText = "select count(cfg2id) from pessoa.cfg2 where cfg2data =:data and cfgtype =:cfgtype and cfg2type =:guidtype";
				cmd1.AddParameter("data", DbType.Binary, 32).Value = cipher.EncryptData(cfg2data);
				cmd1.AddParameter("cfgtype", DbType.Int32).Value = cfg;
				cmd1.AddParameter("guidtype", DbType.Int32).Value = parentGuid;
				if (Convert.ToInt32(cmd1.ExecuteScalar()) > 0)
					return false;
			}
			if (adjhexflag == 1)
			{
				using (var cmd1 = conn.CreateCommand())
				{
					cmd1.CommandText = StringTable.qj(-877437119);
					cmd1.AddParameter("data", DbType.Binary, 32).Value = cipher.EncryptData(adjustHexValues(cfg2data, true));
					cmd1.AddParameter("cfgtype", DbType.Int32).Value = cfg;
					if (Convert.ToInt32(cmd1.ExecuteScalar()) > 0)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Each non-null entry is a hex string of an encrypted code. It is decrypted and checked
		/// for availability with no parent type, and the first match fails the whole list.
		/// </summary>
		public static bool AreCodesUnique(IUdPocketCipher cipher, ArrayList guidData, int cfg, int adjhexflag, IDbConnection conn)
		{
			foreach (string guid in guidData)
			{
				if (guid == null) continue;
				var guidCFG2Data = strToGuid(guid);
				var cfg2stringdata = cipher.DecryptData(guidCFG2Data);
				var result = IsCodeAvailable(cipher, cfg2stringdata, cfg, adjhexflag, DBNull.Value, conn);
				if (result == false)
					return false;
			}
			return true;
		}
	}

} // Namespace
