using Classic.Config;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using System;
using UdPluginApi.Utilities;

namespace Classic.ConfigurationControl
{  
    /// <summary>
    ///  The items list object, is an object that equalis a door group in the 
    /// controller. This object contains a tab frame that call this method.
    /// </summary>
    public partial class DGPItemList : DetailPropGrid
    {
        /// <summary>
        /// Type of Item, DoorGroup or ActionGroup.
        /// </summary>
        DGPDeviceType mType;

        /// <summary>
        /// Number of items e.g DGP_MAX_ACTION_GROUPS_ITEMS or DGP_MAX_DOOR_GROUPS_ITEMS
        /// </summary>
        int mListCount;

        /// <summary>
        /// Table data used in the database queries. Initalized when the tree nodes are built.
        /// </summary>
        TTableData mTableInstructions;

        /// <summary>
        /// Group in the sql table
        /// </summary>
        int mIndex;  

        /// <summary>
        /// Type specification for convert this expressions, valu to  type
        /// </summary>
        Type mEnumType;

        /// <summary>
        /// PropertyBag object contains a proprert PropertySpecCollection, which is simple a list.
        /// </summary>
        PropBag mPropertyBag;

        /// <summary>
        /// Util method to help findning classes by its interface e.g like a enum type with specific name in specific namespaces
        /// </summary>
        TypeMaker typeMaker;

        /// <summary>
        /// Owner class constructor, all dependecy parameters needs to be past into the constructor. 
        /// </summary>
        /// <param name="failureLog">Needed to access UD services.</param>
        /// <param name="dbComm">Database connection</param>
        /// <param name="propParser">Main xml document</param>
        /// <param name="typeMaker">Util class to access certain classes without using typeof(Config) e.g or.
        ///i.e typeof(TimeZoneAction_SpecClass)</param>
        /// <param name="panelId">The current controller panel id, used in quires since there is no mapping to configponent id.</param>
        /// <param name="typeEditorsParam">Property editors.</param>
        public DGPItemList(
            IUdFailureLog failureLog,
            DGPType dgpType, 
            DGPDeviceType type,
            int DGPid,
            int itemsCount, 
            IDbCommand dbComm, 
            XmlPropertyParser propParser, 
            TypeMaker typeMaker,
            int panelId,
            TypeEditorClass typeEditorsParam)
            : base(failureLog, dbComm, propParser, typeMaker, panelId, typeEditorsParam, GetDGPItemListItemText)
        {
            // Fields are set after InitializeComponent; the base constructor has already built the
            // property builder.
            InitializeComponent();
            // You need to specify which items in DGP it is, Action or access, what index (which access group) and how many items should it list
            mType = type;
            mListCount = itemsCount;
            // The group id becomes the key value in the table queries.
            mIndex = DGPid;
            mDbComm = dbComm;
            this.panelId = panelId;
            this.typeMaker = typeMaker;  
        }

        /// <summary>
        /// Text shown for an item in the grid view
        /// </summary>
        private static string GetDGPItemListItemText(string input)
        {
            return "Door Group Item " + input;
        }

        /// <summary>
        /// Initialize tree node items. Is used by UD(a TreeNodeCollection) to get the correct number of Groupitems supported.
        /// </summary>
        TreeNodeCollection GetDGPItemListItemText()
        {
            TreeNode result = new TreeNode();
            mTableInstructions = new TTableData();
            mTableInstructions.keyValuesList = new List<long>();
            mTableInstructions.keyValuesList.Add(mIndex);
            // Rows are selected by ID equal to the group id and Ord equal to the item number.
            mTableInstructions.keyFieldName = "ID";
            mTableInstructions.selectedFieldName = "Ord";
            TPropertyData pData;
            string type; //the type used by UD to create a widget control.
            if (mType == DGPDeviceType.DGPDoor)
            {//Fix all table names                
                type = typeof(WirelessSettingsEditor).AssemblyQualifiedName;
                mTableInstructions.tableName = "DHW_ACC_DOOR_GROUPS";    //used in database accesses queries.
            }
            else
            {
                type = typeof(ZoneNameEditor).AssemblyQualifiedName;
                mTableInstructions.tableName = "DHW_ACC_ACTION_GROUPS";
            }
            // Item numbers start at 1, so with a count of 8 the Ord values are 1 to 8.
            for (int i = 0; i < mListCount; i++)
            {
                TreeNode newChild = new TreeNode();
                pData = new TPropertyData();                
                int displayNumber= i + 1;
                // The resource key depends on the device type, for example DGP_ItemName_DoorGroup.
                string id = string.Format("DGP_ItemName_{0}", mType);
                pData.Caption = string.Format("{0} {1}", CultureResources.GetString(id), displayNumber);
                pData.Type = type;
                // Id holds the same 1-based number, which RefreshDgpPropertyValues parses back to
                // an int.
                pData.Id = displayNumber.ToString();
                pData.Ord = displayNumber;
                pData.Editor = type;
                newChild.Tag = pData;
                result.Nodes.Add(newChild);
            }
            return result.Nodes;
        }

