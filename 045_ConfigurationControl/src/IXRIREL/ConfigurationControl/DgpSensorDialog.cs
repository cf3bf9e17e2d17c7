/*
 * Configures one sensor record in a dialog that extends the shared sensor form with a second
 * dropdown for the global sensor type. The "globalsensortype" key is added to the field data
 * before the base fields. It is loaded from the record in FillControls, reloaded when a sensor
 * label is entered, and written back from the dropdown in ReadControlsData. HC, LC and SC sensors
 * each take the dropdown's choices from their own enum, and other sensor types get no list. Sensor
 * IDs pass through DGPSensor inversion when moving between the displayed hex text and the stored
 * number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using IXRIREL.ConfigurationControl.DGP;

namespace IXRIREL.ConfigurationControl
{
	internal sealed class DgpSensorDialog : SensorConfigForm
	{
		private IContainer components = null;
		/// <summary>
		/// Stays hidden until DropDownSpeed fills it; its selected item is the value saved to
		/// "globalsensortype".
		/// </summary>
		private ComboBox cmbSensorTypeGlobal;

		public DgpSensorDialog(IUdFailureLog logger, Dictionary<string, int> fieldsData, string itemType, IDbCommand dataBaseCommand,
			TypeMaker typeMaker, Action onServiceFunc) :
			base(logger, fieldsData, itemType, dataBaseCommand, typeMaker, onServiceFunc)
		{
			// Runs after the base constructor, so the base controls it adjusts, such as
			// sensorCountCombo, already exist.
			InitializeComponent();
		}

		public override void AfterSensorLabelEntered(bool hasSensorLabel)
		{
			// Without a label the global dropdown is hidden and none of the steps below run.
			if (hasSensorLabel == false)
			{
				cmbSensorTypeGlobal.Visible = false;
				return;
			}
			// Stays null for sensor types other than HC, LC and SC, which sends them to the else
			// branch below.
			Type globalSensorType = null; // container of the combobox items
			var globalPersistentSensorTypeValue = ReadPersistentTypeField(mSensorType, mFieldsData["globalsensortype"],
				out globalSensorType);
			// if globalSensorType != null, there must be an enumerated type for the dropdown
			if (globalSensorType != null)
			{
				// create the dropdown and SET THE SELECTED VALUE
				DropDownSpeed(Enum.GetValues(globalSensorType), globalPersistentSensorTypeValue);
				// set it's Enable to true.
				sensorCountCombo.Enabled = true;
			}
			else // no enum, so don't get a value, and dis-enable the dropdown
			{
				sensorCountCombo.SelectedIndex = 0; // reset it to the first
				sensorCountCombo.Enabled = false;
			}
			//hard code to set to 0 for LC
			if (mSensorType == DefTypeMaker.LC)
			{
				// Runs last, so for LC it overrides the enabled state set above even when its enum
				// loaded.
				sensorCountCombo.SelectedIndex = 0;
				sensorCountCombo.Enabled = false;
			}
		}

		/// <summary>
		/// Maps the sensor type to its global-type enum, returned through the out parameter, and
		/// converts the stored value to a member of that enum so it can match a dropdown item. A
		/// null stored value gives a null result while the enum type is still returned; any other
		/// sensor type leaves both null.
		/// </summary>
		private object ReadPersistentTypeField(int sensorType, object valueFromTable, out Type globalCmbBoxTypeValues)
		{
			object passedInValue = null;
			globalCmbBoxTypeValues = null;
			if (sensorType == DefTypeMaker.HC)
			{
				if (valueFromTable != null)
					passedInValue = Enum.ToObject(mTypeMaker.GetDefType(DumpStrings.HCGlobalSensorType_Enum), valueFromTable);
				globalCmbBoxTypeValues = mTypeMaker.GetDefType(DumpStrings.HCGlobalSensorType_Enum);
			}
			else if (sensorType == DefTypeMaker.LC)
			{
				if (valueFromTable != null)
					passedInValue = Enum.ToObject(mTypeMaker.GetDefType(DumpStrings.LCGlobalSensorType_Enum), valueFromTable);
				globalCmbBoxTypeValues = mTypeMaker.GetDefType(DumpStrings.LCGlobalSensorType_Enum);
			}
			else if (sensorType == DefTypeMaker.SC)
			{
				if (valueFromTable != null)
					passedInValue = Enum.ToObject(mTypeMaker.GetDefType(DumpStrings.SCGlobalSensorType_Enum), valueFromTable);
				globalCmbBoxTypeValues = mTypeMaker.GetDefType(DumpStrings.SCGlobalSensorType_Enum);
			}
			return passedInValue;
		}

		protected override void SetExtraData(int sensorId)
		{
			// Defaults apply only to an empty record with a positive sensorId: internalsensortype
			// becomes 1, and for HC or SC globalsensortype becomes 2; LC gets no global default.
			if (IsRecordEmpty)
			{
				if (sensorId > 0)
					mFieldsData["internalsensortype"] = 1; // default type
				if (mSensorType == DefTypeMaker.HC)
				{
					if (sensorId > 0)
						mFieldsData["globalsensortype"] = 2; // default type
				}
				else if (mSensorType == DefTypeMaker.SC)
				{
					if (sensorId > 0)
						mFieldsData["globalsensortype"] = 2; // default type
				}
			}
		}

		protected override void AppendNameDetails(StringBuilder sb)
		{
			AppendNameEnumDetails(sb, DumpStrings.nodeTypeName, "sensorclassification", "internalsensortype");
			// The global type name comes from the enum for the current sensor type; other types
			// append only the classification detail.
			switch (mSensorType)
			{
				case DefTypeMaker.HC:
					AppendNameEnumDetails(sb, null, DumpStrings.HCGlobalSensorType_Enum, "globalsensortype");
					break;
				case DefTypeMaker.SC:
					AppendNameEnumDetails(sb, null, DumpStrings.SCGlobalSensorType_Enum, "globalsensortype");
					break;
				case DefTypeMaker.LC:
					AppendNameEnumDetails(sb, null, DumpStrings.LCGlobalSensorType_Enum, "globalsensortype");
					break;
				default:
					break;
			}
		}

		protected override void FillControls()
		{
			base.FillControls();
			sensorCountEnumType = mTypeMaker.GetDefType(DumpStrings.SensorType_Enum);
			// setup default dropdown
			sensorCountCombo.DataSource = Enum.GetValues(sensorCountEnumType);
			sensorCountCombo.Enabled = false;
			// The cast requires an int-based enum. Enum.GetValues sorts by value, so the last
			// element is the largest: for values 0, 1 and 5 the maximum becomes 5.
			var tempArray = (int[])Enum.GetValues(mAllSensorTypes);
			mDGPTypeMin = 2;
			mDGPTypeMax = tempArray[tempArray.Length - 1];
			// The global dropdown is filled here only when the record already holds a value;
			// otherwise it stays hidden until a label is entered.
			if (mFieldsData["globalsensortype"] != null)
			{
				Type globalSensorType = null;
				var globalPersistentSensorTypeValue = ReadPersistentTypeField(mSensorType, mFieldsData["globalsensortype"], out globalSensorType); // load the correct enum values
				if (globalSensorType != null)
				{
					DropDownSpeed(Enum.GetValues(globalSensorType), globalPersistentSensorTypeValue);
				}
			}

		}

		protected override void OnOKClick()
		{
			base.OnOKClick();
		}

		protected override string GetGUISensorID()
		{
			// With no stored highlight ID there is no displayed ID.
			if (mFieldsData["highlightid"] == null) return null;
			return DGPSensor.GetInvertedToGUI((int)mFieldsData["highlightid"]);
		}

		protected override int GetDBSensorID()
		{
			// The text is read as hex, so "1A" parses to 26 before inversion; text that is not hex
			// makes int.Parse throw FormatException.
			return DGPSensor.GetInvertedToDB(int.Parse(SensorID_Text, System.Globalization.NumberStyles.AllowHexSpecifier));
		}

		protected override void AddFields()
		{
			// Added before the base fields so the key exists when FillControls and
			// ReadControlsData index it.
			mFieldsData.Add("globalsensortype", null);
			base.AddFields();
		}

		protected override void SetSensorTypes()
		{
			mAllSensorTypes = mTypeMaker.GetDefType(DumpStrings.SensorTypeValues_Enum);
		}

		protected override void ReadControlsData()
		{
			// default value
			int comboBoxValue = (cmbSensorTypeGlobal.SelectedItem == null) ? -1 : (int)cmbSensorTypeGlobal.SelectedItem;
			// -1 means nothing is selected, and then the stored global type keeps its value; it is
			// written before the base reads its own controls.
			if (comboBoxValue != -1)
				mFieldsData["globalsensortype"] = comboBoxValue;
			base.ReadControlsData();
		}

		// Refactored into here as there are 2 combo boxes to be 'filled'
		private void DropDownSpeed(object comboBoxValues, object passedInValue)
		{
			// Items are bound before the selection is set, because SelectedItem can only pick an
			// item already in the list; a null value keeps the default selection from binding.
			cmbSensorTypeGlobal.DataSource = comboBoxValues;
			if (passedInValue != null)
				cmbSensorTypeGlobal.SelectedItem = passedInValue;
			cmbSensorTypeGlobal.Visible = true;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmbSensorTypeGlobal = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// sensorCountCombo
			// 
			this.sensorCountCombo.Margin = new System.Windows.Forms.Padding(2);
			this.sensorCountCombo.Size = new System.Drawing.Size(92, 21);
			// 
			// sensorLabel
			// 
			this.sensorLabel.Margin = new System.Windows.Forms.Padding(4);
			// 
			// sensorType
			// 
			this.sensorType.Margin = new System.Windows.Forms.Padding(4);
			// 
			// cmbSensorTypeGlobal
			// 
			this.cmbSensorTypeGlobal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSensorTypeGlobal.FormattingEnabled = true;
			this.cmbSensorTypeGlobal.Location = new System.Drawing.Point(112, 127);
			this.cmbSensorTypeGlobal.Margin = new System.Windows.Forms.Padding(2);
			this.cmbSensorTypeGlobal.Name = "cmbSensorTypeGlobal";
			this.cmbSensorTypeGlobal.Size = new System.Drawing.Size(108, 21);
			this.cmbSensorTypeGlobal.TabIndex = 16;
			this.cmbSensorTypeGlobal.Visible = false;
			// 
			// frmConfiguration
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(311, 210);
			this.Controls.Add(this.cmbSensorTypeGlobal);
			this.Name = "frmConfiguration";
			this.Controls.SetChildIndex(this.sensorCountCombo, 0);
			this.Controls.SetChildIndex(this.Clear, 0);
			this.Controls.SetChildIndex(this.OKBtn, 0);
			this.Controls.SetChildIndex(this.sensorLabel, 0);
			this.Controls.SetChildIndex(this.sensorType, 0);
			this.Controls.SetChildIndex(this.cmbSensorTypeGlobal, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
