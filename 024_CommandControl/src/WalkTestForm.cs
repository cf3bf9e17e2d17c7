/*
 * Drives a modal walk-test dialog, routes device view changes to it, and provides a small status
 * indicator control. WalkTestForm turns button clicks and list checks into WalkTestAction requests
 * that go out through the FormActionCommand stored by Perform. It takes replies as object arrays
 * whose first element selects an update, such as a position list, results, progress or a message.
 * ViewRouter, once initialized, maps a device type and command identifier to a lazily created
 * form. It passes Operation changes to Perform and then Handle(owner), and ReportStatus changes to
 * Handle(object[]). Perform must run before any request is sent, since every request reads the
 * stored command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Classic.Config;
using Classic.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;

using WalkTestAction = Classic.Utilities.Common.WalkTestAction;
using ConfigResources = Classic.Config.Resources;

/// <summary>
/// Keeps two lists: Lsv2 holds checkable positions supplied by the device, and Lsv1 shows the
/// merged, sorted results of the checked positions. Results are kept per position tag in
/// TheResults, so unchecking one position removes only its share.
/// </summary>
internal sealed class WalkTestForm : Form, IFormActionHandler
{
    // Fields
    private SetOperation TheOperation;
    /// <summary>
    /// Set by Perform through SetHandler; each outgoing request reads its device identifier, device
    /// type, command identifier and callback from it, so it has to be set before the form is shown
    /// and sends Retrieve.
    /// </summary>
    private FormActionCommand TheParameters;
    /// <summary>
    /// Results keyed by checked position tag; ShowResults merges and de-duplicates the values of
    /// all entries. Adding under a tag that already has an entry throws, so a position's entry must
    /// be removed by unchecking before it can be filled again.
    /// </summary>
    private Dictionary<int, int[]> TheResults;
    /// <summary>
    /// Tag of the position checked most recently; AddResults files the next incoming result set
    /// under it, whichever request that reply answers.
    /// </summary>
    private int LastCheckedIndex;
    private int LastCheckedUid;
    /// <summary>
    /// Connection flag, written from status code 11 through IsInterlocked(bool).
    /// </summary>
    private bool IsInterlock;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button BtnStop;
    private System.Windows.Forms.ProgressBar PrgTest;
    private System.Windows.Forms.Button BtnStart;
    private System.Windows.Forms.Button BtnRetrieve;
    private System.Windows.Forms.Panel PnlResult;
    private System.Windows.Forms.Label LblResult;
    private System.Windows.Forms.Label LblWt;
    private System.Windows.Forms.Label LblInformation;
    private System.Windows.Forms.Panel Pnl;
    private System.Windows.Forms.ListView Lsv1;
    private System.Windows.Forms.ListView Lsv2;
    private System.Windows.Forms.ColumnHeader tableColumn8;
    private System.Windows.Forms.ColumnHeader tableColumn9;

    // Constructors
    internal WalkTestForm(SetOperation operation)
    {
        this.InitializeComponent();
        this.Lsv1.MultiSelect = false;
        this.Lsv2.MultiSelect = false;
        this.LblResult.Text = string.Empty;
        this.TheResults = new Dictionary<int, int[]>();
        Cursor.Current = Cursors.Default;
        // The small image list holds a single icon at index 0, which DonePosition selects to mark
        // finished result rows.
        ImageList listIconSmall = new ImageList();
        listIconSmall.Images.Add(Resources2.GetAppIcon());
        this.Lsv1.SmallImageList = listIconSmall;
        // ItemCheck fires before the check state changes, so the handler reads e.NewValue rather
        // than the item's Checked property.
        this.Lsv2.ItemCheck += this.Lsv2_ItemCheck;
        this.TheOperation = operation;
    }

    /// <summary>
    /// Resets the dialog each time Shown fires and at once asks the device for positions with
    /// Retrieve; Start stays disabled until a status reply enables it.
    /// </summary>
    private void WalkTestForm_Shown(object sender, EventArgs e)
    {
        switch (this.TheOperation)
        {
            case SetOperation.Setup:
                {
                    this.LblResult.Text = CultureResources.GetString(ConfigResources.FrmWta006);
                    break;
                }
            case SetOperation.PreSetup:
                {
                    this.LblResult.Text = CultureResources.GetString(ConfigResources.FrmWta004);
                    break;
                }
            default:
                {
                    this.LblResult.Text = string.Empty;
                    break;
                }
        }
        this.PrgTest.Value = 0;
        this.Lsv2.Items.Clear();
        this.Lsv1.Items.Clear();
        this.BtnRetrieve.Enabled = false;
        this.LblInformation.Text = string.Empty;
        this.LblWt.Text = string.Empty;
        this.Lsv2.CheckBoxes = true;
        this.Lsv2.Enabled = true;
        this.Lsv1.Enabled = true;
        this.BtnStart.Enabled = false;
        ((IFormActionHandler)this).Handle(this, new WalkTestEventArgs(WalkTestAction.Retrieve, new object[0]));
    }

    FormActionCommand IFormActionHandler.GetHandler()
    {
        return this.TheParameters;
    }

    /// <summary>
    /// Called from Perform; it replaces any earlier command, so a reused form sends to the device
    /// of the latest Operation.
    /// </summary>
    void IFormActionHandler.SetHandler(FormActionCommand value)
    {
        this.TheParameters = value;
    }

    // Events
    private bool IsInterlocked()
    {
        return this.IsInterlock;
    }

    private void IsInterlocked(bool value)
    {
        this.IsInterlock = value;
    }

    /// <summary>
    /// Sends StopTest, then locks the position list and clears progress, messages and every result
    /// row's icon while the device works; the wait cursor stays until a reply handler restores the
    /// default.
    /// </summary>
    private void BtnStart_Click(object sender, EventArgs e)
    {
        ((IFormActionHandler)this).Handle(this, new WalkTestEventArgs(WalkTestAction.StopTest, new object[0]));
        this.BtnStart.Enabled = false;
        this.Lsv2.Enabled = false;
        this.PrgTest.Value = 0;
        this.LblInformation.Text = string.Empty;
        this.LblWt.Text = string.Empty;
        Cursor.Current = Cursors.WaitCursor;
        // ImageIndex -1 means no image, so marks left by DonePosition are cleared before a new
        // run.
        foreach (ListViewItem item in this.Lsv1.Items)
        {
            item.ImageKey = string.Empty;
            item.ImageIndex = -1;
        }
    }

    /// <summary>
    /// Starts the test that matches the operation: StartTest for Setup, InitialTest for PreSetup;
    /// any other operation sends nothing but still disables Retrieve.
    /// </summary>
    private void BtnRetrieve_Click(object sender, EventArgs e)
    {
        switch (this.TheOperation)
        {
            case SetOperation.Setup:
                {
                    ((IFormActionHandler)this).Handle(this, new WalkTestEventArgs(WalkTestAction.StartTest, new object[0]));
                    break;
                }
            case SetOperation.PreSetup:
                {
                    ((IFormActionHandler)this).Handle(this, new WalkTestEventArgs(WalkTestAction.InitialTest, new object[0]));
                    break;
                }
        }
        this.BtnRetrieve.Enabled = false;
        Cursor.Current = Cursors.WaitCursor;
    }

    /// <summary>
    /// Stops the run that matches the operation and discards all positions and results; Lsv2 is
    /// re-enabled while empty and is refilled only by a later status code 0.
    /// </summary>
    private void BtnStop_Click(object sender, EventArgs e)
    {
        switch (this.TheOperation)
        {
            case SetOperation.Setup:
                {
                    this.PerformStopTest(WalkTestAction.StartTest);
                    break;
                }
            case SetOperation.PreSetup:
                {
                    this.PerformStopTest(WalkTestAction.InitialTest);
                    break;
                }
        }
        this.Lsv2.Enabled = true;
        Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Keeps TheResults in step with the check boxes. Unchecking drops that position's results and
    /// redraws at once. Checking sends TestUid with the tag and operation, and the results then
    /// arrive as status code 1.
    /// </summary>
    private void Lsv2_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
    {
        // Once some results exist, any change of selection replaces the message in LblWt.
        if (this.TheResults.Keys.Count != 0)
        {
            this.LblWt.Text = string.Empty;
            this.LblWt.Text = CultureResources.GetString(ConfigResources.FrmWta003);
        }
        this.PrgTest.Value = 0;
        this.LblInformation.Text = string.Empty;
        // Tag holds the boxed position number set in ShowPositions, so this cast unboxes an int.
        int selected = (int)this.Lsv2.Items[e.Index].Tag;
        if (e.NewValue == System.Windows.Forms.CheckState.Unchecked)
        {
            this.TheResults.Remove(selected);
            this.LastCheckedUid = selected;
            this.ShowResults();
        }
        if (e.NewValue == System.Windows.Forms.CheckState.Checked)
        {
            this.LastCheckedIndex = selected;
            ((IFormActionHandler)this).Handle(this, new WalkTestEventArgs(WalkTestAction.TestUid, new object[] { selected, this.TheOperation }));
        }
    }

    // Methods
    void IFormActionHandler.Perform(int deviceIdentifier, int deviceType, int commandIdentifier, System.EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        ((IFormActionHandler)this).SetHandler(new FormActionCommand(deviceIdentifier, deviceType, commandIdentifier, action));
    }

    /// <summary>
    /// Records the owner form under the command identifier unless it is already recorded, then
    /// shows this form modally on its own thread; ShowDialog blocks until the dialog closes.
    /// </summary>
    void IFormActionHandler.Handle(System.Windows.Forms.IWin32Window owner)
    {
        ControlExtensions.InvokeSafe(this, () =>
        {
            // TheParameters is null until Perform runs, so the owner is recorded only once a
            // command exists.
            if (this.TheParameters != null && !(ExHelper.OwnerHandles.ContainsValue(owner as Form)))
            {
                ExHelper.OwnerHandles.Add(this.TheParameters.CommandIdentifier, owner as Form);
            }
            this.ShowDialog(owner);
        });
    }

    /// <summary>
    /// Status dispatcher: param[0] is an int code and the following elements carry its data. For
    /// example, {2, 40} moves the progress bar to 40, and {3, flags, true} checks positions. An
    /// empty array is ignored and unknown codes do nothing; an element of the wrong type throws
    /// InvalidCastException.
    /// </summary>
    void IFormActionHandler.Handle(object[] param)
    {
        if (param.Length == 0)
            return;
        switch ((int)param[0])
        {
            case 0:
                {
                    this.ShowPositions((object[])param[1]);
                    break;
                }
            case 1:
                {
                    this.AddResults((object[])param[1]);
                    break;
                }
            case 2:
                {
                    this.ShowProgress((int)param[1]);
                    break;
                }
            case 3:
                {
                    this.CheckPositions((object[])param[1], (bool)param[2]);
                    break;
                }
            case 12:
                {
                    this.LblWt.Text = CultureResources.GetString(ConfigResources.FrmWta002);
                    break;
                }
            case 4:
                {
                    this.LblWt.Text = CultureResources.GetString(ConfigResources.FrmWta001);
                    break;
                }
            case 5:
                {
                    this.LblWt.Text = CultureResources.GetString(ConfigResources.FrmWta000);
                    break;
                }
            case 6:
                {
                    this.LblWt.Text = CultureResources.GetString(ConfigResources.FrmWta009);
                    break;
                }
            // Code 9 appends text and marks the position as done; code 10 appends text only.
            case 9:
                {
                    this.AppendPositionText((int)param[1], string.Format(ConfigResources.FrmWt011, CultureResources.GetString(ConfigResources.FrmWt012)));
                    this.DonePosition((int)param[1]);
                    break;
                }
            case 10:
                {
                    this.AppendPositionText((int)param[1], string.Format(ConfigResources.FrmWt011, CultureResources.GetString(ConfigResources.FrmWt009)));
                    break;
                }
            case 11:
                {
                    this.SetConnectionState((bool)param[1]);
                    break;
                }
            case 7:
                {
                    this.PrepareSelection();
                    break;
                }
            case 8:
                {
                    this.Close();
                    break;
                }
        }
    }

    /// <summary>
    /// Every Lsv1 row whose tag equals pos gets an image. ImageIndex is assigned after ImageKey,
    /// and setting the index clears the key, so the row ends up with entry 0 of the small image
    /// list.
    /// </summary>
    private void DonePosition(int pos)
    {
        foreach (ListViewItem item in this.Lsv1.Items)
        {
            if (((int)item.Tag == pos))
            {
                item.ImageKey = ResourceImagesMif.ImageButtonOk;
                item.ImageIndex = 0;
            }
        }
    }

    /// <summary>
    /// Stores the flag and shows a connected or disconnected message. Losing the connection
    /// disables Start and the position list; regaining it leaves their enabled state as it was.
    /// </summary>
    private void SetConnectionState(bool param)
    {
        this.IsInterlocked(param);
        if (!param)
        {
            this.LblWt.Text = CultureResources.GetString(ConfigResources.FrmWtd006);
            this.BtnStart.Enabled = false;
            this.Lsv2.Enabled = false;
        }
        else
        {
            this.LblWt.Text = CultureResources.GetString(ConfigResources.FrmWtd005);
        }
    }

    /// <summary>
    /// Status code 7: lets the user start and select positions, and turns Retrieve off.
    /// </summary>
    private void PrepareSelection()
    {
        this.BtnStart.Enabled = true;
        this.BtnRetrieve.Enabled = false;
        this.Lsv2.Enabled = true;
        Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Appends to the text of every Lsv1 row tagged with the position; repeated calls keep
    /// appending.
    /// </summary>
    private void AppendPositionText(int position, string begin)
    {
        foreach (ListViewItem item in this.Lsv1.Items)
        {
            if (((int)item.Tag == position))
            {
                item.Text += begin;
            }
        }
    }

    /// <summary>
    /// Status code 0: adds one unchecked Lsv2 row per position, tagged with its int value, so each
    /// element must be a boxed int. An empty array shows a message instead. Rows are appended to
    /// any already present.
    /// </summary>
    private void ShowPositions(object[] param)
    {
        if (param.Length == 0)
        {
            this.LblWt.Text = CultureResources.GetString(ConfigResources.FrmWta010);
        }
        else
        {
            foreach (object value in param)
            {
                ListViewItem item = new ListViewItem(string.Format(ConfigResources.TextBranchPosition, CultureResources.GetString(ConfigResources.FrmWta007), value.ToString()));
                item.Tag = (int)value;
                item.Checked = false;
                this.Lsv2.Items.Add(item);
            }
            this.LblWt.Text = string.Empty;
        }
        Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Status code 1: converts the values to int and files them under the last checked position. A
    /// second result for the same position before it is unchecked makes Dictionary.Add throw.
    /// </summary>
    private void AddResults(object[] param)
    {
        this.BtnStart.Enabled = true;
        // Convert.ToInt32 accepts boxed numbers or numeric strings; for example, {1L, "7"} becomes
        // {1, 7}.
        int[] result = Array.ConvertAll(param, input => Convert.ToInt32(input));
        this.TheResults.Add(this.LastCheckedIndex, result);
        this.ShowResults();
        Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Rebuilds Lsv1 from all stored result sets as one ascending list without duplicates. For
    /// example, {4: [3,1], 6: [1,5]} shows rows 1, 3 and 5. With nothing stored it shows a message
    /// instead. Icons are reset, so done marks are lost on every rebuild.
    /// </summary>
    private void ShowResults()
    {
        List<int> resultFinal = new List<int>();
        foreach (int[] value in this.TheResults.Values)
            resultFinal.AddRange(value);
        this.Lsv1.Items.Clear();
        int[] results = resultFinal.Distinct().ToArray();
        if (results.Length == 0)
        {
            this.LblWt.Text = CultureResources.GetString(ConfigResources.FrmWta005);
        }
        else
        {
            this.LblWt.Text = string.Empty;
            foreach (int value in results.OrderBy(x => x))
            {
                ListViewItem it = new ListViewItem(string.Format(ConfigResources.TextBranchPosition, CultureResources.GetString(ConfigResources.FrmWta008), value));
                it.Tag = value;
                this.Lsv1.Items.Add(it);
                it.ImageKey = string.Empty;
                it.ImageIndex = -1;
            }
        }
    }

    /// <summary>
    /// Status code 3: param holds one bool per position, with position 1 at element 0. If positions
    /// 2 and 5 are checked and the flags are {false, true, false, false, false}, only 2 is reported
    /// and Start is enabled again. If no checked position is flagged, result rows get their plain
    /// text back and SetFinished or IniFinished is sent with the checked positions and all result
    /// tags.
    /// </summary>
    private void CheckPositions(object[] param, bool isConnected)
    {
        // When disconnected, only the message and controls change and nothing is sent.
        if (!isConnected)
        {
            this.LblWt.Text = CultureResources.GetString(ConfigResources.FrmWtd006);
            this.BtnStart.Enabled = true;
            this.Lsv2.Enabled = true;
        }
        else
        {
            object[] positions = this.GetPositions();
            List<int> positionSelected = new List<int>();
            foreach (int position in positions)
            {
                // A position beyond param's length throws IndexOutOfRangeException.
                if (((bool)(param[position - 1])))
                {
                    positionSelected.Add(position);
                }
            }
            if ((positionSelected.Count() == 0))
            {
                foreach (ListViewItem item in this.Lsv1.Items)
                {
                    item.Text = string.Format(ConfigResources.TextBranchPosition, CultureResources.GetString(ConfigResources.FrmWta008), (int)item.Tag);
                }
                object[] paramNames = this.GetAlltagNames();
                switch (this.TheOperation)
                {
                    case SetOperation.Setup:
                        {
                            ((IFormActionHandler)this).Handle(this, new WalkTestEventArgs(WalkTestAction.SetFinished, new object[] { positions, paramNames }));
                            break;
                        }
                    case SetOperation.PreSetup:
                        {
                            ((IFormActionHandler)this).Handle(this, new WalkTestEventArgs(WalkTestAction.IniFinished, new object[] { positions, paramNames }));
                            break;
                        }
                }
                Cursor.Current = Cursors.Default;
                this.BtnRetrieve.Enabled = true;
            }
            else
            {
                // Shows the flagged positions, joined by MsgSep, inside the primary text format.
                this.LblWt.Text = string.Format(Resources2.GetPrimaryText(), string.Join(ConfigResources.MsgSep, positionSelected.ToArray()));
                this.BtnRetrieve.Enabled = false;
                this.BtnStart.Enabled = true;
            }
        }
    }

    /// <summary>
    /// Tags of all result rows in display order, which is ascending after ShowResults.
    /// </summary>
    private object[] GetAlltagNames()
    {
        int count;
        object[] result = new object[this.Lsv1.Items.Count];
        count = 0;
        foreach (ListViewItem item in this.Lsv1.Items)
        {
            result[count] = item.Tag;
            count++;
        }
        return result;
    }

    /// <summary>
    /// Recovers each checked position number by parsing the second space-separated word of the row
    /// text instead of reading its Tag, so it depends on the TextBranchPosition format; a row text
    /// of one word leaves its slot null.
    /// </summary>
    private object[] GetPositions()
    {
        object[] result = new object[this.Lsv2.CheckedItems.Count];
        for (int i = 0; (i < this.Lsv2.CheckedItems.Count); i++)
        {
            string[] text = this.Lsv2.CheckedItems[i].Text.Split(' ');
            if (text.Length > 1)
            {
                result[i] = Convert.ToInt32(text[1].Trim());
            }
        }
        return result;
    }

    /// <summary>
    /// ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, which keep
    /// their defaults of 0 and 100 here.
    /// </summary>
    private void ShowProgress(int value)
    {
        this.PrgTest.Value = value;
        this.LblInformation.Text = string.Format(ConfigResources.FrmWt010, value);
    }

    /// <summary>
    /// Single exit for requests: each listed action is sent through the stored callback with the
    /// device fields from TheParameters, an empty int array, the action as an int and the event's
    /// parameters. Actions outside the list are dropped, ?.Invoke skips a missing callback, and e
    /// must be a WalkTestEventArgs.
    /// </summary>
    void IFormActionHandler.Handle(object sender, EventArgs e)
    {
        WalkTestAction action = ((WalkTestEventArgs)e).GetAction();
        switch (action)
        {
            case WalkTestAction.TestUid:
            case WalkTestAction.StopTest:
            case WalkTestAction.IniFinished:
            case WalkTestAction.InitialTest:
            case WalkTestAction.SetFinished:
            case WalkTestAction.StartTest:
            case WalkTestAction.Stop:
            case WalkTestAction.Retrieve:
                {
                    this.TheParameters.Action?.Invoke(this, new EventUdDevicePerformOperationParameters(this.TheParameters.DeviceIdentifier, this.TheParameters.DeviceType, this.TheParameters.CommandIdentifier, new int[0], (int)action, ((WalkTestEventArgs)e).GetParameters()));
                    break;
                }
        }
    }

    /// <summary>
    /// Clears both lists and all results, then sends Stop. If the progress bar has moved, the given
    /// test action is sent before Stop.
    /// </summary>
    private void PerformStopTest(WalkTestAction walkerTestAction)
    {
        this.Lsv2.Items.Clear();
        this.Lsv1.Items.Clear();
        this.TheResults.Clear();
        if ((this.PrgTest.Value > 0))
        {
            ((IFormActionHandler)this).Handle(this, new WalkTestEventArgs(walkerTestAction, new object[0]));
            ((IFormActionHandler)this).Handle(this, new WalkTestEventArgs(WalkTestAction.Stop, new object[0]));
        }
        else
        {
            ((IFormActionHandler)this).Handle(this, new WalkTestEventArgs(WalkTestAction.Stop, new object[0]));
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Lsv2 on the left holds positions with check boxes, Lsv1 on the right shows results, and the
    /// buttons and progress bar sit along the bottom; the Shown handler that starts each session is
    /// wired here.
    /// </summary>
    private void InitializeComponent()
    {
        this.BtnStop = new System.Windows.Forms.Button();
        this.PrgTest = new System.Windows.Forms.ProgressBar();
        this.BtnStart = new System.Windows.Forms.Button();
        this.BtnRetrieve = new System.Windows.Forms.Button();
        this.PnlResult = new System.Windows.Forms.Panel();
        this.LblResult = new System.Windows.Forms.Label();
        this.LblWt = new System.Windows.Forms.Label();
        this.LblInformation = new System.Windows.Forms.Label();
        this.Pnl = new System.Windows.Forms.Panel();
        this.Lsv1 = new System.Windows.Forms.ListView();
        this.tableColumn8 = new System.Windows.Forms.ColumnHeader();
        this.Lsv2 = new System.Windows.Forms.ListView();
        this.tableColumn9 = new System.Windows.Forms.ColumnHeader();
        this.PnlResult.SuspendLayout();
        this.Pnl.SuspendLayout();
        this.SuspendLayout();
        this.BtnStop.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
        this.BtnStop.Location = new System.Drawing.Point(397, 417);
        this.BtnStop.Name = nameof(BtnStop);
        this.BtnStop.Size = new System.Drawing.Size(75, 23);
        this.BtnStop.TabIndex = 3;
        this.BtnStop.Text = nameof(BtnStop);
        this.BtnStop.UseVisualStyleBackColor = true;
        this.BtnStop.Click += this.BtnStop_Click;
        this.PrgTest.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
        this.PrgTest.Location = new System.Drawing.Point(167, 417);
        this.PrgTest.Name = nameof(PrgTest);
        this.PrgTest.Size = new System.Drawing.Size(191, 23);
        this.PrgTest.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
        this.PrgTest.TabIndex = 4;
        this.BtnStart.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
        this.BtnStart.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.BtnStart.Location = new System.Drawing.Point(12, 417);
        this.BtnStart.Name = nameof(BtnStart);
        this.BtnStart.Size = new System.Drawing.Size(75, 23);
        this.BtnStart.TabIndex = 5;
        this.BtnStart.Text = nameof(BtnStart);
        this.BtnStart.UseVisualStyleBackColor = true;
        this.BtnStart.Click += this.BtnStart_Click;
        this.BtnRetrieve.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
        this.BtnRetrieve.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.BtnRetrieve.Location = new System.Drawing.Point(89, 417);
        this.BtnRetrieve.Name = nameof(BtnRetrieve);
        this.BtnRetrieve.Size = new System.Drawing.Size(75, 23);
        this.BtnRetrieve.TabIndex = 6;
        this.BtnRetrieve.Text = nameof(BtnRetrieve);
        this.BtnRetrieve.UseVisualStyleBackColor = true;
        this.BtnRetrieve.Click += this.BtnRetrieve_Click;
        this.PnlResult.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
        this.PnlResult.AutoScroll = true;
        this.PnlResult.AutoSize = true;
        this.PnlResult.BackColor = System.Drawing.SystemColors.ButtonFace;
        this.PnlResult.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.PnlResult.Controls.Add(this.LblResult);
        this.PnlResult.Controls.Add(this.LblWt);
        this.PnlResult.Location = new System.Drawing.Point(12, 12);
        this.PnlResult.Name = nameof(PnlResult);
        this.PnlResult.Size = new System.Drawing.Size(460, 43);
        this.PnlResult.TabIndex = 7;
        this.LblResult.AutoSize = true;
        this.LblResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        this.LblResult.Location = new System.Drawing.Point(3, 0);
        this.LblResult.Name = nameof(LblResult);
        this.LblResult.Size = new System.Drawing.Size(72, 24);
        this.LblResult.TabIndex = 5;
        this.LblResult.Text = nameof(LblResult);
        this.LblWt.AutoSize = true;
        this.LblWt.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        this.LblWt.Location = new System.Drawing.Point(4, 24);
        this.LblWt.Name = nameof(LblWt);
        this.LblWt.Size = new System.Drawing.Size(57, 17);
        this.LblWt.TabIndex = 3;
        this.LblWt.Text = nameof(LblWt);
        this.LblInformation.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
        this.LblInformation.AutoSize = true;
        this.LblInformation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
        this.LblInformation.Location = new System.Drawing.Point(364, 422);
        this.LblInformation.Name = nameof(LblInformation);
        this.LblInformation.Size = new System.Drawing.Size(24, 13);
        this.LblInformation.TabIndex = 8;
        this.LblInformation.Text = nameof(LblInformation);
        this.Pnl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.Pnl.Controls.Add(this.Lsv1);
        this.Pnl.Controls.Add(this.Lsv2);
        this.Pnl.Location = new System.Drawing.Point(12, 61);
        this.Pnl.Name = nameof(Pnl);
        this.Pnl.Padding = new System.Windows.Forms.Padding(3);
        this.Pnl.Size = new System.Drawing.Size(460, 350);
        this.Pnl.TabIndex = 9;
        this.Lsv1.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
        this.Lsv1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.tableColumn8 });
        this.Lsv1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        this.Lsv1.Location = new System.Drawing.Point(237, 6);
        this.Lsv1.MultiSelect = false;
        this.Lsv1.Name = nameof(Lsv1);
        this.Lsv1.ShowGroups = false;
        this.Lsv1.Size = new System.Drawing.Size(217, 338);
        this.Lsv1.TabIndex = 1;
        this.Lsv1.TabStop = false;
        this.Lsv1.UseCompatibleStateImageBehavior = false;
        this.Lsv1.View = System.Windows.Forms.View.Details;
        this.tableColumn8.Text = nameof(tableColumn8);
        this.tableColumn8.Width = 200;
        this.Lsv2.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
        this.Lsv2.CheckBoxes = true;
        this.Lsv2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.tableColumn9 });
        this.Lsv2.Cursor = System.Windows.Forms.Cursors.Default;
        this.Lsv2.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        this.Lsv2.Location = new System.Drawing.Point(8, 6);
        this.Lsv2.Name = nameof(Lsv2);
        this.Lsv2.ShowGroups = false;
        this.Lsv2.Size = new System.Drawing.Size(217, 338);
        this.Lsv2.TabIndex = 0;
        this.Lsv2.TabStop = false;
        this.Lsv2.UseCompatibleStateImageBehavior = false;
        this.Lsv2.View = System.Windows.Forms.View.Details;
        this.tableColumn9.Text = nameof(tableColumn9);
        this.tableColumn9.Width = 200;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoScroll = true;
        this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.ClientSize = new System.Drawing.Size(483, 452);
        this.Controls.Add(this.Pnl);
        this.Controls.Add(this.LblInformation);
        this.Controls.Add(this.PnlResult);
        this.Controls.Add(this.BtnRetrieve);
        this.Controls.Add(this.BtnStart);
        this.Controls.Add(this.PrgTest);
        this.Controls.Add(this.BtnStop);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "FrmWt";
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "FrmWt";
        this.Shown += this.WalkTestForm_Shown;
        this.PnlResult.ResumeLayout(false);
        this.PnlResult.PerformLayout();
        this.Pnl.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

/// <summary>
/// Maps a device type and command identifier to a form factory, so each pair shares one live form
/// instance until that form is disposed.
/// </summary>
internal sealed class ViewRouter
{
    // Fields
    private EventHandler<EventUdDevicePerformOperationParameters> performAction;
    /// <summary>
    /// Guards Initialize so views are registered once; registering a pair twice would throw from
    /// Dictionary.Add.
    /// </summary>
    private bool isInitialized;
    private readonly Dictionary<KeyValuePair<ATSDevices, int>, Func<IFormActionHandler>> factories;
    /// <summary>
    /// Serialises Initialize and the status updates in RouteViewChange.
    /// </summary>
    private readonly object syncRoot = new object();

    // Constructors
    internal ViewRouter()
    {
        this.factories = new Dictionary<KeyValuePair<ATSDevices, int>, Func<IFormActionHandler>>();
    }

    // Methods
    private IFormActionHandler GetView(ATSDevices deviceType, int commandIdentifier)
    {
        Func<IFormActionHandler> bound;
        // Unknown pairs return null, and RouteViewChange then ignores the change.
        if (!this.factories.TryGetValue(new KeyValuePair<ATSDevices, int>(deviceType, commandIdentifier), out bound))
        {
            return null;
        }
        return bound();
    }

    private void Register<T>(ATSDevices deviceType, int commandIdentifier, Func<T> provider) where T : Control, IFormActionHandler
    {
        // Each registration wraps the provider in its own LazyControl, so the form is built on
        // first lookup rather than at registration.
        this.factories.Add(new KeyValuePair<ATSDevices, int>(deviceType, commandIdentifier), new Func<IFormActionHandler>(new LazyControl<T>(provider).GetInstance));
    }

    private void RegisterViews()
    {
        // Command 10 opens the form in Setup mode and command 11 in PreSetup mode, both for
        // Transit devices.
        this.Register<WalkTestForm>(ATSDevices.Transit, 10, () => new WalkTestForm(SetOperation.Setup));
        this.Register<WalkTestForm>(ATSDevices.Transit, 11, () => new WalkTestForm(SetOperation.PreSetup));
    }

    /// <summary>
    /// Only the first call stores the callback and registers views; later calls return without
    /// change, even with another callback.
    /// </summary>
    internal void Initialize(EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        lock (this.syncRoot)
        {
            if (this.isInitialized)
                return;
            this.performAction = action;
            this.RegisterViews();
            this.isInitialized = true;
        }
    }

    /// <summary>
    /// For Operation, attaches the command and callback to the view and shows it as a dialog owned
    /// by commandControl. For ReportStatus, hands the object array to the view's status dispatcher.
    /// Other view actions are ignored, but the lookup still builds a view if none is alive.
    /// </summary>
    internal void RouteViewChange(Classic.CommandControl.CommandControl commandControl, EventUdDeviceControlViewChangedParameters viewChange)
    {
        IFormActionHandler view = this.GetView((ATSDevices)viewChange.DeviceType, viewChange.CommandIdentifier);
        if (view == null)
            return;
        switch (viewChange.ViewAction)
        {
            case ControlViewAction.Operation:
                {
                    ControlExtensions.InvokeSafe(commandControl, () =>
                    {
                        view.Perform(viewChange.DeviceIdentifier, viewChange.DeviceType, viewChange.CommandIdentifier, this.performAction);
                        view.Handle(commandControl);
                    });
                    break;
                }
            case ControlViewAction.ReportStatus:
                {
                    ControlExtensions.InvokeSafe(commandControl, () =>
                    {
                        lock (this.syncRoot)
                        {
                            // ObjectValue must be an object[] in the {code, data...} layout that
                            // the view's dispatcher expects.
                            view.Handle((object[])viewChange.ObjectValue);
                        }
                    });
                    break;
                }
        }
    }

    // Nested Types
    private sealed class LazyControl<T> where T : Control, IFormActionHandler
    {
        // Fields
        private readonly Func<T> provider;
        /// <summary>
        /// Current control, or null once it has been disposed.
        /// </summary>
        private T instance;

        // Constructors
        internal LazyControl(Func<T> provider)
        {
            this.provider = provider;
            this.instance = default(T);
        }

        // Methods
        internal T GetInstance()
        {
            // Returns the cached control unless it is missing or disposed. Otherwise it builds a
            // new one, watches it for disposal and stores it only if the slot is still empty. If
            // another thread stored one first, that one is returned instead.
            T current = this.instance;
            if ((current == null) || current.IsDisposed)
            {
                current = this.provider();
                current.Disposed += this.OnInstanceDisposed;
                T existing = Interlocked.CompareExchange<T>(ref this.instance, current, default(T));
                if (existing == null)
                    existing = current;
                current = existing;
            }
            return current;
        }

        private void OnInstanceDisposed(object sender, EventArgs e)
        {
            // Clears the slot only while it still holds the disposed control, so an older
            // control's event never clears a newer instance.
            Interlocked.CompareExchange<T>(ref this.instance, default(T), (sender as T));
        }
    }
}

/// <summary>
/// Small control that pairs an icon with a label; the icon comes from TheImages, whose entries 0, 1
/// and 2 are keyed Ok.png, Al.png and Ca.png.
/// </summary>
internal sealed class StatusIndicator : UserControl
{
    // Fields
    private bool isHighlighted;
    private IContainer components;
    private System.Windows.Forms.Label LblTest;
    private System.Windows.Forms.PictureBox Pib;
    private System.Windows.Forms.ImageList TheImages;

    // Constructors
    public StatusIndicator()
    {
        this.InitializeComponent();
        // Replaces the designer font with the generic sans-serif family at the same size.
        this.LblTest.Font = new System.Drawing.Font(new System.Drawing.FontFamily(GenericFontFamilies.SansSerif), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
    }

    // Properties
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
    [EditorBrowsableAttribute(EditorBrowsableState.Always)]
    [BindableAttribute(true)]
    [BrowsableAttribute(true)]
    public override string Text
    {
        // Text is routed to the label, so setting the control's Text changes the caption shown.
        get
        {
            return this.LblTest.Text;
        }

        set
        {
            this.LblTest.Text = value;
        }
    }

    // Methods
    public bool IsHighlighted()
    {
        return this.isHighlighted;
    }

    /// <summary>
    /// Sets the flag and shows image 0 when true and image 2 when false. Unlike the Mark methods,
    /// it does not marshal to the UI thread.
    /// </summary>
    public void SetHighlighted(bool value)
    {
        this.isHighlighted = value;
        this.Pib.Image = this.TheImages.Images[value ? 0 : 2];
    }

    /// <summary>
    /// When called from another thread, re-invokes itself on the UI thread through Invoke, which
    /// waits until it has run. It then shows image 0 and repaints at once with Refresh.
    /// </summary>
    public void MarkActive()
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new MethodInvoker(this.MarkActive));
        }
        else
        {
            this.isHighlighted = true;
            System.Drawing.Image img = this.TheImages.Images[0];
            if ((img != null))
            {
                this.Pib.Image = img;
            }
            this.Invalidate();
            this.Refresh();
        }
    }

    /// <summary>
    /// Works like MarkActive, but clears the flag and shows image 1.
    /// </summary>
    public void MarkInactive()
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new MethodInvoker(this.MarkInactive));
        }
        else
        {
            this.isHighlighted = false;
            System.Drawing.Image img = this.TheImages.Images[1];
            if ((img != null))
            {
                this.Pib.Image = img;
            }
            this.Invalidate();
            this.Refresh();
        }
    }

    /// <summary>
    /// Does the same as MarkInactive: clears the flag, shows image 1 and repaints.
    /// </summary>
    public void ResetState()
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new MethodInvoker(this.ResetState));
        }
        else
        {
            this.isHighlighted = false;
            System.Drawing.Image img = this.TheImages.Images[1];
            if ((img != null))
            {
                this.Pib.Image = img;
            }
            this.Invalidate();
            this.Refresh();
        }
    }

    private void ClrConnected_Load(object sender, EventArgs e)
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Loads the initial picture and the image list from the resource file of this type.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusIndicator));
        this.LblTest = new System.Windows.Forms.Label();
        this.Pib = new System.Windows.Forms.PictureBox();
        this.TheImages = new System.Windows.Forms.ImageList(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.Pib)).BeginInit();
        this.SuspendLayout();
        this.LblTest.AutoSize = true;
        this.LblTest.Location = new System.Drawing.Point(17, 1);
        this.LblTest.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
        this.LblTest.Name = nameof(LblTest);
        this.LblTest.Size = new System.Drawing.Size(35, 13);
        this.LblTest.TabIndex = 0;
        this.LblTest.Text = nameof(LblTest);
        this.Pib.Image = ((System.Drawing.Image)(resources.GetObject("PibIconMif.Image")));
        this.Pib.Location = new System.Drawing.Point(2, 1);
        this.Pib.Margin = new System.Windows.Forms.Padding(2);
        this.Pib.Name = nameof(Pib);
        this.Pib.Size = new System.Drawing.Size(11, 14);
        this.Pib.TabIndex = 1;
        this.Pib.TabStop = false;
        this.TheImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TheImages.ImageStream")));
        this.TheImages.TransparentColor = System.Drawing.Color.Transparent;
        this.TheImages.Images.SetKeyName(0, "Ok.png");
        this.TheImages.Images.SetKeyName(1, "Al.png");
        this.TheImages.Images.SetKeyName(2, "Ca.png");
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoSize = true;
        this.Controls.Add(this.Pib);
        this.Controls.Add(this.LblTest);
        this.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
        this.Name = "UserControlTest";
        this.Size = new System.Drawing.Size(170, 17);
        this.Load += this.ClrConnected_Load;
        ((System.ComponentModel.ISupportInitialize)(this.Pib)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
