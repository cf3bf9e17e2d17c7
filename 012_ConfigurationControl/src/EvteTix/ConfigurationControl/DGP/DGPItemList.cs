/*
 * Shows one DGP device's numbered sensor, fob or macro-logic slots in a property grid, fills each
 * slot's text from the database, and lets a fob sensor be copied into another slot. InitDataGrid
 * drives the setup. GetEPROMDescr turns the device model and slot kind into one tree node per
 * slot, the PropertyBuilder turns those nodes into a property bag, and RefreshValues writes each
 * slot's text through GetText. RefreshValues is also passed as a callback to the sensor objects it
 * creates, so their edits redraw the list. The copied sensor is held in a static field, which
 * every instance shares.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using EvteTix.Config;

namespace EvteTix.ConfigurationControl.DGP
{
  public class DGPItemList
  {
    private readonly IUdFailureLog _failureLog;
    private DGPDeviceType _dgpDeviceType;
    private int _itemsCount;
    /// <summary>
    /// Built by GetEPROMDescr from the device id, the key and ordinal column names and the table
    /// name, then attached to the property bag at the end of InitDataGrid.
    /// </summary>
    private TTableData _addData;
    private int _DGPid;
    private Type _dgpDefType;
    /// <summary>
    /// Set by InitDataGrid. RefreshValues reads it, so RefreshValues cannot run before
    /// InitDataGrid.
    /// </summary>
    private PropBag _propertyBag;
    private TypeMaker _typeBuilder;
    private IDbCommand _dbCommand;
    private int _panelId;
    private PropertyBuilder _propertyBuilder;
    /// <summary>
    /// Because this field is static, a sensor copied in one list can be pasted into a slot of
    /// another list. Null means nothing has been copied, and paste stays disabled.
    /// </summary>
    private static DGPSensor s_clipboard = null;
    private DGPType _dgpType;

    public DGPItemList(IUdFailureLog failureLog, DGPType dgpType, DGPDeviceType type, int DGPid, int itemsCount,
      IDbCommand dbComm, XmlPropertyParser propParser, TypeMaker typeMaker, int panelId, TypeEditorClass typeEditorsParam)
    {
      _failureLog = failureLog;
      _dgpDeviceType = type;
      _itemsCount = itemsCount;
      _DGPid = DGPid;
      _dbCommand = dbComm;
      _panelId = panelId;
      _typeBuilder = typeMaker;
      _dgpType = dgpType;
      _propertyBuilder = new PropertyBuilder(failureLog, propParser, typeMaker, dbComm, panelId, CultureResources.GetString, typeEditorsParam, null);
    }

    public PropertyBuilder PropBuilder
    {
      get { return _propertyBuilder; }
    }

    /// <summary>
    /// Runs each time the menu opens. It relies on CreateContextMenuForDGP1235's item order (copy
    /// at index 0, paste at index 1) and on each item's Tag holding the PropertyGrid.
    /// </summary>
    public void ContextMenu_Popup(object sender, EventArgs e)
    {
      ContextMenu cm = sender as ContextMenu;

      // Copy is enabled only when the selected slot's value has text. Convert.ToString turns a
      // null value into an empty string, so a null value also disables it.
      if (!Convert.ToString((cm.MenuItems[0].Tag as PropertyGrid).SelectedGridItem.Value).Equals(string.Empty, StringComparison.InvariantCulture))
        cm.MenuItems[0].Enabled = true;
      else
        cm.MenuItems[0].Enabled = false;

      if (s_clipboard != null)
      {
        // The paste caption gets the copied sensor's name appended in parentheses after the
        // resource text.
        cm.MenuItems[1].Text = string.Format(@"{0} ({1})", CultureResources.GetString("SensorPasteFromDevice"), s_clipboard.GetName());
        cm.MenuItems[1].Enabled = true;
      }
      else
        {
          cm.MenuItems[1].Text = CultureResources.GetString("SensorPasteFromDevice");
          cm.MenuItems[1].Enabled = false;
        }          
    }
    /// <summary>
    /// Attaches a two-item menu to the grid and hooks Popup so the enabled states are recomputed
    /// before each display. The array returned is the one the menu holds.
    /// </summary>
    public MenuItem[] CreateContextMenuForDGP1235(PropertyGrid propertyGrid)
    {
      MenuItem[] menuItems = new MenuItem[2];

      MenuItem cm = new MenuItem(CultureResources.GetString("SensorCopyToDevice"), new EventHandler(ContextMenu_Copy));
      cm.Tag = propertyGrid;
      menuItems[0] = cm;

      cm = new MenuItem(CultureResources.GetString("SensorPasteFromDevice"), new EventHandler(ContextMenu_Paste));
      cm.Tag = propertyGrid;
      menuItems[1] = cm;

      propertyGrid.ContextMenu = new ContextMenu(menuItems);
      propertyGrid.ContextMenu.Popup += new EventHandler(ContextMenu_Popup);

      return menuItems;
    }

    private void ContextMenu_Copy(object sender, EventArgs e)
    {
      // Copy works only in fob lists. For any other slot kind the click does nothing and the
      // clipboard keeps its previous sensor.
      if ((_dgpDeviceType != DGPDeviceType.DGPFob))
        return;

      GridItem item = ((sender as MenuItem).Tag as PropertyGrid).SelectedGridItem;
      // The property id is the slot ordinal set in GetEPROMDescr, for example "3" for the third
      // slot.
      int gridItemKeyIdx = Convert.ToInt32(((PropertySpecDescriptor)item.PropertyDescriptor).GetPropId);
      int DGP_id = Convert.ToInt32(_DGPid);
      Dictionary<String, int> keyValuePairs = new Dictionary<String, int>();
      keyValuePairs.Add("DGP_id", DGP_id);
      keyValuePairs.Add("DGP_ZoneOrdinal", gridItemKeyIdx);
      // Loads the selected fob sensor from the DGP_Fob table for this device and ordinal.
      s_clipboard = new DgpSensorControl(_failureLog, keyValuePairs, "DGP_Fob", _dbCommand, _typeBuilder, RefreshValues);
    }

    private void ContextMenu_Paste(object sender, EventArgs e)
    {
      if (s_clipboard == null)
        return;

      GridItem item = ((sender as MenuItem).Tag as PropertyGrid).SelectedGridItem;
      // gridItemKeyIdx takes the first key value of the bag's additional data, which InitDataGrid
      // fills with the device id. DGP_id takes the slot ordinal from the property id.
      int gridItemKeyIdx = Convert.ToInt32(((PropertySpecDescriptor)item.PropertyDescriptor).pBag.AdditionlData.keyValuesList[0]);
      int DGP_id = Convert.ToInt32(((PropertySpecDescriptor)item.PropertyDescriptor).GetPropId);
      
      // Refuses the paste when the same sensor id and type already exist for that device, and
      // shows the id in its GUI form.
      if(s_clipboard.SensorAlreadyExists(s_clipboard.SensorId.Value, s_clipboard.SensorType.Value ,gridItemKeyIdx))
      {
        String message = String.Format(CultureResources.GetString("SensorAlreadyDefined"), DGPSensor.GetInvertedToGUI(s_clipboard.SensorId.Value));
        MessageBox.Show(message, CultureResources.GetString("ApplicationSetupErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      // A slot that already has text needs confirmation before its rows are removed. Cancel leaves
      // everything unchanged.
      if (!Convert.ToString(item.Value).Equals(string.Empty, StringComparison.InvariantCulture))
      {
        if (MessageBox.Show(CultureResources.GetString("ReplaceExistingSensorAndTimezone"), CultureResources.GetString("WarningCaption"),
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
          return;

        // Removes the LID_t rows linked to the target device and ordinal before the copied sensor
        // is saved there.
        string query = string.Format("delete from LID_t where DNode_id={0} and LID_OrdinalID = {1}", gridItemKeyIdx, DGP_id);
        DBMgr.ModifyData(_dbCommand, query);
      }
      
      // Saves the copied sensor with the device id under DGP_id and the target ordinal under
      // DGP_ZoneOrdinal.
      s_clipboard.SaveData(new Dictionary<String, int>() 
        { 
          {"DGP_id", gridItemKeyIdx },
          {"DGP_ZoneOrdinal", DGP_id }
        });
      
      // Re-reads every slot's text and redraws the grid so the pasted name appears at once.
      RefreshValues();
      ((sender as MenuItem).Tag as PropertyGrid).Invalidate();
      ((sender as MenuItem).Tag as PropertyGrid).Refresh();
    }

    /// <summary>
    /// Chooses the definition type, editor type and table for the device model and slot kind, then
    /// makes one node per slot, numbered from 1. It also rebuilds _addData. For example,
    /// _itemsCount = 3 gives nodes with Id "1" to "3", Ord 1 to 3, and captions from GetText(type,
    /// n).
    /// </summary>
    private TreeNodeCollection GetEPROMDescr()
    {
      TreeNode rootNode = new TreeNode();

      _addData = new TTableData();
      _addData.keyValuesList = new List<long>();
      _addData.keyValuesList.Add(_DGPid);
      _addData.keyFieldName = "DGP_id";
      _addData.selectedFieldName = "DGP_ZoneOrdinal";

      string editorType = null;
      // DGP1235 and DGP1238 share the DGP_dlg2 definition and the zone editor but use different
      // fob editors. A model not listed here leaves editorType null and no table name set.
      switch (_dgpType)
      {
        case DGPType.DGP1230:
        case DGPType.DGP1234:
          _dgpDefType = _typeBuilder.GetDefType("DGP_dlg");
          if (_dgpDeviceType == DGPDeviceType.DGPZone)
          {
            editorType = typeof(DialogValueEditor2).AssemblyQualifiedName;
            _addData.tableName = "DGP_Zone";
          }
          else
          {
            editorType = typeof(ConnectionPickerEditor).AssemblyQualifiedName;
            _addData.tableName = "DGP_Fob";
          }
          break;
        case DGPType.DGP1235:
          _dgpDefType = _typeBuilder.GetDefType("DGP_dlg2");
          if (_dgpDeviceType == DGPDeviceType.DGPZone)
          {
            editorType = typeof(KeyedDialogEditor).AssemblyQualifiedName;
            _addData.tableName = "DGP_Zone";
          }
          else
          {
            editorType = typeof(PropBagValueEditor).AssemblyQualifiedName;
            _addData.tableName = "DGP_Fob";
          }
          break;
        case DGPType.DGP1236:
          _dgpDefType = _typeBuilder.GetDefType("DGP_dlgZone");
          if (_dgpDeviceType == DGPDeviceType.DGPZone)
          {
            editorType = typeof(DeviceConfigEditor).AssemblyQualifiedName;
            _addData.tableName = "DGP_Zone";
          }
          else
          {
            editorType = typeof(DialogValueEditor).AssemblyQualifiedName;
            _addData.tableName = "DGP_Fob";
          }
          break;
        case DGPType.DGP1238:
          _dgpDefType = _typeBuilder.GetDefType("DGP_dlg2");
          if (_dgpDeviceType == DGPDeviceType.DGPZone)
          {
            editorType = typeof(KeyedDialogEditor).AssemblyQualifiedName;
            _addData.tableName = "DGP_Zone";
          }
          else
          {
            editorType = typeof(SensorTableEditor).AssemblyQualifiedName;
            _addData.tableName = "DGP_Fob";
          }
          break;
        // Macro-logic devices have no definition type, and the slot kind does not change their
        // editor or table.
        case DGPType.DGP125x:
          _dgpDefType = null;
          editorType = typeof(TableDataPickerEditor).AssemblyQualifiedName;
          _addData.tableName = "DGP_MacroLogic";
          break;
        // DGP1290 defines only zone slots. Any other kind returns an empty collection, leaving
        // _addData with its keys but no table name.
        case DGPType.DGP1290:
          if (_dgpDeviceType == DGPDeviceType.DGPZone)
    {
            editorType = typeof(PidSelectorEditor).AssemblyQualifiedName;
            _addData.tableName = String.Empty;
          }
          else
          return rootNode.Nodes;
          break;
      }
      for (int i = 0; i < _itemsCount; i++)
      {
        TreeNode node = new TreeNode();
        TPropertyData s = new TPropertyData();

        int curNumber = i + 1;
        s.Caption = GetText(_dgpDeviceType, curNumber);
        s.Type = editorType;
        // Id is the ordinal as decimal text. RefreshValues parses it back to look up that slot's
        // value.
        s.Id = curNumber.ToString();
        s.Ord = curNumber;
        s.Editor = editorType;

        node.Tag = s;

        rootNode.Nodes.Add(node);
      }
      return rootNode.Nodes;
    }

    /// <summary>
    /// Builds a slot caption by filling a localized format with the number. A kind without a
    /// resource string falls back to its enum name, a space and the number.
    /// </summary>
    private static string GetText(DGPDeviceType type, int curNumber)
    {
       switch(type)
      {
        case DGPDeviceType.DGPZone:
          return string.Format(ResourceStrings.GetText19(), curNumber);
        case DGPDeviceType.DGPFob:
          return string.Format(ResourceStrings.GetText17(), curNumber);
        case DGPDeviceType.DGPMacroLogic:
          return string.Format(ResourceStrings.GetText22(), curNumber);
        default:
          return string.Format("{0} {1}", type, curNumber);
      }
    }

    // ---------------------------------------------------------------- InitDataGrid
    public void InitDataGrid()
    {
      // The steps must run in this order. GetEPROMDescr builds _addData and the nodes, the bag is
      // created from the nodes, the refresh callback is set, values are filled, and only then is
      // the key data attached to the bag.
      _propertyBuilder.PropertyCreator(GetEPROMDescr(), null);
      _propertyBag = _propertyBuilder.GetPropertyBag();
      _propertyBag.mOnServiceFun = new Action(RefreshValues);
      RefreshValues();
      _propertyBag.AdditionlData = _addData;
    }

    /// <summary>
    /// Replaces each property's value with the text read for its ordinal. Because this is also the
    /// bag's and the sensors' callback, any edit re-reads every slot.
    /// </summary>
    private void RefreshValues()
    {
        foreach (PropertySpec s in _propertyBag.PropertySpecList)
        {
          s.Value = GetText(int.Parse(s.Id));
        }
    }

    private string GetText(int _curNumber)
    {
      // Each lookup is keyed on this device and the given ordinal, for example DGP_id = 7 and
      // DGP_ZoneOrdinal = 2 for the second slot of device 7.
      Dictionary<string, int> keyValuePairs = new Dictionary<string, int>();
      keyValuePairs.Add("DGP_id", _DGPid);
      keyValuePairs.Add("DGP_ZoneOrdinal", _curNumber);
      DGPSensor dgp;

      // Picks a reader by device model and slot kind. For 1230, 1234, 1235 and 1238, any kind
      // other than fob reads from DGP_Zone.
      switch(_dgpType)
      {
        case DGPType.DGP1230:
        case DGPType.DGP1234:
          if (_dgpDeviceType != DGPDeviceType.DGPFob)
            dgp = new DgpSensorDialog(_failureLog, keyValuePairs, "DGP_Zone", _dbCommand, _typeBuilder, RefreshValues);
          else
            dgp = new DgpSensorControl(_failureLog, keyValuePairs, "DGP_Fob", _dbCommand, _typeBuilder, RefreshValues);
          return dgp.GetName();
        case DGPType.DGP1238:
          if (_dgpDeviceType != DGPDeviceType.DGPFob)
            dgp = new SensorSubtypeControl(_failureLog, keyValuePairs, "DGP_Zone", _dbCommand, _typeBuilder, RefreshValues);
          else
            dgp = new HexIdEntryForm(_failureLog, keyValuePairs, "DGP_Fob", _dbCommand, _typeBuilder, RefreshValues);
          return dgp.GetName();
        case DGPType.DGP1235:
          if (_dgpDeviceType != DGPDeviceType.DGPFob)
              dgp = new SensorSubtypeControl(_failureLog, keyValuePairs, "DGP_Zone", _dbCommand, _typeBuilder, RefreshValues);
          else
              dgp = new DgpSensorControl(_failureLog, keyValuePairs, "DGP_Fob", _dbCommand, _typeBuilder, RefreshValues);
          return dgp.GetName();
        // DGP1236 builds its text from objects that take the raw connection rather than the
        // command.
        case DGPType.DGP1236:
          if (_dgpDeviceType != DGPDeviceType.DGPFob)
            return new DefinitionEditorForm(_DGPid, _curNumber, _dbCommand.Connection, _typeBuilder, RefreshValues).BuildDescription();
          else
            return new DeviceKeyDialog(_DGPid, _curNumber, _dbCommand.Connection, _typeBuilder, RefreshValues).GetSummary();
        // The 125x and 1290 readers are disposed as soon as their text has been read.
        case DGPType.DGP125x:
          using(var entity = new ConfigurationEditorForm(_DGPid, _curNumber, _dbCommand.Connection, _typeBuilder))
          {
            return entity.GetNameText();
          }
        case DGPType.DGP1290:
           using(var entity = new DGPSensor_PID(_DGPid, _curNumber, "DGP_Zone", _dbCommand, _typeBuilder))
           {
             return entity.BuildDescription();
           }
        // A model not listed here shows an empty value.
        default:
          return String.Empty;
      }
    }
  }
}
