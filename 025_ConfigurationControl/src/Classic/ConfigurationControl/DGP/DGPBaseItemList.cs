/*
 * Shows a fixed number of numbered items of one device group in a property grid. The constructor
 * copies the item settings from DGPItemData. InitDataGrid builds one property per item from
 * generated tree nodes, fills each property's value from GetSensorName, and attaches table details
 * that the property bag carries as additional data. Subclasses can change captions and values by
 * overriding GetZoneCaption and GetSensorName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using Classic.Config;

namespace Classic.ConfigurationControl.DGP
{
    public class DGPBaseItemList : DetailPropGrid
    {
        protected string mTableName;
        protected int mDGPId;
        protected TTableData mExtraData;
        protected int mCount;
        protected int mStartingIndex;
        protected DGPDeviceType mDevType;
        protected string mTypeName;
        protected string mKeyFieldName;
        protected string mSelectedFieldName;
        protected string mSensorType;
        private PropBag m_PropertyBag;
        protected Type mDGPSensorType;
        private IContainer components;

        public DGPBaseItemList(IUdFailureLog failureLog, DGPItemData data, IDbCommand dbComm, XmlPropertyParser propParser, TypeMaker typeMaker, GetTextDelegate getTextDelegate, TypeEditorClass typeEditorsParam)
            : base(failureLog, dbComm, propParser, typeMaker, data.panelID, typeEditorsParam, getTextDelegate)
        {
            mDbComm = dbComm;
            mPropParser = propParser;
            mTypeMaker = typeMaker;
            panelId = data.panelID;
            mDGPId = data.DGPId;
            mTableName = data.tableName;
            mCount = data.itemsCount;
            mStartingIndex = data.startingIndex;
            mDevType = data.deviceType;
            mTypeName = data.typeName;
            mKeyFieldName = data.keyFieldName;
            mSelectedFieldName = data.selectedFieldName;
            mSensorType = data.sensorType;
            InitializeComponent();
        }

        /// <summary>
        /// The displayed number is offset by mStartingIndex: with i = 0 and a starting index of 1,
        /// the caption shows 1.
        /// </summary>
        protected virtual string GetZoneCaption(int i)
        {
            string resKeyCaption = String.Format("DGP_ITEM_CAPTION_{0}", mDevType);
            return String.Format(CultureResources.GetString("DGP_ITEM_CAPTION"), CultureResources.GetString(resKeyCaption), i + mStartingIndex);
        }

        /// <summary>
        /// Creates mCount nodes whose Id and Ord run from 1 to mCount regardless of mStartingIndex,
        /// which affects only captions. mExtraData is rebuilt on each call, with the group id as
        /// its single key value.
        /// </summary>
        protected virtual TreeNodeCollection GenerateTreeNodeCollection()
        {
            TreeNode rootItem = new TreeNode();
            mExtraData = new TTableData();
            mExtraData.keyValuesList = new List<long>();
            mExtraData.keyValuesList.Add(mDGPId);
            mExtraData.keyFieldName = mKeyFieldName;
            mExtraData.selectedFieldName = mSelectedFieldName;
            mExtraData.tableName = mTableName;
            for (int i = 0; i < mCount; i++)
            {
                TreeNode item = new TreeNode();
                TPropertyData pd = new TPropertyData();
                int index = i + 1;
                pd.Caption = GetZoneCaption(i);
                pd.Type = mTypeName;
                pd.Id = index.ToString();
                pd.Ord = index;
                pd.Editor = mTypeName;
                item.Tag = pd;
                rootItem.Nodes.Add(item);
            }
            return rootItem.Nodes;
        }

        /// <summary>
        /// Order matters. The bag exists only after PropertyCreator has run. The values are filled
        /// once here, and the same method is registered as the bag's callback for later refills.
        /// The extra data is attached last.
        /// </summary>
        public override void InitDataGrid()
        {
            base.InitDataGrid();
            PropBuilder.PropertyCreator(GenerateTreeNodeCollection(), null);
            m_PropertyBag = PropBuilder.GetPropertyBag();
            m_PropertyBag.mOnServiceFun = new Action(cntrls_BagReconfigured);
            mDGPSensorType = mTypeMaker.GetDefType(mSensorType);
            cntrls_BagReconfigured();
            m_PropertyBag.AdditionlData = mExtraData;
        }

        /// <summary>
        /// Parses each spec Id, so it relies on the numeric Ids set in GenerateTreeNodeCollection.
        /// </summary>
        void cntrls_BagReconfigured()
        {
            foreach (PropertySpec spec in m_PropertyBag.PropertySpecList)
            {
                spec.Value = GetSensorName(int.Parse(spec.Id));
            }
        }

        /// <summary>
        /// The default value is the item index itself, for example "3" for the third item.
        /// </summary>
        protected virtual string GetSensorName(int index)
        {
            return index.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
