/*
 * Supports custom reports with several independent pieces. Report columns decide for each device
 * template whether they apply and whether they may be exported. A type converter orders property
 * entries by column index, and a dialog lets the user name a device template and pick and order
 * its devices. A reflection-based factory builds objects from service lookups, and a comparer
 * merges two report XML files into one diffgram. Inside the comparer, the two readers and the
 * writer are shared by every method, and each step leaves the readers just past what it consumed,
 * which the next step relies on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using ZalvaRel;
using ZalvaRel.CustomReports;
using ZalvaRel.Properties;
using ZalvaRel.Templates;

/// <summary>
/// The base of all report columns: a description, the device templates it applies to
/// and whether it holds sensitive data.
/// </summary>
internal abstract class ColumnBase
{
    /// <summary>
    /// Null means the column applies to every device template; see Contains.
    /// </summary>
    private readonly IntegerIterator _deviceTemplateIds;
    private readonly bool _sensitiveData;
    private readonly string _description;

    /// <summary>
    /// Writes the value found at field index ordinal of the data reader's current row.
    /// </summary>
    internal abstract void WriteXml(IDataReader dataReader, XmlWriter writer, int ordinal);

    /// <summary>
    /// Returns the value parsed from the reader's current content; NameColumn, for example, returns
    /// DBNull.Value for empty text.
    /// </summary>
    internal abstract object ReadXml(XmlReader reader);

    protected ColumnBase(string description, IntegerIterator deviceTemplateIds, bool sensitiveData)
    {
        _description = description;
        _deviceTemplateIds = deviceTemplateIds;
        _sensitiveData = sensitiveData;
    }

    internal string ColumnName() => _description;

    /// <summary>
    /// Returns true when the column may be exported: the template options leave
    /// DisableExportSensitiveData unset, or the column is not marked sensitive. Only a sensitive
    /// column under a template that disables sensitive export gives false.
    /// </summary>
    internal bool SensitiveData(UdDeviceTemplateOptions deviceTemplateOptions)
    {
        return (deviceTemplateOptions & UdDeviceTemplateOptions.DisableExportSensitiveData) == 0 || !_sensitiveData;
    }

    /// <summary>
    /// A column built without a template list matches every id; otherwise only ids in the iterator
    /// match.
    /// </summary>
    internal bool Contains(int deviceTemplateId)
    {
        return _deviceTemplateIds == null || _deviceTemplateIds.Contains(deviceTemplateId);
    }

    /// <summary>
    /// The base supplies no table definition; subclasses may override this to return one.
    /// </summary>
    internal virtual TableDefinition GetValueType()
    {
        return null;
    }
}

/// <summary>
/// A converter that sorts property descriptors by their column index attributes, then by name.
/// </summary>
internal sealed class PropBagConverter : ExpandableObjectConverter, IComparer<KeyValuePair<int, string>>
{
    /// <summary>
    /// Returning true tells designers such as the property grid to call GetProperties for child
    /// entries.
    /// </summary>
    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
        var propertyDescriptors = TypeDescriptor.GetProperties(value, attributes);
        var sorted = new List<KeyValuePair<int, string>>();
        foreach (PropertyDescriptor propertyDescriptor in propertyDescriptors)
        {
            var columnIndex = propertyDescriptor.Attributes[typeof(ColumnIndexAttribute)] as ColumnIndexAttribute;
            // Properties without a ColumnIndexAttribute get order 0, so they sort before any
            // property with a positive index and are ordered by name among themselves.
            var order = columnIndex?.GetIndex() ?? 0;
            sorted.Add(new KeyValuePair<int, string>(order, propertyDescriptor.Name));
        }
        // Example: A with index 2, B with none and C with index 1 give the keys (2,A), (0,B) and
        // (1,C). These sort to B, C, A.
        sorted.Sort(this);
        // Sort with a name array returns a new collection with the named properties first, in that
        // order; since every name is listed, the whole collection follows the sorted order.
        return propertyDescriptors.Sort(sorted.Select(pair => pair.Value).ToArray());
    }

    int IComparer<KeyValuePair<int, string>>.Compare(KeyValuePair<int, string> x, KeyValuePair<int, string> y)
    {
        // Compares the index first; equal indexes fall back to a culture-sensitive name comparison
        // through string.Compare.
        return x.Key != y.Key ? x.Key.CompareTo(y.Key) : string.Compare(x.Value, y.Value);
    }
}

/// <summary>
/// A reader for reading data that is gziped
/// </summary>
internal sealed class GZipReader : System.IO.Compression.GZipStream
{
    /// <summary>
    /// The resource name is "ZalvaRel.Resources." plus the path with backslashes turned into
    /// dots, plus ".gz". For example, "a\b" becomes "ZalvaRel.Resources.a.b.gz".
    /// </summary>
    public GZipReader(string embeddedResource) : base(typeof(GZipReader).Assembly.GetManifestResourceStream("ZalvaRel.Resources." + embeddedResource.Replace('\\', '.') + ".gz"),
                    System.IO.Compression.CompressionMode.Decompress)
    { }
}

/// <summary>
/// A dialog where the user names a device template and checks and orders the device names it uses.
/// Apply closes it with DialogResult.OK and Cancel closes it with DialogResult.Cancel.
/// </summary>
internal sealed class ReportOptionsControl : Form
{
    internal ReportOptionsControl(IUdCustomReportsProvider provider, XPathNavigator deviceNames)
    {
        // The provider must be stored before FilterDeviceNames runs, because that method formats
        // each description through it.
        _provider = provider;
        // Creates the list view and the buttons that the following calls fill and enable.
        InitializeComponent();
        FilterDeviceNames(deviceNames);
        // Adjust the width for description after the control has been constructed
        HandleCreated += DeviceNameColumn_HandleCreated;
        AdjustButtonStates();
        // The check handler is attached only after the initial fill and the first button update.
        _deviceNamesListView.ItemChecked += OnDeviceTemplateCheckedItemChanged;
    }

    private readonly IUdCustomReportsProvider _provider;

    internal string DeviceTemplateName
    {
        get { return _deviceTemplateNameTextBox.Text; }
        // Setting the name from code locks the text box, so the user can then only choose and
        // order devices.
        set { _deviceTemplateNameTextBox.Text = value; _deviceTemplateNameTextBox.ReadOnly = true; }
    }

    /// <summary>
    /// Reading returns the keys of the checked items; writing checks the given keys and moves them
    /// to the top.
    /// </summary>
    internal string[] DeviceNames
    {
        set { BuildDeviceNameList(value); }
        get { return GetCheckedNames(); }
    }

    private string[] GetCheckedNames()
    {
        var result = new List<string>();
        // Each item's Name is its raw device name value, not the formatted description it
        // displays.
        foreach (ListViewItem item in _deviceNamesListView.CheckedItems)
            result.Add(item.Name);
        return result.ToArray();
    }

    void BuildDeviceNameList(string[] deviceNames)
    {
        try
        {
            // Detaching the check handler avoids a button update for every item; the finally block
            // reattaches it and updates once.
            _deviceNamesListView.ItemChecked -= OnDeviceTemplateCheckedItemChanged;
            _deviceNamesListView.BeginUpdate();
            // Clears earlier choices so that only the given names end up checked.
            foreach (ListViewItem item in _deviceNamesListView.Items)
            {
                item.Checked = false;
            }
            var items = _deviceNamesListView.Items;
            var nextIndex = 0;
            // Each found name moves to the next slot at the top and is checked, so the given order
            // becomes the head of the list. Example: with the list a, b, c, d and the names c, a,
            // c moves to index 0 (c, a, b, d). Then a moves to index 1, leaving c, a, b, d with c
            // and a checked.
            foreach (var name in deviceNames)
            {
                var indices = items.Find(name, false);
                // Names that match no item are skipped, as is any key matching more than one item.
                if (indices.Length != 1) continue;
                var item = indices[0];
                var index = item.Index;
                // The item is removed before it is reinserted, so it appears only once in the
                // list.
                items.RemoveAt(index);
                items.Insert(nextIndex++, item);
                item.Checked = true;
            }
        }
        finally
        {
            _deviceNamesListView.EndUpdate();
            _deviceNamesListView.ItemChecked += OnDeviceTemplateCheckedItemChanged;
            AdjustButtonStates();
        }
    }

    private void AdjustButtonStates()
    {
        var numberOfItemsChecked = 0;
        try
        {
            numberOfItemsChecked = _deviceNamesListView.CheckedItems.Count;
        }
        catch (Exception)
        {
            // Just in case the CheckedItems property is messed up, ignore it
            numberOfItemsChecked = 0;
        }

        var selectedItems = _deviceNamesListView.SelectedItems;
        // MultiSelect is off, so the move buttons act only when exactly one item is selected.
        var selectedItem = selectedItems.Count == 1 ? selectedItems[0] : null;
        // Apply needs at least one checked device and a non-empty template name; the text box's
        // TextChanged is wired to this update, so typing a name can enable it.
        _applyButton.Enabled = numberOfItemsChecked > 0 && !string.IsNullOrEmpty(DeviceTemplateName);
        _deselectAllButton.Enabled = numberOfItemsChecked > 0;
        _selectAllButton.Enabled = numberOfItemsChecked < _deviceNamesListView.Items.Count;
        // Up is disabled on the first row and down on the last, which keeps InsertListViewItem's
        // target index inside the list.
        _moveUpButton.Enabled = selectedItem != null && selectedItem.Index > 0;
        _moveDownButton.Enabled = selectedItem != null && selectedItem.Index < (_deviceNamesListView.Items.Count - 1);
    }

    /// <summary>
    /// Adds one unchecked item for each distinct deviceName under the deviceTemplate root. The raw
    /// value is the key and the provider's formatted description is the text. A repeated value is
    /// ignored, which keeps keys unique for the Find in BuildDeviceNameList.
    /// </summary>
    private void FilterDeviceNames(XPathNavigator deviceNames)
    {
        try
        {
            _deviceNamesListView.BeginUpdate();
            foreach (XPathNavigator device in deviceNames.Select("/deviceTemplate/deviceName"))
            {
                var value = device.Value;
                var description = _provider.FormatDescription(value);
                if (_deviceNamesListView.Items.IndexOfKey(value) == -1)
                {
                    var item = _deviceNamesListView.Items.Add(value, description, null);
                    item.Name = value; // Setting the name is important when re-ordering items
                }
            }
        }
        finally
        {
            _deviceNamesListView.EndUpdate();
        }
    }

    void InsertListViewItem(ListViewItem item, int direction)
    {
        try
        {
            _deviceNamesListView.BeginUpdate();
            // The direction is either -1 for up, and +1 for down. Since for an insert the two indices need to be the same,
            // we can compute the insert index this way:
            var insertIndex = item.Index + direction;
            // Example: moving down from index 3 targets 4; after the removal, the item that was at
            // 4 sits at 3, so the insert puts the moved item just after it. Moving up from 3
            // inserts at 2, before the item that was at 2.
            _deviceNamesListView.Items.RemoveAt(item.Index);
            _deviceNamesListView.Items.Insert(insertIndex, item);
            // Scrolls so the moved item stays in view when it crosses the visible edge.
            _deviceNamesListView.EnsureVisible(item.Index);
        }
        finally
        {
            _deviceNamesListView.EndUpdate();
        }
    }

    /// <summary>
    /// Checks or unchecks every item while the check handler is detached; callers update the
    /// buttons once afterwards.
    /// </summary>
    void SetDeviceTemplateChecked(bool check)
    {
        try
        {
            _deviceNamesListView.ItemChecked -= OnDeviceTemplateCheckedItemChanged;
            _deviceNamesListView.BeginUpdate();
            foreach (ListViewItem item in _deviceNamesListView.Items)
            {
                item.Checked = check;
            }
        }
        finally
        {
            _deviceNamesListView.EndUpdate();
            _deviceNamesListView.ItemChecked += OnDeviceTemplateCheckedItemChanged;
        }
    }

    private void OnDeviceTemplateCheckedItemChanged(object sender, ItemCheckedEventArgs e)
    {
        // Handles item checked state changed.
        AdjustButtonStates();
    }

    /// <summary>
    /// Wired to both the list's selection change and the template name's text change.
    /// </summary>
    private void OnDeviceTemplateSelectedIndexChanged(object sender, EventArgs e)
    {
        AdjustButtonStates();
    }

    private void OnMoveUpButtonClick(object sender, EventArgs e)
    {
        // The move buttons are enabled only with exactly one selected item, so index 0 exists
        // here.
        InsertListViewItem(_deviceNamesListView.SelectedItems[0], -1);
        AdjustButtonStates();
    }

    private void OnMoveDownButtonClick(object sender, EventArgs e)
    {
        InsertListViewItem(_deviceNamesListView.SelectedItems[0], +1);
        AdjustButtonStates();
    }

    private void OnSelectAllButtonClick(object sender, EventArgs e)
    {
        SetDeviceTemplateChecked(true);
        AdjustButtonStates();
    }

    private void OnDeselectAllButtonClick(object sender, EventArgs e)
    {
        SetDeviceTemplateChecked(false);
        AdjustButtonStates();
    }

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportOptionsControl));
        this._deviceTemplateNameLabel = new System.Windows.Forms.Label();
        this._deviceTemplateNameTextBox = new System.Windows.Forms.TextBox();
        this._devicesLabel = new System.Windows.Forms.Label();
        this._deviceNamesListView = new System.Windows.Forms.ListView();
        this._deviceNameColumnHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
        this._controlGroupBox = new System.Windows.Forms.GroupBox();
        this._applyButton = new System.Windows.Forms.Button();
        this._cancelButton = new System.Windows.Forms.Button();
        this._moveUpButton = new System.Windows.Forms.Button();
        this._moveDownButton = new System.Windows.Forms.Button();
        this._selectAllButton = new System.Windows.Forms.Button();
        this._deselectAllButton = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // _deviceTemplateNameLabel
        // 
        resources.ApplyResources(this._deviceTemplateNameLabel, "_deviceTemplateNameLabel");
        this._deviceTemplateNameLabel.AutoEllipsis = true;
        this._deviceTemplateNameLabel.Name = "_deviceTemplateNameLabel";
        // 
        // _deviceTemplateNameTextBox
        // 
        resources.ApplyResources(this._deviceTemplateNameTextBox, "_deviceTemplateNameTextBox");
        this._deviceTemplateNameTextBox.Name = "_deviceTemplateNameTextBox";
        this._deviceTemplateNameTextBox.TextChanged += new System.EventHandler(this.OnDeviceTemplateSelectedIndexChanged);
        // 
        // _devicesLabel
        // 
        resources.ApplyResources(this._devicesLabel, "_devicesLabel");
        this._devicesLabel.AutoEllipsis = true;
        this._devicesLabel.Name = "_devicesLabel";
        // 
        // _deviceNamesListView
        // 
        resources.ApplyResources(this._deviceNamesListView, "_deviceNamesListView");
        this._deviceNamesListView.CheckBoxes = true;
        this._deviceNamesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this._deviceNameColumnHeader});
        this._deviceNamesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this._deviceNamesListView.HideSelection = false;
        this._deviceNamesListView.MultiSelect = false;
        this._deviceNamesListView.Name = "_deviceNamesListView";
        this._deviceNamesListView.ShowGroups = false;
        this._deviceNamesListView.UseCompatibleStateImageBehavior = false;
        this._deviceNamesListView.View = System.Windows.Forms.View.Details;
        this._deviceNamesListView.SelectedIndexChanged += new System.EventHandler(this.OnDeviceTemplateSelectedIndexChanged);
        // 
        // _deviceNameColumnHeader
        // 
        resources.ApplyResources(this._deviceNameColumnHeader, "_deviceNameColumnHeader");
        // 
        // _controlGroupBox
        // 
        resources.ApplyResources(this._controlGroupBox, "_controlGroupBox");
        this._controlGroupBox.Name = "_controlGroupBox";
        this._controlGroupBox.TabStop = false;
        // 
        // _applyButton
        // 
        resources.ApplyResources(this._applyButton, "_applyButton");
        this._applyButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this._applyButton.Name = "_applyButton";
        this._applyButton.UseVisualStyleBackColor = true;
        // 
        // _cancelButton
        // 
        resources.ApplyResources(this._cancelButton, "_cancelButton");
        this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this._cancelButton.Name = "_cancelButton";
        this._cancelButton.UseVisualStyleBackColor = true;
        // 
        // _moveUpButton
        // 
        resources.ApplyResources(this._moveUpButton, "_moveUpButton");
        this._moveUpButton.Name = "_moveUpButton";
        this._moveUpButton.UseVisualStyleBackColor = true;
        this._moveUpButton.Click += new System.EventHandler(this.OnMoveUpButtonClick);
        // 
        // _moveDownButton
        // 
        resources.ApplyResources(this._moveDownButton, "_moveDownButton");
        this._moveDownButton.Name = "_moveDownButton";
        this._moveDownButton.UseVisualStyleBackColor = true;
        this._moveDownButton.Click += new System.EventHandler(this.OnMoveDownButtonClick);
        // 
        // _selectAllButton
        // 
        resources.ApplyResources(this._selectAllButton, "_selectAllButton");
        this._selectAllButton.Name = "_selectAllButton";
        this._selectAllButton.UseVisualStyleBackColor = true;
        this._selectAllButton.Click += new System.EventHandler(this.OnSelectAllButtonClick);
        // 
        // _deselectAllButton
        // 
        resources.ApplyResources(this._deselectAllButton, "_deselectAllButton");
        this._deselectAllButton.Name = "_deselectAllButton";
        this._deselectAllButton.UseVisualStyleBackColor = true;
        this._deselectAllButton.Click += new System.EventHandler(this.OnDeselectAllButtonClick);
        // 
        // ReportOptionsControl
        // 
        this.AcceptButton = this._applyButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this._cancelButton;
        this.Controls.Add(this._deselectAllButton);
        this.Controls.Add(this._selectAllButton);
        this.Controls.Add(this._moveDownButton);
        this.Controls.Add(this._moveUpButton);
        this.Controls.Add(this._cancelButton);
        this.Controls.Add(this._applyButton);
        this.Controls.Add(this._controlGroupBox);
        this.Controls.Add(this._deviceNamesListView);
        this.Controls.Add(this._devicesLabel);
        this.Controls.Add(this._deviceTemplateNameTextBox);
        this.Controls.Add(this._deviceTemplateNameLabel);
        this.MinimizeBox = false;
        this.Name = "ReportOptionsControl";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    /// <summary>
    /// Sizes the single column to its widest entry once the form's handle exists.
    /// </summary>
    private void DeviceNameColumn_HandleCreated(object sender, EventArgs e)
    {
        _deviceNameColumnHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
    }

    private System.Windows.Forms.Label _deviceTemplateNameLabel;
    private System.Windows.Forms.TextBox _deviceTemplateNameTextBox;
    private System.Windows.Forms.Label _devicesLabel;
    private System.Windows.Forms.ListView _deviceNamesListView;
    private System.Windows.Forms.GroupBox _controlGroupBox;
    private System.Windows.Forms.Button _applyButton;
    private System.Windows.Forms.Button _cancelButton;
    private System.Windows.Forms.ColumnHeader _deviceNameColumnHeader;
    private System.Windows.Forms.Button _moveUpButton;
    private System.Windows.Forms.Button _moveDownButton;
    private System.Windows.Forms.Button _selectAllButton;
    private System.Windows.Forms.Button _deselectAllButton;
    #endregion
}

/// <summary>
/// Creates an instance of a type by invoking the constructor that matches the given arguments.
/// An argument may be a service type, an optional service type, a nested service lookup,
/// a factory delegate taking the service provider, or a plain value.
/// </summary>
internal sealed class ServiceFactory<T> : IServiceFactory
{
    /// <summary>
    /// Chosen once, in the constructor, from the types the argument specs stand for.
    /// </summary>
    private readonly ConstructorInfo _constructor;
    /// <summary>
    /// A copy of the caller's array, so later changes to that array do not affect this factory;
    /// each spec is resolved again on every CreateService call.
    /// </summary>
    private readonly object[] _arguments;

    internal ServiceFactory(Type type, params object[] arguments)
    {
        // Rejects a type that could not be returned as T before any constructor lookup.
        if (!typeof(T).IsAssignableFrom(type))
            throw new ArgumentException("The type " + type.Name + " cannot be assigned to " + typeof(T).Name);
        var argumentTypes = arguments.Select(argument => GetArgumentType(argument)).ToArray();
        // Non-public instance constructors are searched as well as public ones.
        _constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, argumentTypes, null);
        if (_constructor == null)
            throw new NotSupportedException("The type " + type.Name + " has no constructor taking " + string.Join(", ", argumentTypes.Select(argumentType => "'" + argumentType.Name + "'")));
        _arguments = (object[])arguments.Clone();
    }

    object IServiceFactory.CreateService(IServiceProvider provider)
    {
        // Every call creates a new instance, resolving each spec against the given provider in
        // parameter order.
        return _constructor.Invoke(_arguments.Select(argument => ResolveArgument(provider, argument)).ToArray());
    }

    /// <summary>
    /// The checks run in this order, so a Type value always means a required service and cannot be
    /// passed as a plain argument. Example: typeof(ILog), Tuple.Create(typeof(ICache)) and 5 select
    /// a constructor taking (ILog, ICache, int).
    /// </summary>
    private static Type GetArgumentType(object argument)
    {
        if (argument is Type serviceType)
            return serviceType;
        if (argument is Tuple<Type> optionalService)
            return optionalService.Item1;
        // A pair counts as a nested lookup only when its first type is an IServiceProvider type;
        // otherwise it falls through and is matched as a plain tuple value.
        if (argument is Tuple<Type, Type> nestedService && typeof(IServiceProvider).IsAssignableFrom(nestedService.Item1))
            return nestedService.Item2;
        if (argument is MulticastDelegate factory && IsServiceFactoryDelegate(factory.GetType()))
            return factory.GetType().GetGenericArguments()[1];
        return argument.GetType();
    }

    private static object ResolveArgument(IServiceProvider provider, object argument)
    {
        if (argument is Type serviceType)
        {
            var service = provider.GetService(serviceType);
            // A required service must be present and of the requested type; otherwise creation
            // fails with NotSupportedException.
            if (service == null || !serviceType.IsAssignableFrom(service.GetType()))
                throw new NotSupportedException("The service " + serviceType.Name + " is not available");
            return service;
        }
        if (argument is Tuple<Type> optionalService)
        {
            var service = provider.GetService(optionalService.Item1);
            // An optional service gives null when it is missing or of the wrong type, so the
            // constructor receives null there.
            if (service == null || !optionalService.Item1.IsAssignableFrom(service.GetType()))
                return null;
            return service;
        }
        if (argument is Tuple<Type, Type> nestedService && typeof(IServiceProvider).IsAssignableFrom(nestedService.Item1))
            return ResolveArgument((IServiceProvider)ResolveArgument(provider, nestedService.Item1), nestedService.Item2);
        if (argument is MulticastDelegate factory && IsServiceFactoryDelegate(factory.GetType()))
            return factory.DynamicInvoke(provider);
        // Plain values are passed as given, and the same object is passed on every call.
        return argument;
    }

    private static bool IsServiceFactoryDelegate(Type type)
    {
        // Only Func<IServiceProvider, TResult> with exactly IServiceProvider as its input
        // qualifies; a Func<object, TResult> is treated as a plain value.
        return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Func<,>) && typeof(IServiceProvider) == type.GetGenericArguments()[0];
    }
}

/// <summary>
/// Reads two report XML files in step and writes one diffgram. Rows found only in the first reader
/// are labelled future and rows found only in the second are labelled current. Matching rows are
/// written once, with their values marked regular or, when the values differ, given both a future
/// and a current value. Compare returns true only when no difference was written.
/// </summary>
internal sealed class ReportComparer
{
    /// <summary>
    /// Sort keys for sibling elements: the top bits hold the kind (future before current before
    /// regular), the bits from 32 upward hold rowOrder, and the low 32 bits hold id.
    /// </summary>
    private const long FutureOrder = 1L << 60;
    private const long CurrentOrder = 2L << 60;
    private const long RegularOrder = 3L << 60;
    /// <summary>
    /// Larger than any row key while rowOrder stays below 2^28, so a reader already on its end tag
    /// never wins the merge while the other still has rows.
    /// </summary>
    private const long EndElementOrder = 7L << 60;

    private readonly XmlReader _xmlFile1;
    private readonly XmlReader _xmlFile2;
    private readonly XmlWriter _xmlWriter;
    /// <summary>
    /// The reader being copied and its side label (future or current), shared by the WriteReader
    /// recursion for placeholder and value element names.
    /// </summary>
    private XmlReader _currentReader;
    private string _elementName;

    internal ReportComparer(XmlReader xmlFile1, XmlReader xmlFile2, XmlWriter xmlWriter)
    {
        _xmlFile1 = xmlFile1;
        _xmlFile2 = xmlFile2;
        _xmlWriter = xmlWriter;
    }

    internal bool Compare()
    {
        var areEqual = true;
        // Both inputs must describe the same table; a mismatch throws before anything is written.
        var tableName1 = GetSynchronizeTableName(_xmlFile1);
        var tableName2 = GetSynchronizeTableName(_xmlFile2);
        if (!StringComparer.InvariantCulture.Equals(tableName1, tableName2))
            throw new ArithmeticException(Resources.TablesFromXmlNotEqual);
        _xmlWriter.WriteStartDocument(true);
        // The diffgram element in its own namespace: an XmlWriter takes no prefix inside a local name.
        _xmlWriter.WriteStartElement(@"diffgr", @"diffgram", @"urn:schemas-microsoft-com:xml-diffgram-v1");
        // Carries the shared table name into the output root.
        _xmlWriter.WriteAttributeString(@"msdata", tableName1);
        // GetSynchronizeTableName left each reader inside the root's msdata attribute; Read moves
        // to the root's first child and returns false at the end of input, as with an empty root.
        var read1 = _xmlFile1.Read();
        var read2 = _xmlFile2.Read();

        if (read1 && read2)
        {
            // Both files have content, so their rows are merged in key order.
            areEqual &= Equals();
        }
        else if (read1)
        {
            // Only the first file has content: its first node is copied labelled future, and the
            // result is unequal.
            WriteReader(_xmlFile1, @"future");
            areEqual = false;
        }
        else if (read2)
        {
            WriteReader(_xmlFile2, @"current");
            areEqual = false;
        }

        _xmlWriter.WriteEndElement();
        _xmlWriter.WriteEndDocument();

        return areEqual;
    }

    /// <summary>
    /// Requires a root element named root that has an msdata attribute, and returns that
    /// attribute's value. Otherwise it throws ArgumentException. The reader is left on the
    /// attribute's text node.
    /// </summary>
    private static string GetSynchronizeTableName(XmlReader reader)
    {
        reader.MoveToContent();
        if (!reader.IsStartElement(@"root"))
            throw new ArgumentException(Resources.ExpectRootElement);
        if (!reader.MoveToAttribute(@"msdata"))
            throw new ArgumentException(Resources.ExpectMsDataInstanceAttribute);
        if (!reader.ReadAttributeValue())
            throw new ArgumentException(Resources.ExpectValueContent);
        return reader.Value;
    }

    /// <summary>
    /// Copies every attribute except the named ones, comparing names case-sensitively. The reader
    /// ends on its last attribute, so callers call MoveToElement before reading on.
    /// </summary>
    private static void StripAttributesWriteElement(XmlReader reader, XmlWriter writer, string[] names)
    {
        if (!reader.MoveToFirstAttribute()) return;
        do
        {
            if (!Array.Exists(names, nm => nm.Equals(reader.Name)))
                writer.WriteAttributeString(reader.Name, reader.Value);
        } while (reader.MoveToNextAttribute());
    }

    /// <summary>
    /// Writes a side element with an optional RowOrder attribute and optional text; null content
    /// gives an empty element.
    /// </summary>
    private static void WriteElement(XmlWriter writer, string elementName, string content, string rowOrder)
    {
        writer.WriteStartElement(elementName);
        if (rowOrder != null)
            writer.WriteAttributeString(@"RowOrder", rowOrder);
        if (content != null)
            writer.WriteString(content);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Example: a current element with rowOrder 5 and id 12 gives (2 &lt;&lt; 60) | (5 &lt;&lt; 32)
    /// | 12. An end tag or any element named other than future, current or regular gives
    /// EndElementOrder.
    /// </summary>
    private static long ReadNodeOrder(XmlReader reader)
    {
        long nodeOrder = 0;

        if (reader.NodeType == XmlNodeType.EndElement)
            return EndElementOrder;

        switch (reader.Name)
        {
            case @"future":
                nodeOrder = FutureOrder; break;
            case @"current":
                nodeOrder = CurrentOrder; break;
            case @"regular":
                nodeOrder = RegularOrder; break;
            default:
                return EndElementOrder;
        }

        // rowOrder is parsed with invariant culture; long.Parse throws when the attribute is
        // absent.
        var row = long.Parse(reader.GetAttribute(@"rowOrder"), System.Globalization.CultureInfo.InvariantCulture);
        nodeOrder |= row << 32;
        var id = reader.GetAttribute(@"id");
        // With no id the low bits stay 0, so the element sorts first within its row; an empty id
        // sets all 32 low bits, so it sorts last.
        if (id != null)
        {
            if (id.Length > 0)
            {
                nodeOrder |= uint.Parse(id, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                nodeOrder |= 0xFFFFFFFF;
            }
        }
        return nodeOrder;
    }

    /// <summary>
    /// Walks the sibling elements under the current parent of both readers by ReadNodeOrder key,
    /// the way two sorted lists are merged, then consumes both parents' end tags. Returns false if
    /// any row or value differed at this level or below.
    /// </summary>
    private bool Equals()
    {
        var areEqual = true;
        var orderFile1 = ReadNodeOrder(_xmlFile1);
        var orderFile2 = ReadNodeOrder(_xmlFile2);
        while (orderFile1 != EndElementOrder || orderFile2 != EndElementOrder)
        {
            // A smaller key in the first file is a row the second file lacks: it is copied as
            // future and only the first reader advances.
            if (orderFile1 < orderFile2)
            {
                WriteReader(_xmlFile1, @"future");
                orderFile1 = ReadNodeOrder(_xmlFile1);
                areEqual = false;
            }
            else if (orderFile2 < orderFile1)
            {
                // The mirror case: a row found only in the second file is copied as current.
                WriteReader(_xmlFile2, @"current");
                orderFile2 = ReadNodeOrder(_xmlFile2);
                areEqual = false;
            }

            else switch (_xmlFile1.Name)
            {
                // Both nodes are the same, two things to check: element name and node order.
                case @"current":
                {
                    // Equal keys on a current element: a leaf value, wrapped in an element of the
                    // same name whose attributes exclude both spellings of row order.
                    _xmlWriter.WriteStartElement(_xmlFile1.Name);
                    StripAttributesWriteElement(_xmlFile1, _xmlWriter, new[] { @"rowOrder", @"RowOrder" });
                    _xmlFile1.MoveToElement();
                    _xmlFile2.MoveToElement();
                    // The capitalized RowOrder from each side goes onto the inner value elements.
                    var rowOrder1 = _xmlFile1.GetAttribute(@"RowOrder");
                    var rowOrder2 = _xmlFile2.GetAttribute(@"RowOrder");

                    // ReadNodeContent leaves each reader past the element, ready for the next
                    // ReadNodeOrder.
                    var content1 = ReadNodeContent(_xmlFile1);
                    var content2 = ReadNodeContent(_xmlFile2);

                    // Values are compared with invariant culture rules.
                    if (StringComparer.InvariantCulture.Equals(content1, content2))
                    {
                        // Write a regular element.
                        WriteElement(_xmlWriter, @"regular", content1, rowOrder1);
                    }
                    else
                    {
                        // Content is different, write both of them.
                        WriteElement(_xmlWriter, @"future", content1, rowOrder1);
                        WriteElement(_xmlWriter, @"current", content2, rowOrder2);
                        areEqual = false;
                    }
                    _xmlWriter.WriteEndElement();
                    orderFile1 = ReadNodeOrder(_xmlFile1);
                    orderFile2 = ReadNodeOrder(_xmlFile2);
                    break;
                }
                default:
                {
                    // Equal keys on a future or regular element: a container whose children are
                    // merged, copied with its attributes except rowOrder.
                    _xmlWriter.WriteStartElement(_xmlFile1.Name);
                    StripAttributesWriteElement(_xmlFile1, _xmlWriter, new[] { @"rowOrder" });
                    _xmlFile1.MoveToElement();
                    _xmlFile2.MoveToElement();

                    var empty1 = _xmlFile1.IsEmptyElement;
                    var empty2 = _xmlFile2.IsEmptyElement;
                    // Steps into both elements. An element whose next node is its own end tag also
                    // counts as empty, and that end tag is consumed, so both kinds of empty leave
                    // the reader past the element.
                    _xmlFile1.Read();
                    _xmlFile2.Read();
                    if (!empty1 && _xmlFile1.NodeType == XmlNodeType.EndElement)
                    {
                        empty1 = true;
                        _xmlFile1.ReadEndElement();
                    }
                    if (!empty2 && _xmlFile2.NodeType == XmlNodeType.EndElement)
                    {
                        empty2 = true;
                        _xmlFile2.ReadEndElement();
                    }
                    if (empty1 && empty2)
                    {
                        // Neither element exists so just write it.
                        _xmlWriter.WriteElementString(@"regular", null);
                    }
                    else if (empty1)
                    {
                        // Only the second file has children, so each child is copied as current
                        // until the end tag is reached.
                        while (_xmlFile2.NodeType != XmlNodeType.EndElement)
                        {
                            WriteReader(_xmlFile2, @"current");
                        }
                        _xmlFile2.ReadEndElement();
                        areEqual = false;
                    }
                    else if (empty2)
                    {
                        while (_xmlFile1.NodeType != XmlNodeType.EndElement)
                        {
                            WriteReader(_xmlFile1, @"future");
                        }
                        _xmlFile1.ReadEndElement();
                        areEqual = false;
                    }
                    // if both are non-empty, recurse.
                    else if (!Equals())
                    {
                        areEqual = false;
                    }
                    // Write an end element and go back to the top of the loop.
                    _xmlWriter.WriteEndElement();
                    // The branches above left each reader past this element, so the next keys come
                    // from the following siblings.
                    orderFile1 = ReadNodeOrder(_xmlFile1);
                    orderFile2 = ReadNodeOrder(_xmlFile2);
                    break;
                }
            }
        }
        // Both readers now stand on their parents' end tags; consuming them hands control back to
        // the loop one level up, or closes the root at the top level.
        _xmlFile1.ReadEndElement();
        _xmlFile2.ReadEndElement();
        return areEqual;
    }

    /// <summary>
    /// Stores the reader and side label for the recursive writers, then copies the reader's current
    /// element and everything under it, leaving the reader past it.
    /// </summary>
    private void WriteReader(XmlReader reader, string nodeName)
    {
        _currentReader = reader;
        _elementName = nodeName;
        WriteReaderNode();
    }

    /// <summary>
    /// Writes the current reader node to _xmlWriter.
    /// </summary>
    private void WriteReaderNode()
    {
        // A current element is a leaf value; every other element is copied as a container of
        // elements.
        var qName = _currentReader.Name;
        _xmlWriter.WriteStartElement(qName);
        if (string.Equals(qName, @"current"))
        {
            WriteReaderElement();
        }
        else
        {
            WriteReaderAttribute();
        }
        _xmlWriter.WriteEndElement();
    }

    private void WriteReaderAttribute()
    {
        // Strip out unnecessary attributes
        StripAttributesWriteElement(_currentReader, _xmlWriter, new[] { @"rowOrder" });
        _currentReader.MoveToElement();
        var hasChildren = false;
        if (!_currentReader.IsEmptyElement)
        {
            _currentReader.Read();
            // Each WriteReaderNode call consumes one child element and moves the reader to the
            // next sibling or to the end tag.
            while (_currentReader.NodeType != XmlNodeType.EndElement)
            {
                WriteReaderNode();
                hasChildren = true;
            }
            _currentReader.ReadEndElement();
        }
        else
        {
            _currentReader.Read();
        }
        // A container with no children gets an empty element named by the side, so the output
        // still shows which file the row came from.
        if (!hasChildren)
        {
            _xmlWriter.WriteElementString(_elementName, null);
        }
    }

    private void WriteReaderElement()
    {
        StripAttributesWriteElement(_currentReader, _xmlWriter, new[] { @"rowOrder", @"RowOrder" });
        _currentReader.MoveToElement();

        // Read after MoveToElement so that GetAttribute looks at the element; the value moves onto
        // the inner side element.
        var rowOrder = _currentReader.GetAttribute(@"RowOrder");
        if (_currentReader.IsEmptyElement)
        {
            // No content is empty element.
            _currentReader.Read();
            WriteElement(_xmlWriter, _elementName, null, rowOrder);
        }
        else
        {
            // read() positions the reader on the contents.
            _currentReader.Read();
            // ReadContentAsString gathers the text and stops at the end tag, which the next line
            // consumes.
            WriteElement(_xmlWriter, _elementName, _currentReader.ReadContentAsString(), rowOrder);
            // Reads the end element.
            _currentReader.ReadEndElement();
        }
    }

    /// <summary>
    /// Returns null for an empty element and the text otherwise, leaving the reader past the
    /// element in both cases.
    /// </summary>
    private static string ReadNodeContent(XmlReader reader)
    {
        if (reader.IsEmptyElement)
        {
            reader.Read();
            return null;
        }
        var content = reader.ReadString();
        reader.ReadEndElement();
        return content;
    }
}

/// <summary>
/// Holds whole-number values: each is written from the data reader as Int32, or as Int64 when
/// reading Int32 fails, and read back with a 64-bit fallback.
/// </summary>
internal sealed class NameColumn : ColumnDefinition
{
    internal NameColumn(string description, IntegerIterator deviceTemplateIds, bool sensitiveData) : base(description, deviceTemplateIds, sensitiveData)
    {
    }

    internal override void WriteXml(IDataReader dataReader, XmlWriter writer, int ordinal)
    {
        try
        {
            // When GetInt32 throws InvalidCastException, the field is read again as Int64.
            writer.WriteValue(dataReader.GetInt32(ordinal));
        }
        catch (InvalidCastException)
        {
            writer.WriteValue(dataReader.GetInt64(ordinal));
        }
    }

    internal override object ReadXml(XmlReader reader)
    {
        var content = reader.ReadContentAsString();
        // Empty text means no value; "-" and "+" map to 0 and 1.
        switch (content)
        {
            case @"": return DBNull.Value;
            case @"-": return 0;
            case @"+": return 1;
            default:
                try
                {
                    // Example: "42" returns a boxed int, while "3000000000" exceeds
                    // Int32.MaxValue, so int.Parse overflows and the value returns as a long.
                    return int.Parse(content);
                }
                catch (OverflowException)
                {
                    return long.Parse(content);
                }
        }
    }
}
