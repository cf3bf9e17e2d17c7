using Classic.Config;
using ZalvaRel.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Data.Common;

namespace Classic.ConfigurationControl.DGP
{
    public partial class DoorGroupItemEditor : System.Windows.Forms.Form
    {
        /// <summary>
        /// Database connection
        /// </summary>
        protected DbCommand mDBComm = null;

        /// <summary>
        /// Helper class that finds any class from any table.
        /// </summary>
        protected TypeMaker mTypeMaker = null;

        /// <summary>
        /// The timezone type, action or access timezone.
        /// </summary>
        protected Type mTimezoneType = null;

        /// <summary>
        /// The timezone name sub type.
        /// </summary>
        protected Type mActiveType = null;

        /// <summary>
        /// Panel id to filter search if needed.
        /// </summary>
        protected int mPanelID;

        /// <summary>
        /// The parent database id to save in the database.
        /// </summary>
        protected int mDoorGroup;

        /// <summary>
        /// Index of this item to save in the database.
        /// </summary>
        protected int mIndex;

        /// <summary>
        /// Indicates if the data is loadad from database or a new item.
        /// </summary>
        protected bool mIsLoaded;

        /// <summary>
        /// Database id of this item.
        /// </summary>
        protected int mID;
        /// <summary>
        /// This method will be called after the item has been saved or removed. 
        /// This is declared in the owner class.
        /// This could not be constructed in this class, since that would prevent creating the editor as 
        /// part of a resource or from a designer
        /// </summary>
        internal Action OnSaved;
        /// <summary>
        /// Name of the table in the database.
        /// </summary>
        internal string TableName;

        /// <summary>
        /// Query for the list items of timezone type 0. #0 is the panel id.
        /// </summary>
        internal string PanelDoorsQuery = StringTable.ni(-593025547);

        /// <summary>
        /// Query for the list items of timezone type 1. #0 is the panel id.
        /// </summary>
        internal string PanelReadersQuery = StringTable.ni(-593025745);

        /// <summary>
        /// Read database query for this item.
        /// #0 is the door group, #1 is the index, #2 is the table name.
        /// </summary>
        internal string LoadQuery = StringTable.ni(-593025700);

        /// <summary>
        /// Insert database query. #0 door group, #1 index, #2 time zone, #3 time zone type, #4 table name.
        /// </summary>
        internal string InsertQuery = StringTable.ni(-593020167);

        /// <summary>
        /// Update database query. #0 time zone, #1 time zone type, #2 item id, #3 table name.
        /// </summary>
        internal string UpdateQuery = StringTable.ni(-593020390);

        /// <summary>
        /// Remove item from database. #0 table name, #1 item id.
        /// </summary>
        internal string DeleteQuery = StringTable.ni(-593020332);

        /// <summary>
        /// The only empty construcot is for the windows designer.
        /// </summary>
        public DoorGroupItemEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does the parameter validating and assignment. The second method is the constructor that does the actual work 
        /// since the windows designer only allows empty constructors.
        /// </summary>
        /// <param name="dbComm">Database connection </param>
        /// <param name="typeMaker">Type finding utility class</param>
        /// <param name="panelID">Panel id to filter time zone types wiht a panel id</param>
        /// <param name="doorgroup">parent id</param>
        /// <param name="index">Index used when this class saves items.</param>
        /// <param name="svrFun">The callback function called after the item is saved or removed</param>
        /// <param name="grooupType">The class type that reads time zones.</param>
        /// <param name="tableName">The table name where this items is read or written.</param>
        public DoorGroupItemEditor(DbCommand dbComm, TypeMaker typeMaker, int panelID, int doorgroup,
                int index, Action svrFun, Type grooupType, string tableName)
        {
            // The designer-generated controls must exist before any field below is used by Load or
            // the save handlers.
            InitializeComponent();
            mDBComm = dbComm;
            mTypeMaker = typeMaker;
            // Starts null so LoadItem treats the item as a control timezone until
            // SelectTimeZoneClass assigns a sub type.
            mActiveType = null;
            mPanelID = panelID;
            mDoorGroup = doorgroup;
            mIndex = index;
            // Stays false until LoadItem finds a row, so Save inserts rather than updates by
            // default.
            mIsLoaded = false;
            OnSaved = svrFun;
            mTimezoneType = grooupType;
            TableName = tableName;
        }



