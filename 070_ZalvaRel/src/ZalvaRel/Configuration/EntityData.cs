/*
 * Declares what a WinForms configuration screen offers the code that drives it, along with the
 * delegates, enums and small structs that code passes around. The view shows an entity tree and
 * property grids, and it reports selections and edits through events. Several of its methods have
 * the same signatures as delegates declared here, so they can be handed over as method groups.
 * Most enums give extra names to existing values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

namespace ZalvaRel.Configuration
{
  /// <summary>
  /// EntityTree and ImageList have only setters, so callers can assign them but cannot read them
  /// back through these members.
  /// </summary>
  public interface IConfigView
  {
    TreeNode[] EntityTree { set; }
    event TreeViewEventHandler AfterEntitySelect;

    void PropertyGridData(object data, bool focus);
    event PropertyValueChangedEventHandler DataGridValueChanged;
    event PropertyValueChangedEventHandler ExtraDetailsDataGridValueChanged;
    void RefreshPropertyEditor();
    System.Windows.Forms.ImageList ImageList { set; }
    System.Windows.Forms.ListBox DeviceListControl { get; }
    void SelectedDeviceCaptionChange(string caption);
    /// <summary>
    /// Matches AddPropertyEditorDelegate, so view.AddPropertyGridEditor can be passed where that
    /// delegate is wanted; RefreshPropertyGridEditor likewise matches
    /// RefreshPropertyEditorDelegate.
    /// </summary>
    PropertyGrid AddPropertyGridEditor(string id, PropertyBuilder propBuilder, string caption);
    void RefreshPropertyGridEditor(string id, PropertyBuilder propBuilder, string caption);
    void RemoveExtraPropertyGridEditors();
    TTreeDeviceData SelectedEntityData { get; }
    List<TTreeDeviceData> AllEntityData { get; }
    /// <summary>
    /// These return callbacks that take a string rather than being methods, so a caller can keep
    /// the Action and invoke it later.
    /// </summary>
    Action<string> SelectEntityData { get; }
    Action<string> SelectSettingData { get; }
    List<TreeNode> AllTreeNodeData { get; }
    /// <summary>
    /// Both tool-strip methods match ToolStripItemsDelagate.
    /// </summary>
    void AddToolStripItems(ToolStripItem[] items);
    void AddToolbarToPropertyGrid(ToolStripItem[] items);
    void OnConfigurationChanged(EventUdConfigurationChanged items);
    bool ShowApplicationMainScreen();
  }


  public delegate PropertyGrid AddPropertyEditorDelegate(string id, PropertyBuilder propBuilder, string caption);

  public delegate void RefreshPropertyEditorDelegate(string id, PropertyBuilder propBuilder, string caption);

  public delegate string GetTextDelegate(string textId);

  public delegate void AfterDBDataChanged(TTreeDeviceData nodeData, int deviceIndex, IDbCommand dbComm);

  public delegate string GetNewItemNameDelegate(DeviceLocation itemLocation, int itemIndex, string deviceType);
  public delegate bool IsItmeSynchronizedDelegate(int PanelId, string DevType, int Index, IDbCommand dbCommand);
  public delegate void ToolStripItemsDelagate(ToolStripItem[] items);

  /// <summary>
  /// Only three values exist: nrFirst 0, nrAtPos 1 and nrRange 2. Every alias equals one of them,
  /// so AddNewRecord == Single is true, and a switch cannot list two aliases of one value as
  /// separate cases.
  /// </summary>
  public enum ENewRec
  {
    nrFirst,
    nrAtPos,
    nrRange,
    // The names the families' editors use for the same three ways of adding.
    AddNextRecord = nrFirst,
    Auto = nrFirst,
    Single = nrAtPos,
    nrSingle = nrAtPos,
    Range = nrRange,
    nrEnumeration = nrRange,
    None = nrFirst,
    SINGLE = nrAtPos,
    FROMRANGE = nrRange,
    AddNewRecord = nrAtPos,
    AddRangeOfRecords = nrRange
  };
  /// <summary>
  /// rcOK is 4, so all five success aliases equal 4, while Undefined equals rcNotDef, which is 0.
  /// </summary>
  public enum ERangeChecking
  {
    rcNotDef,
    rcOutOf,
    rcInUse,
    rcIsFull,
    rcOK,
    // The names the families' editors use for the same results.
    EndOfItems = rcOK,
    Ok = rcOK,
    NoError = rcOK,
    Accepted = rcOK,
    InIntervalRange = rcOK,
    Undefined = rcNotDef
  };

  /// <summary>
  /// fromRange and toRange are plain ints, with no check that one lies below the other.
  /// </summary>
  public struct TAddType
  {
    public ENewRec addType;
    public int fromRange;
    public int toRange;
    public String fileName;
  }

  public delegate List<ReportItem> ExtraReportDelegate(string deviceType, int panelId,int deviceId, XmlPropertyParser propParser, TypeEditorClass typeEditors);

  public struct ReportItem
  {
    public int sortOrder;
    public string description;
    public string value;
    public bool propHeader;
    public bool hide;
  }

  /// <summary>
  /// The values run smaller 0, equal 1, grater 2, compare 3 and custom 4; each later name reuses
  /// one of these.
  /// </summary>
  public enum CompSign
  {
    smaller,
    equal,
    grater,
    compare,
    custom,
    // The names the families' validators use for the same relations.
    Less = smaller,
    Equal = equal,
    Greater = grater,
    More = grater,
    EqStr = compare,
    Pred = custom,
    EqualValue = compare,
    EqualText = compare,
    AllMatch = custom,
    GreaterThan = grater,
    LessThan = smaller,
    Text = compare,
    Format = custom
  };
  public enum PropertyType
  {
    propType,
    propMin,
    propMax,
    // The families' names: the type, and the input mask the type modifiers set through propMin.
    Type = propType,
    Mask = propMin,
    MASK = propMin,
    // The type name of 32-bit flag properties (EvteTix ConfigService).
    BIT_VECTOR_32 = 3
  };
  public enum SpecType
  {
    value,
    hide,
    // The families' names for the value.
    Value = value,
    Val = value,
    rdSpecValue = value,
    Property = value
  };

  /// <summary>
  /// Returns a BitVector32, so the result carries at most 32 bits.
  /// </summary>
  public delegate System.Collections.Specialized.BitVector32 OnAddNewLocationChanged(int iFrom, int iTo, int secondGroupStart);

  public struct ValidationRule
  {
    public String sql;
    public CompSign relation;
    /// <summary>
    /// Nullable, so a rule may carry no expected number.
    /// </summary>
    public Int32? result;
    public String text;
  }

  public struct TTableData
  {
    public string tableName;
    public string keyFieldName;
    public IList<Int64> keyValuesList;
    public string selectedFieldName;
  };

  public struct TWriteSQLData
  {
    public string editWriteSQL;
    public bool forEachSelected;
  };

  public struct TPair
  {
			public int first;
			public int second;
	};
}