        public override void InitDataGrid()
        {
            base.InitDataGrid();
            // Add the semi static list to the PropBag built in the class.

            mPropertyBag = PropBuilder.GetPropertyBag();
            // Building the nodes also sets mTableInstructions, which the queries and AdditionlData
            // below need.
            PropBuilder.PropertyCreator(GetDGPItemListItemText(), mPropertyBag);

            // The bag calls this back so the summaries are read again after a change.
            mPropertyBag.mOnServiceFun = new Action(RefreshDgpPropertyValues);

            mEnumType = typeMaker.GetDefType("DGP_ZONETYPES");
            
            // mEnumType must be set first, because the summaries use it.
            RefreshDgpPropertyValues();
            mPropertyBag.AdditionlData = mTableInstructions;
        }

        /// <summary>
        /// Get DGP values from the database and assign them to the object.
        /// </summary>
        void RefreshDgpPropertyValues()
        {
            // Each spec's Id must parse as an int, otherwise int.Parse throws.
            foreach (PropertySpec ps in mPropertyBag.PropertySpecList)
            {
                ps.Value = GetDGPItemListItemText(int.Parse(ps.Id));
            }
        }

        /// <summary>
        /// Database helper item that is call inside loops for each cell or tree node widget. This method figurs out if its a action
        /// or Access zone and depending on type build a readDB query depending on type and what type of data thats holde.
        /// </summary>
        string GetDGPItemListItemText(int peditemID)
        {
            var result = new List<object[]>(); //Data results from sql databse
            var readString = string.Empty;
            string dgpType;
            string zoneTypeAction;
            string zoneTypeActionDescription;
            if (mType == DGPDeviceType.DGPDoor)
            {
                readString = string.Format("select Timezone,TimezoneType,Ord from {0} where {1} = {2} and {3} = {4}",
                        mTableInstructions.tableName, mTableInstructions.keyFieldName,
                        mTableInstructions.keyValuesList[0].ToString(), mTableInstructions.selectedFieldName,
                        peditemID);                 
            }
            else
            {
                readString = string.Format("select Timezone,TimezoneType,Ord,TimezoneAction,TimezoneActionType " +
                        "from {0} where {1} = {2} and {3} = {4}", mTableInstructions.tableName,
                        mTableInstructions.keyFieldName, mTableInstructions.keyValuesList[0].ToString(),
                        mTableInstructions.selectedFieldName, peditemID);
            }
            // Only the first row is used; with no row an empty string is returned.
            result = DBMgr.GetArray(mDbComm, readString);
            string tmpStr = string.Empty;
            if (result.Count > 0)   //If there are any items, build propertyvalue
            {
                dgpType = string.Empty;
                
                if (mType == DGPDeviceType.DGPDoor)
                {
                    // Enum.GetName returns null for an unknown value, and the formatted text then
                    // shows nothing there.
                    dgpType = Enum.GetName(mEnumType, result[0][1]);//Zone type

                    Type timezoneType = typeMaker.GetDefType("Acc_TIMEZONES_TimeZoneTypes");
                    string timeZoneTypeDesc = Enum.GetName(timezoneType, result[0][1]);

                    return string.Format("{0}-{1}[Action={2}-{3}]", result[0][0], dgpType, CultureResources.GetString("Access"), timeZoneTypeDesc);
                }
                else
                {
                    // Every action group item gets the name of zone type value 15.
                    dgpType = Enum.GetName(mEnumType, 15);

                    zoneTypeAction = null;  //timezone action 
                    // Type value 2 is left out of the description, so the shorter format is used.
                    if ((int)result[0][1] != 2)
                    {
                        zoneTypeAction = Enum.GetName(typeMaker.GetDefType("ActionZones"), result[0][1]);
                    }
                    zoneTypeActionDescription = null;     
                    if ((int)result[0][3] != 2)
                    {
                        zoneTypeActionDescription = Enum.GetName(typeMaker.GetDefType("ActionZones"), result[0][3]);
                    }

                    // The four branches cover every combination of the two names being null.
                    if (zoneTypeAction != null && zoneTypeActionDescription != null)
                    {
                        return string.Format("{0}-{1}[Action={2}-{3}({4})]",
                            result[0][0], dgpType, zoneTypeAction, result[0][2], zoneTypeActionDescription, result[0][4]);
                    }
                    else if (zoneTypeAction == null && zoneTypeActionDescription == null)
                    {
                        return string.Format("{0}-{1}", result[0][0], dgpType);
                    }
                    else if (zoneTypeAction != null && zoneTypeActionDescription == null)
                    {
                        return string.Format("{0}-{1}[Action={2}-{3}]", result[0][0], dgpType, zoneTypeAction, result[0][2]);
                    }
                    else if (zoneTypeAction == null && zoneTypeActionDescription != null)
                    {
                        return string.Format("{0}-{1}[Action={2}-{3}]", result[0][0], dgpType, zoneTypeActionDescription,
                            result[0][4]);
                    }
                }
            }
            return tmpStr;
        }
    }
}