        /// <summary>
        /// If no index found then this a new item, otherwise load data and select values.
        /// </summary>
        internal void LoadItem()
        {
            //Read data
            string readString = string.Format(LoadQuery, mDoorGroup, mIndex, TableName);
            // The query is built with string.Format, so the door group, index and table name are
            // placed into the text as they are.
            List<object[]> readValsList = DBMgr.GetArray(mDBComm, readString);
            if (readValsList.Count == 0)
            {
                // With no row, mID keeps its default and mIsLoaded stays false, so Save will
                // insert a new row.
                return;//new item created.
            }
            object[] readVals = readValsList[0];
            // Columns are read in the order id, timezone, timezone type; the casts throw if the
            // query returns other types.
            mID = (int)readVals[0];
            int readValsTimezone = (int)readVals[1];
            int readValsTimezoneType = (int)readVals[2];
            
            //Select values
            string tmpStr = Enum.GetName(mTimezoneType, readValsTimezoneType);
            // Setting SelectedItem raises SelectedIndexChanged, which rebuilds the list and may
            // set mActiveType before the check below.
            mTimezone.SelectedItem = Enum.Parse(mTimezoneType, tmpStr);
            if (mActiveType != null)
            {
                tmpStr = Enum.GetName(mActiveType, readValsTimezone);
                mActiveList.SelectedItem = Enum.Parse(mActiveType, tmpStr);
            }
            else
            {
                //this is a control timezone
                //select any time zone that has the type.
                mActiveList.DataSource = null;
                mActiveList.Items.Clear();
                // Only types 0 and 1 load doors or readers; any other type leaves the list empty
                // and nothing is selected.
                switch (readValsTimezoneType)
                {
                    case 0:
                        tmpStr = string.Format(PanelDoorsQuery, mPanelID);
                        FillActiveList(tmpStr);
                        break;

                    case 1:
                        tmpStr = string.Format(PanelReadersQuery, mPanelID);
                        FillActiveList(tmpStr);
                        break;
                }//switch

                // Matches the stored timezone against each entry's id; if none matches, no item is
                // selected.
                foreach (object item in mActiveList.Items)
                {
                    LabeledId tpItem = (LabeledId)item;
                    if (readValsTimezone == tpItem.GetId())
                    {
                        mActiveList.SelectedItem = item;
                        break;
                    }
                }

            }

            // Set only after a row was read, which makes Save update the existing row with mID.
            mIsLoaded = true;
        }

        /// <summary>
        /// Update dataase query. 
        /// </summary>
        /// <param name="timeZoneVal">The time zone value</param>
        internal void UpdateEntry(int timeZoneVal)
        {
            // The timezone type is recovered by parsing the selected enum name back to its integer
            // value.
            int timeZoneTypeVal = (int)Enum.Parse(mTimezoneType, mTimezone.SelectedItem.ToString());
            // Argument order must match the placeholders: #0 timezone, #1 type, #2 item id, #3
            // table name.
            string upString = string.Format(UpdateQuery, timeZoneVal, timeZoneTypeVal, mID, TableName);
            mDBComm.CommandText = upString;
            mDBComm.ExecuteNonQuery();    
        }

        /// <summary>
        /// Insert database query. 
        /// </summary>
        /// <param name="timeZoneVal">The time zone value</param>
        internal void InsertEntry(int timeZoneVal)
        {
            int timeZoneTypeVal = (int)Enum.Parse(mTimezoneType, mTimezone.SelectedItem.ToString());
            // Argument order must match the placeholders: #0 door group, #1 index, #2 timezone, #3
            // type, #4 table name.
            string insertString = string.Format(InsertQuery, this.mDoorGroup, this.mIndex,timeZoneVal,timeZoneTypeVal, TableName);
            mDBComm.CommandText = insertString;
            mDBComm.ExecuteNonQuery();
        }

        /// <summary>
        /// Adds the id and name pairs read with the query to the timezone list.
        /// </summary>
        /// <param name="readString"></param>
        internal void FillActiveList(string readString)
        {
            // Each row must hold an int id in column 0 and a label in column 1, otherwise the cast
            // or ToString throws.
            List<object[]> readValsList = (List<object[]>)DBMgr.GetArray(mDBComm, readString);
            foreach (object[] tps in readValsList)
            {
                LabeledId tpItem = new LabeledId((int)tps[0], tps[1].ToString());
                mActiveList.Items.Add(tpItem);
            }
        }
       
