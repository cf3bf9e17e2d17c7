/*
 * Describes one kind of device shown in a tree: the table that holds its rows and the fields that
 * give its panel, key and index, all fixed at construction. The other details are public to read
 * but set only through internal setters, so only this assembly can fill them in: item and parent
 * ids, caption, description field, enum type name, context menu entries, extra grid data, the
 * bulk-edit flag and the record types for adding and deleting connected records. PanelId is the
 * one value any caller may change.
 */
using System;
using System.Collections.Generic;

namespace ZalvaRel.Configuration
{
	public class TTreeDeviceData
	{
		private readonly string devType;

		private readonly string tableName;

		private readonly string panelField;

		private readonly string keyField;

		private readonly string indexField;

		private Int32 panelId;

		private Int32 itemId;

		private String caption;

		private String descrField;

		private String enumTypeName;

		/// <summary>
		/// ContextMenuList hands out this array itself, so a caller that changes its elements
		/// changes what this object reports.
		/// </summary>
		private ContextMenuDescriptor[] contextMenuList;

		/// <summary>
		/// Kept as the very sequence given to SetExtraGridData; if that sequence is lazy, each
		/// enumeration of ExtraGridData runs it again.
		/// </summary>
		private IEnumerable<AdditionalGridData> extraGridData;

		private Boolean bulkEditPossible;

		/// <summary>
		/// Stays 0 until SetParentItemId runs, so a parent id of 0 reads the same as one that was
		/// never set.
		/// </summary>
		private Int32 parentItemId;

		private String addConnectedRecordType;

		private String deleteConnectedRecordType;

		/// <summary>
		/// Stores the five names as given, with no null or empty checks; every other member keeps
		/// its default (0, false or null) until its setter runs.
		/// </summary>
		public TTreeDeviceData(String devType, String tableName, String panelField, String keyField, String indexField)
		{
			this.devType = devType;
			this.tableName = tableName;
			this.panelField = panelField;
			this.keyField = keyField;
			this.indexField = indexField;
		}

		public String DevType
		{
			get { return this.devType; }
		}

		public String TableName
		{
			get { return this.tableName; }
		}

		public String PanelField
		{
			get { return this.panelField; }
		}

		public String KeyField
		{
			get { return this.keyField; }
		}

		public String IndexField
		{
			get { return this.indexField; }
		}

		public Int32 PanelId
		{
			get { return this.panelId; }
			set { this.panelId = value; }
		}

		public Int32 ItemId
		{
			get { return this.itemId; }
		}

		internal void SetItemId(Int32 value) { this.itemId = value; }

		public String Caption
		{
			get { return this.caption; }
		}

		internal void SetCaption(String value) { this.caption = value; }

		public String DescrField
		{
			get { return this.descrField; }
		}

		internal void SetDescrField(string value) { this.descrField = value; }

		public String EnumTypeName
		{
			get { return this.enumTypeName; }
		}

		internal void SetEnumTypeName(String value) { this.enumTypeName = value; }

		public ContextMenuDescriptor[] ContextMenuList
		{
			get { return this.contextMenuList; }
		}

		internal void SetContextMenuList(ContextMenuDescriptor[] value) { this.contextMenuList = value; }

		public IEnumerable<AdditionalGridData> ExtraGridData
		{
			get { return this.extraGridData; }
		}

		internal void SetExtraGridData(IEnumerable<AdditionalGridData> value) { this.extraGridData = value; }

		public Boolean BulkEditPossible
		{
			get { return this.bulkEditPossible; }
		}

		internal void SetBulkEditPossible(Boolean value) { this.bulkEditPossible = value; }

		public Int32 ParentItemId
		{
			get { return this.parentItemId; }
		}

		internal void SetParentItemId(Int32 value) { this.parentItemId = value; }

		public String AddConnectedRecordType
		{
			get { return this.addConnectedRecordType; }
		}

		internal void SetAddConnectedRecordType(String value) { this.addConnectedRecordType = value; }

		public String DeleteConnectedRecordType
		{
			get { return this.deleteConnectedRecordType; }
		}

		internal void SetDeleteConnectedRecordType(String value) { this.deleteConnectedRecordType = value; }
	}
}
