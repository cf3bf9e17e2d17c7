/*
 * Shows a DGP's sensor slots as rows of a property grid, with each row's value being the name of
 * the sensor stored for that slot in the database. DGPUtils constructs the list with 32 zone or 16
 * fob slots and then calls InitDataGrid. InitDataGrid builds one tree node per slot, hands them to
 * the PropertyBuilder, fills every caption through RefreshOnSave and then attaches the key data.
 * RefreshOnSave is also passed to the property bag and to each sensor form, so captions are
 * re-read after edits. A copy and paste context menu keeps a copied fob sensor in the static
 * fobCash, which every instance shares, so it can be pasted into another slot or grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using IXRIREL.Config;
using IXRIREL.Utilities;



// ======================================================== NameSpace ========================================================
namespace IXRIREL.ConfigurationControl.DGP
{
// ======================================================== Class ========================================================
public class DGPItemList
{
DGPDeviceType mType;
int mDGPId;
int mItemsCount;
private readonly IUdFailureLog mFailureLog;
/// <summary>
/// Key data for the grid: DGP_ID is the key, SENSOR_ID is the selected field, and the table name is
/// set in CreateTreeNodes. Paste reads the target DGP id back from keyValuesList[0].
/// </summary>
TTableData mAdditionalData;
System.Type mType_FieldTypeAfterAssign;
PropBag mPropertyBag;
TypeMaker mTypeMaker;
IDbCommand mDbCommand;
int mPanelId;
PropertyBuilder mPropertyBuilder;
/// <summary>
/// Shared across all DGPItemList instances and null until the first fob copy, so a sensor copied in
/// one grid can be pasted into another.
/// </summary>
public static DGPSensor fobCash = null;
DGPType mDGPType;

/// <summary>
/// Construct DGP sensors.
/// </summary>
/// <param name="failureLog">Failure log.</param>
/// <param name="dgpType">DGP type.</param>
/// <param name="type">DGP device type.</param>
/// <param name="DGPid">DGP ID.</param>
/// <param name="itemsCount">Number of sensors.</param>
/// <param name="dbComm">DB communication.</param>
/// <param name="propParser">XML property parser.</param>
/// <param name="typeMaker">Type maker utility.</param>
/// <param name="panelId">Panel ID.</param>
/// <param name="typeEditorsParam">Type editors.</param>
public DGPItemList(IUdFailureLog failureLog, DGPType dgpType, DGPDeviceType type, int DGPid, int itemsCount, IDbCommand dbComm, 
    XmlPropertyParser propParser, TypeMaker typeMaker, int panelId, TypeEditorClass typeEditorsParam)
    {
    mFailureLog = failureLog;
    mType = type;
    mItemsCount = itemsCount;
    mDGPId = DGPid;
    mDbCommand = dbComm;
    mPanelId = panelId;
    mTypeMaker = typeMaker;
    mDGPType = dgpType;
    mPropertyBuilder = new PropertyBuilder(failureLog, propParser, typeMaker, dbComm, panelId, CultureResources.GetString, typeEditorsParam);
    }

/// <summary>
/// Get Property Builder.
/// </summary>
public PropertyBuilder PropBuilder
    {
    get
        {
        return mPropertyBuilder;
        }
    }

/// <summary>
/// Enable or disable the menu items after clicked the context menu
/// </summary>
public void ContextMenu_Popup(object sender, System.EventArgs e)
    {
    // The Tag of item 0 is the PropertyGrid set by CreateContextMenuForDGP1235. Copy is enabled
    // only when the selected row already shows a sensor name.
    ContextMenu menu = sender as ContextMenu;
    if (!(menu.MenuItems[0].Tag as PropertyGrid).SelectedGridItem.Value.ToString().Equals(string.Empty, System.StringComparison.InvariantCulture))
        {
        menu.MenuItems[0].Enabled = true;
        }
    else
        {
        menu.MenuItems[0].Enabled = false;
        }

    if (fobCash != null)
        {
        // For example, the label reads "<paste text>: <cached sensor name>", so the user sees what
        // will be pasted.
        menu.MenuItems[1].Text = string.Format("{0}: {1}", CultureResources.GetString("TXT_PASTE"), fobCash.GetName());
        menu.MenuItems[1].Enabled = true;
        }
    else
        {
        menu.MenuItems[1].Text = CultureResources.GetString("TXT_PASTE");
        menu.MenuItems[1].Enabled = false;
        }
    }
/// <summary>
/// Create context menu.
/// </summary>
public MenuItem[] CreateContextMenuForDGP1235(PropertyGrid propertyGrid)
    {
    // The order is fixed: ContextMenu_Popup treats index 0 as copy and index 1 as paste. Both
    // items carry the grid in Tag so the click handlers can find the selected row.
    MenuItem[] menuItems = new MenuItem[2];

    MenuItem miCopy = new MenuItem(CultureResources.GetString("TXT_COPY"), this.ContextMenu_Popup_CopyOnClick);
    miCopy.Tag = propertyGrid;
    menuItems[0] = miCopy;

    MenuItem miPaste = new MenuItem(CultureResources.GetString("TXT_PASTE"), this.ContextMenu_Popup_PasteOnClick);
    miPaste.Tag = propertyGrid;
    menuItems[1] = miPaste;

    propertyGrid.ContextMenu = new ContextMenu(menuItems);
    propertyGrid.ContextMenu.Popup += ContextMenu_Popup;

    return menuItems;
    }

// ---------------------------------------------------------------------------------------------------
        private void ContextMenu_Popup_CopyOnClick(object clickedItem, System.EventArgs e)
{
// Copying does nothing in zone lists. For fobs, the selected row's property id is the 1-based slot
// number set in CreateTreeNodes.
if (mType == DGPDeviceType.DGPFob)
    {
    MenuItem item = clickedItem as MenuItem;
    PropertyGrid itemGrid = item.Tag as PropertyGrid;

    int sensorId = System.Convert.ToInt32((itemGrid.SelectedGridItem.PropertyDescriptor as PropertySpecDescriptor).GetPropId);

    Dictionary<string, int> keyFields = new Dictionary<string, int>();
    keyFields.Add("DGP_ID", mDGPId);
    keyFields.Add("SENSOR_ID", sensorId);

    // DGPSensor's only constructor reads the row for these keys, so the cache holds the field
    // values as they were when copied.
    fobCash = new DgpSensorForm(mFailureLog, keyFields, "DGP_FOB_SENSOR_1230", mDbCommand, mTypeMaker, this.RefreshOnSave);
    }
}

// ---------------------------------------------------------------------------------------------------
        private void ContextMenu_Popup_PasteOnClick(object clickedItem, System.EventArgs e)
        {
if (DGPItemList.fobCash == null)
    {
    return;
    }

MenuItem item = clickedItem as MenuItem;
PropertyGrid itemGrid = item.Tag as PropertyGrid;
GridItem gridItem = itemGrid.SelectedGridItem;

// The DGP id comes from the grid's own property bag, which InitDataGrid filled with the owning DGP
// id.
int dgpId = System.Convert.ToInt32((gridItem.PropertyDescriptor as PropertySpecDescriptor).pBag.AdditionlData.keyValuesList[0]);
int sensorId = System.Convert.ToInt32((gridItem.PropertyDescriptor as PropertySpecDescriptor).GetPropId);

// check if there's no sensor with the same ID already
string msg = string.Empty;
// The paste is refused if the same sensor id and type exist on a different DGP.
// SensorAlreadyExists also returns true when its query throws, which blocks the paste too. The
// message shows the id through GetInvertedToGUI: for example, 0x12345 formats as "12345" and is
// reordered to "45231".
if (DGPItemList.fobCash.SensorAlreadyExists(DGPItemList.fobCash.SensorId.Value, DGPItemList.fobCash.SensorType.Value, dgpId))
    {
    msg = string.Format(CultureResources.GetString("TXT_SENSOR_EXISTS"), DGPSensor.GetInvertedToGUI(DGPItemList.fobCash.SensorId.Value));
    MessageBox.Show(owner: null, text: msg, caption: CultureResources.GetString("TXT_ERROR"), buttons: MessageBoxButtons.OK, icon: MessageBoxIcon.Hand);
    return;
    }

// if the grid contains any previously set values, check if the user really wants to overwrite them
if (!gridItem.Value.ToString().Equals(string.Empty, System.StringComparison.InvariantCulture))
    {
    msg = CultureResources.GetString("TXT_AT_COPY");
    if (MessageBox.Show(owner: null, text: msg, caption: CultureResources.GetString("TXT_WARNING"), buttons: MessageBoxButtons.OKCancel, icon: MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Cancel)
        {
        return;
        }

    // remove the old contents first
    msg = string.Format(@"DELETE FROM DGP_AT_MECH_LOCK_1235 WHERE DGP_ID = {0} AND SENSOR_ID = {1}", dgpId, sensorId);
	DBMgr.ModifyData(mDbCommand, msg);
    }

// copy the data from cash to DB
Dictionary<string, int> keyFields = new Dictionary<string, int>() { { "DGP_ID", dgpId }, { "SENSOR_ID", sensorId } };
DGPItemList.fobCash.SaveData(keyFields);
// Re-reads every caption from the database so the pasted sensor's name appears, then repaints the
// grid.
RefreshOnSave();

itemGrid.Invalidate();
itemGrid.Refresh();
}

// ---------------------------------------------------------------------------------------------------
TreeNodeCollection CreateTreeNodes()
{
// The root is only a container: the returned collection holds one child per slot, and each child
// carries its TPropertyData in Tag.
System.Windows.Forms.TreeNode root = new System.Windows.Forms.TreeNode();
// The key data is recreated on each call and kept in the field so InitDataGrid can attach it once
// the grid is filled.
mAdditionalData = new TTableData();
mAdditionalData.keyValuesList = new List<long>();
mAdditionalData.keyValuesList.Add(mDGPId);
mAdditionalData.keyFieldName = "DGP_ID";
mAdditionalData.selectedFieldName = "SENSOR_ID";
string editorType = null;

// Picks the sensor type enum and row editor from the DGP type and from zone versus fob. DGP1235
// and DGP1238 share the ATS types. Zone rows always use DGP_ZONE_SENSOR_1230 and fob rows always
// use DGP_FOB_SENSOR_1230. Any other DGP type leaves editorType null and tableName unset.
switch (mDGPType)
    {
    case DGPType.DGP1230:
    case DGPType.DGP1234:
        mType_FieldTypeAfterAssign = mTypeMaker.GetDefType("ELEVATOR_SENSOR_TYPES");
        if (mType == DGPDeviceType.DGPZone)
            {
            editorType = typeof(RecordPickerEditor).AssemblyQualifiedName;
            mAdditionalData.tableName = "DGP_ZONE_SENSOR_1230";
            }
        else
            {
            editorType = typeof(FieldValueEditor).AssemblyQualifiedName;
            mAdditionalData.tableName = "DGP_FOB_SENSOR_1230";
            }
        break;
    case DGPType.DGP1235:
        mType_FieldTypeAfterAssign = mTypeMaker.GetDefType("ATS_SENSOR_TYPES");
        if (mType == DGPDeviceType.DGPZone)
            {
            editorType = typeof(PropertyValueEditor).AssemblyQualifiedName;
            mAdditionalData.tableName = "DGP_ZONE_SENSOR_1230";
            }
        else
            {
            editorType = typeof(SensorValueEditor).AssemblyQualifiedName;
            mAdditionalData.tableName = "DGP_FOB_SENSOR_1230";
            }
        break;
    case DGPType.DGP1238:
        mType_FieldTypeAfterAssign = mTypeMaker.GetDefType("ATS_SENSOR_TYPES");
        if (mType == DGPDeviceType.DGPZone)
            {
            editorType = typeof(PropertyValueEditor).AssemblyQualifiedName;
            mAdditionalData.tableName = "DGP_ZONE_SENSOR_1230";
            }
        else
            {
            editorType = typeof(SensorFieldEditor).AssemblyQualifiedName;
            mAdditionalData.tableName = "DGP_FOB_SENSOR_1230";
            }
        break;
    }

// Slots are numbered from 1. For example, a fob list of 16 gets Ids "1" to "16". RefreshOnSave and
// the copy and paste handlers read this Id back as the sensor id.
for (int i = 0; i < mItemsCount; i++)
    {
    System.Windows.Forms.TreeNode node = new System.Windows.Forms.TreeNode();

    TPropertyData p = new TPropertyData();
    int cord = i + 1;
    p.Caption = GetItemCaption(mType, cord);
    p.Type = editorType;
    p.Id = cord.ToString();
    p.Ord = cord;
    p.Editor = editorType;
    node.Tag = p;
    root.Nodes.Add(node);
    }

return root.Nodes;
}

// ---------------------------------------------------------------------------------------------------
        private static string GetItemCaption(DGPDeviceType type, int cord)
{
// Zone and fob captions put the slot number into a localized pattern. Any other device type falls
// back to "<enum name> <number>".
switch (type)
    {
    case DGPDeviceType.DGPZone:
        return string.Format(LocalizedStrings.GetStringResource10(), cord);
    case DGPDeviceType.DGPFob:
        return string.Format(LocalizedStrings.GetStringResource8(), cord);
    default:
        return string.Format("{0} {1}", type, cord);
    }
}

/// <summary>
/// This function used by <see cref="DGPUtils"/> class to initialize the grid
/// </summary>
public void InitDataGrid()
{
// The order matters: the nodes must become property specs before the bag exists, and the captions
// must be filled before the key data is attached.
mPropertyBuilder.PropertyCreator(this.CreateTreeNodes(), null);
mPropertyBag = mPropertyBuilder.GetPropertyBag();
// Gives the property bag a way to trigger the same caption refresh after it saves a value.
mPropertyBag.mOnServiceFun = this.RefreshOnSave;
this.RefreshOnSave();
mPropertyBag.AdditionlData = mAdditionalData; // Must be AFTER the grid was filled

}

// ---------------------------------------------------------------------------------------------------
void RefreshOnSave()
{
// Each spec's Id is its slot number. One sensor object, and so one database read, is created per
// row on every refresh, which means 32 reads for a zone list.
foreach (PropertySpec item in mPropertyBag.PropertySpecList)
    {
    item.Value = this.GetCaption(int.Parse(item.Id));
    }
}

// ---------------------------------------------------------------------------------------------------
string GetCaption(int sensorId)
{
// GetCaption builds the same key pair used by copy and paste, with the slot number as SENSOR_ID.
Dictionary<string, int> keyFields = new Dictionary<string, int>();
keyFields.Add("DGP_ID", mDGPId);
keyFields.Add("SENSOR_ID", sensorId);

// Chooses the sensor class by DGP type and device type, and returns the empty string for any DGP
// type not listed. In the base class, GetName gives "<GUI id> <type name>" plus subclass details,
// or an empty string when the GUI id formats as empty. An empty name leaves the row blank and
// keeps copy disabled.
switch (mDGPType)
    {
    case DGPType.DGP1230:
    case DGPType.DGP1234:
        {
        DGPSensor dGPSensor;
        if (mType == DGPDeviceType.DGPFob)
            {
            dGPSensor = new SensorOutputForm(mFailureLog, keyFields, "DGP_FOB_SENSOR_1230", mDbCommand, mTypeMaker, this.RefreshOnSave);
            }
        else
            {
            dGPSensor = new SensorConfigForm(mFailureLog, keyFields, "DGP_ZONE_SENSOR_1230", mDbCommand, mTypeMaker, this.RefreshOnSave);
            }

        return dGPSensor.GetName();
        }
    case DGPType.DGP1238:
        {
        DGPSensor dGPSensor;
        if (mType == DGPDeviceType.DGPFob)
            {
            dGPSensor = new SensorIdDialog(mFailureLog, keyFields, "DGP_FOB_SENSOR_1230", mDbCommand, mTypeMaker, this.RefreshOnSave);
            }
        else
            {
            dGPSensor = new DgpSensorDialog(mFailureLog, keyFields, "DGP_ZONE_SENSOR_1230", mDbCommand, mTypeMaker, this.RefreshOnSave);
            }

        return dGPSensor.GetName();
        }
    case DGPType.DGP1235:
        {
        DGPSensor dGPSensor;
        if (mType == DGPDeviceType.DGPFob)
            {
            // DGP1235 fob rows use the same sensor class that copy stores in fobCash, so copied
            // and displayed names match.
            dGPSensor = new DgpSensorForm(mFailureLog, keyFields, "DGP_FOB_SENSOR_1230", mDbCommand, mTypeMaker, this.RefreshOnSave);
            }
        else
            {
            dGPSensor = new DgpSensorDialog(mFailureLog, keyFields, "DGP_ZONE_SENSOR_1230", mDbCommand, mTypeMaker, this.RefreshOnSave);
            }

        return dGPSensor.GetName();
        }
    default:
        return string.Empty;
    }
}
}
}