        /// <summary>
        /// Helper to find a specific time zones type. If the type is not found, null will return. 
        /// The caller must check for nulls.
        /// </summary>
        /// <param name="timezonetype">Time zone type value</param>
        /// <returns></returns>
        public static Type GetTimeZones(TypeMaker typeMaker, int timezonetype)
        {
            Type mActiveLocType = null;
            // Only values 2 to 9 map to a named sub type; 0, 1 and any other value return null.
            switch (timezonetype)
            {
                case 2:
                    mActiveLocType = typeMaker.GetDefType(StringTable.ni(-593019991));
                    break;
                case 3:
                    mActiveLocType = typeMaker.GetDefType(StringTable.ni(-593020001));
                    break;
                case 4:
                    mActiveLocType = typeMaker.GetDefType(StringTable.ni(-593020027));
                    break;
                case 5:
                    mActiveLocType = typeMaker.GetDefType(StringTable.ni(-593019936));
                    break;
                case 6:
                    mActiveLocType = typeMaker.GetDefType(StringTable.ni(-593019957));
                    break;
                case 7:
                    mActiveLocType = typeMaker.GetDefType(StringTable.ni(-593020106));
                    break;
                case 8:
                    mActiveLocType = typeMaker.GetDefType(StringTable.ni(-593020143));
                    break;
                case 9:
                    mActiveLocType = typeMaker.GetDefType(StringTable.ni(-593020036));
                    break;
                default:
                    return mActiveLocType;
            }//switch
            return mActiveLocType;
        }

        /// <summary>
        /// Initialize the various of classes used by the editor.
        /// </summary>
        private void DoorGroupItemEditor_Load(object sender, EventArgs e)
        {
            // mTimezoneType must be an enum type, and this binding selects the first value and
            // fires SelectTimeZoneClass.
            mTimezone.DataSource = mTimezoneType.GetEnumValues();
            // Forces index 0 so the sub list is filled before LoadItem replaces the selection with
            // the stored value.
            mTimezone.SelectedIndex = 0;    //mTimezone is now Actions or access types
            //in the normal mode where one needs to edit a value.
            LoadItem();
        }

        /// <summary>
        /// User changed the timezone class select a new class in the timeclass list widget.
        /// For the first two types a query will be issued to find the time zones,
        /// the other types list the values of their sub type.
        /// </summary>
        private void SelectTimeZoneClass(object sender, EventArgs e)
        {
            int timeZoneVal = (int)Enum.Parse(mTimezoneType, mTimezone.SelectedItem.ToString());
            // The DataSource must be cleared before Items.Clear, since a bound list cannot have
            // its items changed.
            mActiveList.DataSource = null;
            mActiveList.Items.Clear();
            // Reset so that types 0 and 1 use LabeledId entries and the save path reads ids rather
            // than enum names.
            mActiveType = null;
            string tmpStr;
            switch (timeZoneVal)
            {//select files depeding on type
                case 0:
                    tmpStr = string.Format(PanelDoorsQuery, mPanelID);
                    FillActiveList(tmpStr);
                    break;

                case 1:
                    tmpStr = string.Format(PanelReadersQuery, mPanelID);
                    FillActiveList(tmpStr);
                    break;

                default:    //these actions have subclasses
                    mActiveType = GetTimeZones(mTypeMaker, timeZoneVal);
                    break;
            }//switch

            if (mActiveType != null)
            {
                // The sub type's enum values replace the list, so the save path parses the
                // selected name back into an int.
                mActiveList.DataSource = mActiveType.GetEnumValues();
            }

        }

        /// <summary>
        /// User selected a timezone for the timeclass
        /// The selected name or list item is converted
        /// to a int value in insert or update query.
        /// </summary>
        private void SaveBt_Click(object sender, EventArgs e)
        {
            // -1 marks that nothing is selected; it triggers the warning instead of writing to the
            // database.
            int timeZoneVal = -1;
            if (mActiveType != null)
            {
                // Throws if no item is selected, since SelectedItem is then null.
                timeZoneVal = (int)Enum.Parse(mActiveType, mActiveList.SelectedItem.ToString());
            }
            else
            {
                LabeledId item = ((LabeledId)mActiveList.SelectedItem);
                if (item != null)
                {
                    timeZoneVal = item.GetId();
                }
            }

            if (timeZoneVal == -1)
            {
                MessageBox.Show(this, CultureResources.GetString(StringTable.ni(-593020069)), CultureResources.GetString(StringTable.ni(-593025273)), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A loaded item is updated by mID; a new item is inserted with the door group and
            // index.
            if(mIsLoaded)
            {
                //Upadte istead of an insert
                UpdateEntry(timeZoneVal);
            }
            else
            {
                InsertEntry(timeZoneVal);
            }
            if (OnSaved != null)
            {
                // Lets the owner refresh its view after the write.
                OnSaved();
            }
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK; //so we get closed.
        
        }

        /// <summary>
        /// Removes the item from the database and closes the editor.
        /// </summary>
        private void CancelBt_Click(object sender, EventArgs e)
        {

            //Item created, removes it.
            string cmdStr = string.Format(DeleteQuery, TableName, mID);
            // The delete uses the same command object, so its CommandText is overwritten.
            mDBComm.CommandText = cmdStr;
            mDBComm.ExecuteNonQuery();

            if (OnSaved != null)
            {
                OnSaved();
            }
            DialogResult = DialogResult.OK; //so we get closed.
        }


    }
}
