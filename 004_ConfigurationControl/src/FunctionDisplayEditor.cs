/*
 * Edits and displays a function setting in a property grid. EditValue reads the function for the
 * edited property and bundles it with the panel's device list. For the FAULT_EVT table it also
 * adds a fault record, the function list and the action assignments. It then shows
 * ConfigEditorForm modally and writes the result back on OK. The num and listIndex values produced
 * by the first load are reused for the list load and the save, so all three address the same slot.
 * ToDisplayValue formats the first sub-value row through FormatSettingValue, which builds its
 * channel lists with FormatChannels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BraleNix.ConfigurationControl.Functions;
using BraleNix.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class FunctionDisplayEditor : UITypeEditorDisplay
{
	private readonly IUdFailureLog failureLog;

	/// <summary>
	/// LoadFunction overwrites this through its out argument on every full EditValue call, so
	/// EditValue never reads the initial 1.
	/// </summary>
	protected int listIndex = 1;

	internal FunctionDisplayEditor(IUdFailureLog failureLog)
	{
		this.failureLog = failureLog;
	}

	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	}

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
		// A null context gives no edit button, which matches EditValue's fallback to the base
		// editor in that case.
		if (context == null)
		{
			return UITypeEditorEditStyle.None;
		}
		return UITypeEditorEditStyle.Modal;
	}

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		if (context == null || provider == null || context.Instance == null)
		{
			return base.EditValue(provider, value);
		}
		// These are direct casts: an instance other than PropBag, or a descriptor other than
		// PropertySpecDescriptor, throws InvalidCastException.
		PropBag propBag = (PropBag)context.Instance;
		Dictionary<string, List<ItemData>> dictionary = FunctionDataUtility.PrepareDeviceList(propBag.PanelID, propBag.DBCommand, propBag.TypeMaker);
		PropertySpecDescriptor propertySpecDescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
		int num = 0;
		FunctionData obj = ActionWriter.LoadFunction(failureLog, propertySpecDescriptor.pSpec.ReadSQL, propBag.PanelID, propBag.AdditionlData, propBag.DBCommand, out num, out listIndex);
		EditState editState = new EditState();
		editState.TableName = propBag.AdditionlData.tableName;
		editState.AttributeLookup = propertySpecDescriptor.pSpec.GetAttribute;
		// The delegate is bound to this editState instance, which the two assignments just above
		// filled in.
		Func<string, string> param = editState.GetAttribute;
		// Items go in a fixed sequence: PropBag, device dictionary, loaded function, attribute
		// delegate, then false. The FAULT_EVT branch appends true and four more, so other tables
		// pass five items and FAULT_EVT passes nine.
		ParameterBag parameters = new ParameterBag();
		parameters.Add(propBag);
		parameters.Add(dictionary);
		parameters.Add(obj);
		parameters.Add(param);
		parameters.Add(false);
		if (editState.TableName == "FAULT_EVT")
		{
			// The first key is unboxed straight to int, so an empty key list or a key that is not
			// a boxed int throws.
			int index = (int)propBag.AdditionlData.keyValuesList[0];
			AdditionalRecord additionalRecord = AdditionalRecord.Load(failureLog, propBag.DBCommand, index);
			List<FunctionData> functionList = ActionWriter.LoadListFunctions(propBag.DBCommand, propBag.PanelID, num, listIndex);
			List<ActionCodeMapper> actionCodes = ActionWriter.LoadAssignments(propBag.DBCommand, propBag.PanelID);
			parameters.Add(true);
			parameters.Add(additionalRecord);
			parameters.Add(functionList);
			parameters.Add(actionCodes);
		}
		ConfigEditorForm editorForm = new ConfigEditorForm(failureLog, parameters);
		editorForm.StartPosition = FormStartPosition.CenterParent;
		// On Cancel the incoming value is returned untouched. On OK the function is saved before
		// SaveExtras runs, and the returned value becomes 5.
		if (editorForm.ShowDialog() == DialogResult.OK)
		{
			ActionWriter.SaveFunction(editorForm.GetFunction(), propBag.PanelID, num, listIndex, propBag.DBCommand);
			editorForm.SaveExtras();
			value = 5;
		}
		return value;
	}

	public override object ToDisplayValue(List<object[]> subValueList, TypeMaker typeMaker)
	{
		// Only the first row is shown; an empty list shows an empty string.
		if (subValueList.Count > 0)
		{
			return FormatSettingValue(subValueList[0], typeMaker);
		}
		return string.Empty;
	}

	/// <summary>
	/// Reads columns 0–3 and 5–7 of one row. Column 0 is the event type, 1 is a code named through
	/// a per-type enum, 2 is a number, and 3 and 5–7 are ints used as numbers or channel bitmasks.
	/// For example, OrMask with column 2 = 3, column 3 = 5, column 5 = 2 and columns 6–7 = 0 gives
	/// the name followed by "-3(1,3):2".
	/// </summary>
	private static string FormatSettingValue(object[] settingValue, TypeMaker typeMaker)
	{
		Type type = null;
		// If column 0 has no name in AbnormalEventType, Enum.GetName returns null and the builder
		// starts empty.
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(Enum.GetName(typeMaker.GetDefType("AbnormalEventType"), settingValue[0]));
		// Column 2 is unboxed with no DBNull check, unlike columns 5–7, which fall back to 0.
		int num = (int)settingValue[2];
		int column5 = 0;
		if (settingValue[5] != DBNull.Value)
		{
			column5 = (int)settingValue[5];
		}
		int column6 = 0;
		if (settingValue[6] != DBNull.Value)
		{
			column6 = (int)settingValue[6];
		}
		int column7 = 0;
		if (settingValue[7] != DBNull.Value)
		{
			column7 = (int)settingValue[7];
		}
		bool listMaskChannels = false;
		bool appendExtraChannels = false;
		bool appendAllChannels = false;
		// listMaskChannels lists channels from column 3 and column7, appendExtraChannels appends
		// channels from column5 and column6, and appendAllChannels appends channels from all three.
		// Types in the first group print only the event name.
		switch ((FunctionType)settingValue[0])
		{
		case FunctionType.AlmMask:
		case FunctionType.CloseAlarmRecovery:
		case FunctionType.SearchAlarm:
		case FunctionType.SearchAlarmRestore:
		case FunctionType.HighTempMaintenance:
		case FunctionType.RecordMode:
		case FunctionType.AlarmCheck:
			return stringBuilder.ToString();
		case FunctionType.LoopShort:
		case FunctionType.LoopBreak:
		case FunctionType.LoopTest:
			type = typeMaker.GetDefType("AbnormalEventLoopTypeCode");
			break;
		case FunctionType.HostCPUError:
		case FunctionType.HostInnerError:
		case FunctionType.HostLinkCommError:
		case FunctionType.HostNoResError:
		case FunctionType.HostViewerCommError:
		case FunctionType.CCDDeviceError:
		case FunctionType.HardFault:
			type = typeMaker.GetDefType("AbnormalEventHostTypeCode");
			break;
		case FunctionType.OrMask:
		case FunctionType.ACPowerFailure:
			appendExtraChannels = true;
			listMaskChannels = true;
			break;
		case FunctionType.EarthLeakage:
			appendAllChannels = true;
			break;
		case FunctionType.Drill:
		case FunctionType.Bucket:
		case FunctionType.FireFighting:
		case FunctionType.InnerError2:
		case FunctionType.MatingOrganization:
		case FunctionType.FireFightingRecovery:
			listMaskChannels = true;
			break;
		case FunctionType.ViewerOnOffline:
			type = typeMaker.GetDefType("AbnormalEventHostPowerTypeCode");
			listMaskChannels = true;
			break;
		case FunctionType.AndMask:
		case FunctionType.LoopFaultRecovery:
			appendExtraChannels = true;
			type = typeMaker.GetDefType("AbnormalEventHostTypeCode");
			listMaskChannels = true;
			break;
		case FunctionType.AlmRestore:
		case FunctionType.MskRestore:
			type = typeMaker.GetDefType("AbnormalEventHostTypeCode");
			listMaskChannels = true;
			break;
		case FunctionType.CANStatus:
		case FunctionType.PointFaultRecovery:
			type = typeMaker.GetDefType("AbnormalEventDetectionTypeCode");
			listMaskChannels = true;
			break;
		case FunctionType.External:
			type = typeMaker.GetDefType("AbnormalEventHostPowerTypeCode");
			break;
		case FunctionType.IPLinkStatus:
			type = typeMaker.GetDefType("AbnormalEventPowerTypeCode");
			listMaskChannels = true;
			break;
		case FunctionType.InnerError:
			type = typeMaker.GetDefType("AbnormalEventPowerTypeCode");
			break;
		}
		// Types the switch does not name keep type null and all flags false. They print only the
		// name and any positive columns 2, 5, 6 and 7.
		if (type != null)
		{
			stringBuilder.AppendFormat("-{0}", Enum.GetName(type, settingValue[1]));
		}
		if (num > 0)
		{
			stringBuilder.AppendFormat("-{0}", num);
		}
		// Columns 5 and 6 print as plain numbers only when they are not rendered as channel bits
		// below. Column 7 prints as a number only when it is not part of the mask.
		if (column5 > 0 && !appendExtraChannels && !appendAllChannels)
		{
			stringBuilder.AppendFormat("-{0}", column5);
		}
		if (column6 > 0 && !appendExtraChannels && !appendAllChannels)
		{
			stringBuilder.AppendFormat("-{0}", column6);
		}
		if (column7 > 0 && !listMaskChannels && !appendAllChannels)
		{
			stringBuilder.AppendFormat("-{0}", column7);
		}
		if (listMaskChannels)
		{
			// Two 32-bit words give 64 channels numbered from 1, e.g. column 3 = 5 and column7 = 0
			// shows "(1,3)".
			BitArray maskBits = new BitArray(new int[2]
			{
				(int)settingValue[3],
				column7
			});
			stringBuilder.AppendFormat("({0})", FormatChannels(maskBits, 1));
		}
		if (appendExtraChannels)
		{
			if (column5 != 0 || column6 != 0)
			{
				// column5 supplies channels 1–32 and column6 channels 33–64; nothing is appended
				// when both are 0.
				BitArray extraBits = new BitArray(new int[2] { column5, column6 });
				stringBuilder.AppendFormat(":{0}", FormatChannels(extraBits, 1));
			}
		}
		else if (appendAllChannels && (column5 != 0 || column6 != 0 || column7 != 0))
		{
			// Three words give channels 1–96, with column7 supplying 65–96.
			BitArray allExtraBits = new BitArray(new int[3] { column5, column6, column7 });
			stringBuilder.AppendFormat(":{0}", FormatChannels(allExtraBits, 1));
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Lists each set bit index plus startChannelNum, comma separated and in rising order. A
	/// BitArray built from ints puts bit i of element k at index 32k+i, so {0, 1} with start 1
	/// gives "33". An array with no set bits gives an empty string.
	/// </summary>
	private static string FormatChannels(BitArray ba, int startChannelNum)
	{
		StringBuilder stringBuilder = new StringBuilder();
		bool flag = false;
		for (int i = 0; i < ba.Count; i++)
		{
			if (ba[i])
			{
				if (flag)
				{
					stringBuilder.Append(",");
				}
				stringBuilder.Append((i + startChannelNum).ToString());
				flag = true;
			}
		}
		return stringBuilder.ToString();
	}

	private sealed partial class EditState
	{
		public Func<string, string> AttributeLookup;

		public string TableName;
	}
}
