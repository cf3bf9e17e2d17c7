/*
 * Supports property-grid editing of configuration values. FunctionSettings holds seven integers,
 * and only Stride and Offset round-trip through a 64-bit BitArray. MinutesConverter shows a stored
 * number divided by 60 and multiplies typed digits by 60. DeviceEditor reads the devices of a
 * panel and the ordered ID list stored for one device, then passes that list to
 * DeviceSelectionForm. The form edits the same list object in place on OK, and DeviceEditor then
 * rewrites the database rows from it in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using ZalvaRel.Configuration;
using IXRIREL.Config;
using System.Windows.Forms;
using System.Collections;

sealed partial class FunctionSettings
{
    int width;
    int height;
    int depth;
    int stride;
    int offset;
    int margin;
    int spacing;


    public FunctionSettings(int w, int h, int d, int st, int o, int m, int sp)
    {
        Width = w;
        Height = h;
        Depth = d;
        Stride = st;
        Offset = o;
        Margin = m;
        Spacing = sp;
    }

    public FunctionSettings()
    {
    }

    public int
    Width
    {
        get
        {
            return width;
        }
        set
        {
            width = value;
        }
    }

    public int
    Height
    {
        get
        {
            return height;
        }
        set
        {
            height = value;
        }
    }

    public int
    Depth
    {
        get
        {
            return depth;
        }
        set
        {
            depth = value;
        }
    }

    public int
    Stride
    {
        get
        {
            return stride;
        }
        set
        {
            stride = value;
        }
    }
    public int
    Offset
    {
        get
        {
            return offset;
        }
        set
        {
            offset = value;
        }
    }
    public int
    Margin
    {
        get
        {
            return margin;
        }
        set
        {
            margin = value;
        }
    }
    public int
    Spacing
    {
        get
        {
            return spacing;
        }
        set
        {
            spacing = value;
        }
    }

    /// <summary>
    /// Packs Stride into bits 0-31 and Offset into bits 32-63 of a new 64-bit array; the other five
    /// properties are not included.
    /// </summary>
    public BitArray
    ToBitArray()
    {
        return new BitArray(new int[2] { Stride, Offset });
    }

    /// <summary>
    /// Reverses ToBitArray: the first 32 bits become Stride and the next 32 become Offset. If the
    /// array holds fewer than 64 bits, the missing integer stays 0.
    /// </summary>
    public void
    LoadBits(BitArray value)
    {
        int[] bitArray = new int[2];
        value.CopyTo(bitArray, 0);
        Stride = bitArray[0];
        Offset = bitArray[1];
    }
}

sealed class MinutesConverter : StringConverterValidate
{
    public MinutesConverter() : base()
    {
    }

    /// <summary>
    /// Accepts only strings made entirely of digits, so empty text, signs and spaces are rejected.
    /// </summary>
    public override bool Validate(PropBag pbag, string sval)
    {
        System.Text.RegularExpressions.Regex exp = new System.Text.RegularExpressions.Regex("^\\d+$");
        return exp.IsMatch(sval);
    }

    /// <summary>
    /// Integer division drops the remainder, so a stored 150 displays as "2", and 0 displays as
    /// "OFF".
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type t)
    {
        int minval = System.Convert.ToInt32(value);

        if (minval == 0)
            return "OFF";

        return (minval / 60).ToString();
    }


    /// <summary>
    /// A typed "3" is stored as 180; non-string values go to the base converter.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        if (value is string)
        {
            return System.Convert.ToInt32(value) * 60;
        }
        else
        {
            return base.ConvertFrom(context, culture, value);
        }

    }
}

sealed class DeviceSelectionForm : Form
{
    /// <summary>
    /// Upper bound on how many entries the selected list may hold; it is checked before each single
    /// move into it.
    /// </summary>
    private int loopMax;
    private List<UIDeviceData> devList;
    private List<int> selectList;
    private IContainer components;
    private Panel panel1;
    private Panel panel3;
    private Button btnOK;
    private Button btnCancel;
    private Panel panel2;
    private Button btnDown;
    private Button btnUp;
    private Button btnDelAll;
    private Button btnSortNone;
    private ListBox listBoxSelect;
    protected SortedListBox availableList;
    private Button btnAddAll;

    /// <summary>
    /// SelectedIds keeps the caller's list object rather than a copy, so OnOK changes what the
    /// caller sees. Setting Sorted after filling runs SortedListBox.Sort once.
    /// </summary>
    public DeviceSelectionForm(List<UIDeviceData> dList, List<int> sList, int max)
    {
        InitializeComponent();
        devList = dList;
        SelectedIds = sList;
        loopMax = max;
        CreateContactControlMap();
        availableList.Sorted = true;
    }


    public List<int>
    SelectedIds
    {
        get
        {
            return selectList;
        }
        set
        {
            selectList = value;
        }
    }

    /// <summary>
    /// Fills the selected list in SelectedIds order. IDs with no matching device are not shown and
    /// are dropped on OK. Every device whose ID is not selected goes into the available list.
    /// </summary>
    private void
    CreateContactControlMap()
    {
        UIDeviceData tempDev;

        foreach (int ID in SelectedIds)
        {
            tempDev = devList.Find(delegate (UIDeviceData dev)
            {
                return (dev.Id == ID);

            });

            if (tempDev != null)
                listBoxSelect.Items.Add(tempDev);
        }

        foreach (UIDeviceData dev in devList)
        {
            if (!SelectedIds.Exists(delegate (int ID)
            {
                return (dev.Id == ID);
            }))
                availableList.Items.Add(dev);
        }
    }

    /// <summary>
    /// Moves the same object between the two boxes, so device identity is kept and no copy is made.
    /// </summary>
    private void
    UpdateList(ListBox firstList, ListBox secondtList, object item)
    {
        firstList.Items.Remove(item);
        secondtList.Items.Add(item);
    }
    /// <summary>
    /// Double-clicking a selected entry returns it to the available list and re-sorts that list by
    /// Index.
    /// </summary>
    private void
    OnListAvaliable(object sender, EventArgs e)
    {
        if (listBoxSelect.SelectedItem != null)
        {
            UpdateList(listBoxSelect, availableList, listBoxSelect.SelectedItem);
            availableList.Sorted = true;
        }
    }

    /// <summary>
    /// Double-clicking an available entry moves it across unless the selected list already holds
    /// loopMax entries. In that case a message is shown and nothing moves, so with loopMax 0
    /// nothing can be added.
    /// </summary>
    private void
    OnAdd(object sender, EventArgs e)
    {

        if (availableList.SelectedItem != null)
        {
            if (listBoxSelect.Items.Count >= loopMax)
            {
                MessageBox.Show(string.Format(CultureResources.GetString("Strings_ConfigMaxNumberMessage"), loopMax));
                return;
            }

            UpdateList(availableList, listBoxSelect, availableList.SelectedItem);
        }
    }
    /// <summary>
    /// Wired to btnSortNone. Like OnAdd, it moves only the highlighted available entry and applies
    /// the same limit.
    /// </summary>
    private void
    OnAddAll(object sender, EventArgs e)
    {
        if (availableList.SelectedItem != null)
        {
            if (listBoxSelect.Items.Count >= loopMax)
            {
                MessageBox.Show(string.Format(CultureResources.GetString("Strings_ConfigMaxNumberMessage"), loopMax));
                return;
            }
            UpdateList(availableList, listBoxSelect, availableList.SelectedItem);
        }
    }

    /// <summary>
    /// Wired to btnDelAll; it moves only the highlighted selected entry back.
    /// </summary>
    private void
    OnDelete(object sender, EventArgs e)
    {
        if (listBoxSelect.SelectedItem != null)
        {
            UpdateList(listBoxSelect, availableList, listBoxSelect.SelectedItem);
            availableList.Sorted = true;
        }
    }
    /// <summary>
    /// Removing and re-inserting one slot earlier changes the order that OnOK writes to
    /// SelectedIds. For example, index 2 becomes 1. Reselecting keeps repeated clicks acting on the
    /// same item.
    /// </summary>
    private void
    OnMoveUpItem(object sender, EventArgs e)
    {
        if (listBoxSelect.SelectedItem != null && listBoxSelect.Items.Count > 1)
        {

            int selectIndex = listBoxSelect.Items.IndexOf(listBoxSelect.SelectedItem);

            if (selectIndex > 0)
            {
                object theItem = listBoxSelect.SelectedItem;
                listBoxSelect.Items.Remove(listBoxSelect.SelectedItem);
                listBoxSelect.Items.Insert(selectIndex - 1, theItem);
                listBoxSelect.SelectedItem = theItem;
            }

        }
    }
    /// <summary>
    /// Mirror of OnMoveUpItem; the last entry cannot move further down.
    /// </summary>
    private void
    OnMoveDownItem(object sender, EventArgs e)
    {
        if (listBoxSelect.SelectedItem != null && listBoxSelect.Items.Count > 1)
        {

            int selectIndex = listBoxSelect.Items.IndexOf(listBoxSelect.SelectedItem);

            if (selectIndex < listBoxSelect.Items.Count - 1)
            {
                object theItem = listBoxSelect.SelectedItem;
                listBoxSelect.Items.Remove(listBoxSelect.SelectedItem);
                listBoxSelect.Items.Insert(selectIndex + 1, theItem);
                listBoxSelect.SelectedItem = theItem;
            }

        }
    }

    /// <summary>
    /// Runs before the OK button's DialogResult closes the form. It rebuilds SelectedIds in the
    /// displayed top-to-bottom order. Cancel skips this, so the list stays as passed in.
    /// </summary>
    private void
    OnOK(object sender, EventArgs e)
    {
        SelectedIds.Clear();

        foreach (UIDeviceData item in listBoxSelect.Items)
        {
            SelectedIds.Add(item.Id);
        }
    }

    private void
    OnDeleteAll(object sender, EventArgs e)
    {
        // Iterating from the end keeps the indexes not yet visited valid while items are removed.
        for (int i = listBoxSelect.Items.Count - 1; i >= 0; i--)
        {
            UpdateList(listBoxSelect, availableList, listBoxSelect.Items[i]);
        }

        availableList.Sorted = true;
    }

    protected override void
    Dispose(bool disposing)
    {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Button wiring does not follow the names: btnAddAll calls OnDeleteAll, btnDelAll calls
    /// OnDelete, and btnSortNone calls OnAddAll.
    /// </summary>
    private void
    InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSelectionForm));
        panel1 = new System.Windows.Forms.Panel();
        btnAddAll = new System.Windows.Forms.Button();
        btnDown = new System.Windows.Forms.Button();
        btnUp = new System.Windows.Forms.Button();
        btnDelAll = new System.Windows.Forms.Button();
        btnSortNone = new System.Windows.Forms.Button();
        listBoxSelect = new System.Windows.Forms.ListBox();
        availableList = new SortedListBox();
        panel3 = new System.Windows.Forms.Panel();
        btnOK = new System.Windows.Forms.Button();
        btnCancel = new System.Windows.Forms.Button();
        panel2 = new System.Windows.Forms.Panel();
        panel1.SuspendLayout();
        panel3.SuspendLayout();
        SuspendLayout();
        // 
        // panel1
        // 
        panel1.Controls.Add(btnAddAll);
        panel1.Controls.Add(btnDown);
        panel1.Controls.Add(btnUp);
        panel1.Controls.Add(btnDelAll);
        panel1.Controls.Add(btnSortNone);
        panel1.Controls.Add(listBoxSelect);
        panel1.Controls.Add(availableList);
        resources.ApplyResources(panel1, "panel1");
        panel1.Name = "panel1";
        // 
        // btnAddAll
        // 
        resources.ApplyResources(btnAddAll, "btnAddAll");
        btnAddAll.Name = "btnAddAll";
        btnAddAll.UseVisualStyleBackColor = true;
        btnAddAll.Click += new System.EventHandler(OnDeleteAll);
        // 
        // btnDown
        // 
        btnDown.BackColor = System.Drawing.SystemColors.ControlLightLight;
        resources.ApplyResources(btnDown, "btnDown");
        btnDown.Name = "btnDown";
        btnDown.UseVisualStyleBackColor = false;
        btnDown.Click += new System.EventHandler(OnMoveDownItem);
        // 
        // btnUp
        // 
        btnUp.BackColor = System.Drawing.SystemColors.ControlLightLight;
        resources.ApplyResources(btnUp, "btnUp");
        btnUp.Name = "btnUp";
        btnUp.UseVisualStyleBackColor = false;
        btnUp.Click += new System.EventHandler(OnMoveUpItem);
        // 
        // btnDelAll
        // 
        resources.ApplyResources(btnDelAll, "btnDelAll");
        btnDelAll.Name = "btnDelAll";
        btnDelAll.UseVisualStyleBackColor = true;
        btnDelAll.Click += new System.EventHandler(OnDelete);
        // 
        // btnSortNone
        // 
        resources.ApplyResources(btnSortNone, "btnSortNone");
        btnSortNone.Name = "btnSortNone";
        btnSortNone.UseVisualStyleBackColor = true;
        btnSortNone.Click += new System.EventHandler(OnAddAll);
        // 
        // listBoxSelect
        // 
        listBoxSelect.FormattingEnabled = true;
        resources.ApplyResources(listBoxSelect, "listBoxSelect");
        listBoxSelect.Name = "listBoxSelect";
        listBoxSelect.DoubleClick += new System.EventHandler(OnListAvaliable);
        // 
        // availableList
        // 
        availableList.FormattingEnabled = true;
        resources.ApplyResources(availableList, "listBoxAvaliable");
        availableList.Name = "listBoxAvaliable";
        availableList.DoubleClick += new System.EventHandler(OnAdd);
        // 
        // panel3
        // 
        panel3.Controls.Add(btnOK);
        panel3.Controls.Add(btnCancel);
        resources.ApplyResources(panel3, "panel3");
        panel3.Name = "panel3";
        // 
        // btnOK
        // 
        btnOK.DialogResult = DialogResult.OK;
        resources.ApplyResources(btnOK, "btnOK");
        btnOK.Name = "btnOK";
        btnOK.UseVisualStyleBackColor = true;
        btnOK.Click += new System.EventHandler(OnOK);
        // 
        // btnCancel
        // 
        btnCancel.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(btnCancel, "btnCancel");
        btnCancel.Name = "btnCancel";
        btnCancel.UseVisualStyleBackColor = true;
        // 
        // panel2
        // 
        resources.ApplyResources(panel2, "panel2");
        panel2.Name = "panel2";
        // 
        // DeviceSelectionForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(panel1);
        Controls.Add(panel2);
        Controls.Add(panel3);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        Name = "SingleContactControlSelect";
        panel1.ResumeLayout(false);
        panel3.ResumeLayout(false);
        ResumeLayout(false);

    }

    protected sealed class SortedListBox : ListBox
    {
        public SortedListBox() : base() { }
        
        /// <summary>
        /// Bubble sort by UIDeviceData.Index that scans from the end and repeats until a pass makes
        /// no swap. For [3,1,2], the first pass gives [1,3,2] and the second gives [1,2,3]. Equal
        /// indexes keep their order because the comparison is strict.
        /// </summary>
        protected override void 
        Sort()
        {
            if (base.Items.Count > 1)
            {
                UIDeviceData current, old;
                bool change;
                do
                {
                    change = false;
                    for (int i = base.Items.Count - 1; i > 0; i--)
                    {
                        current = (UIDeviceData)base.Items[i];
                        old=(UIDeviceData)base.Items[i - 1];
                        if (current.Index < old.Index)
                        {
                            object temp = base.Items[i];
                            base.Items[i] = base.Items[i - 1];
                            base.Items[i - 1] = temp;
                            change = true;
                        }
                    }
                } while (change);
            }
            // Clearing Sorted makes the next assignment of true a real change, so the form's later
            // Sorted = true runs this sort again.
            Sorted = false;
        }
    }
}

sealed class DeviceEditor : UITypeEditorDisplay
{
    public DeviceEditor() : base()
    {
    }

    public override void
    PaintValue(PaintValueEventArgs pe)
    {
    }

    public override bool
    GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// A modal dialog is offered only when a descriptor context exists.
    /// </summary>
    public override UITypeEditorEditStyle
    GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
    {
        if (context != null)
            return UITypeEditorEditStyle.Modal;

        return UITypeEditorEditStyle.None;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object
   EditValue (ITypeDescriptorContext context, IServiceProvider provider, object value)
    {

        // Without a context, provider or edited instance, editing falls back to the base editor.
        if (context == null || provider == null || context.Instance == null)
          return base.EditValue(provider,value);

        PropBag thisPropBag = (PropBag)context.Instance;
        PropertySpecDescriptor desc = (PropertySpecDescriptor)context.PropertyDescriptor;
        
        var devList = GetDeviceList(thisPropBag.PanelID, thisPropBag.DBCommand);
        // The first entry of AdditionlData.keyValuesList is cast to int and used as the device
        // whose map is read and rewritten.
        var contactControlMap = GetContactControlMap((int)thisPropBag.AdditionlData.keyValuesList[0], thisPropBag.DBCommand);
        DeviceSelectionForm widget = new DeviceSelectionForm(devList, contactControlMap,desc.pSpec.ExtEditorData.SelectCount);
        widget.StartPosition = FormStartPosition.CenterParent;

        // On OK the map rows are rewritten and 5 is returned. Otherwise the incoming value is
        // returned unchanged.
        if (widget.ShowDialog() == DialogResult.OK)
        {
            UpdateContactControlMap((int)thisPropBag.AdditionlData.keyValuesList[0], widget.SelectedIds, thisPropBag.DBCommand);
            value = 5;
        }
        return value;
    }

    private List<UIDeviceData>
    GetDeviceList(int pID, IDbCommand dbCommand)
    {

        List<UIDeviceData> devList = new List<UIDeviceData>();

        string queryCommand = string.Format("SELECT ID,DeviceIndex,Name from DEVICE where PANELID={0} AND TYPE=9", pID);

        List<object[]> datalist = DBMgr.GetArray(dbCommand, queryCommand);

        UIDeviceData theDev;
        foreach (object[] data in datalist)
        {
            // Direct unboxing requires the columns to come back as exactly int, int and string.
            theDev = new UIDeviceData((int)data[0], (int)data[1], (string)data[2]);
            devList.Add(theDev);
        }
        return devList;
    }

    private List<int>
    GetContactControlMap(int id, IDbCommand dbCommand)
    {
        List<int> ctrlMap = new List<int>();

        string queryCommand = string.Format("SELECT shunt,Sequence from SINGLECONTACT_CONTROLMAP where SINGLECONTACTDEVICEID ={0}", id);

        // The rows are then ordered by Sequence ascending, and only the shunt column is kept.
        // List.Sort is not stable, so rows with equal Sequence may come back in any order.
        List<object[]> datalist = DBMgr.GetArray(dbCommand, queryCommand);

        //Sorting by sequence
        datalist.Sort(delegate(object[] di1, object[] di2)
        {
            if ((int)di1[1] == (int)di2[1])
                return 0;
            else if ((int)di1[1] > (int)di2[1])
                return 1;
            else
                return -1;
        });

        foreach (object[] data in datalist)
        {
            ctrlMap.Add((int)data[0]);
        }

        return ctrlMap;
    }

    private void
    UpdateContactControlMap(int id, List<int> list, IDbCommand dbCommand)
    {
        int seq;

        // All existing rows for the device are deleted first, so an empty list leaves no rows.
        string deleteCommand = string.Format("delete  from SINGLECONTACT_CONTROLMAP where SINGLECONTACTDEVICEID ={0}", id);

        DBMgr.ModifyData(dbCommand, deleteCommand);


        seq = 1;
        string insertCommand;
        foreach (int ctrlDevId in list)
        {
            // Sequence is numbered from 1 in list order. For the list [40,12], the rows are
            // (id,1,40) and (id,2,12), which GetContactControlMap reads back in the same order.
            insertCommand = string.Format("insert into SINGLECONTACT_CONTROLMAP(singlecontactdeviceid , Sequence , shunt) values({0},{1},{2})", id, seq++, ctrlDevId);
            DBMgr.ModifyData(dbCommand, insertCommand);
        }
    }

    public override object 
    ToDisplayValue(List<object[]> rows, TypeMaker maker)
    {
        DeviceDataCollection dataCollection = new DeviceDataCollection();
        
        for (int i = 0; i < rows.Count; i++)
        {
            // Reading stops at the first row whose column 0 is DBNull, and any rows after it are
            // ignored.
            if (rows[i][0] is System.DBNull)
                break;

            dataCollection.Add(new UIDeviceData(Convert.ToInt32(rows[i][1]), Convert.ToInt32(rows[i][0]), rows[i][2].ToString()));
        }

        return dataCollection;
    }
}

sealed class ValueEditorItem : DeviceCheckedListEditor
{
    public ValueEditorItem() : base()
    {
    }

    /// <summary>
    /// Returns a query that selects every column and row of STANDBY.
    /// </summary>
    protected override string
    GetPanelQuery()
    {
        return "select * from STANDBY ";
    }

}
