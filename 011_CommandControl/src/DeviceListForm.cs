/*
 * Dialog that shows the sensor list and is driven from outside through ICommandExecutor calls.
 * Most of those calls package their arguments into a small state object or method reference and
 * hand it to UiThreadHelper.Invoke together with the form. The context call stores the CommandArgs
 * that OperationProcess later reads. Button clicks, form closing and thread-pool activation all
 * report back by raising that context's Action event with a ServiceActions value. Rows are
 * owner-drawn: the signal and battery columns get images from a shared strip, and other cells draw
 * normally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using EvteTix.CommandControl;
using EvteTix.Config;
using System.Threading;

internal sealed partial class DeviceListForm : Form, ICommandExecutor
{
    #region ctors

    /// <summary>
    /// Binds the start and cancel buttons to the shared click dispatcher, which sends the request matching
    /// whichever button raised it.
    /// </summary>
    public DeviceListForm()
    {
        InitializeComponent();
        m_Presenter = new DeviceListPresenter(this);
        m_ListViewController = new ListViewController(m_listViewSensor);
        // Both buttons share Execute(Object, EventArgs), which tells them apart by sender.
        contButton.Click += new EventHandler(((ICommandExecutor)this).Execute);
        cancelButton.Click += new EventHandler(((ICommandExecutor)this).Execute);
    }

    #endregion

    #region Interface Methods

    CommandArgs ICommandExecutor.Execute()
    {
        // Returns the stored context, which is null until one of the context setters has run.
        return m_UdContext;
    }

    void ICommandExecutor.Execute(CommandArgs args)
    {
        // Every OperationProcess call reads this field, so it must be set before buttons are
        // clicked or activation is queued.
        m_UdContext = args;
    }

    void ICommandExecutor.Execute(Object[] argObj)
    {
        ServiceCallArgs args = new ServiceCallArgs();
        args.Owner = this;
        // Unboxing needs exact types: element 0 must be a boxed Int16 and element 1 a Boolean,
        // else InvalidCastException. Fewer than five elements throws IndexOutOfRangeException.
        args.ErrorCode = (Int16)argObj[0];
        args.IsError = (Boolean)argObj[1];
        args.Title = (String)argObj[2];
        args.Text = (String)argObj[3];
        args.Detail = (String)argObj[4];
        UiThreadHelper.Invoke(this, new Action(args.Run));
    }

    void ICommandExecutor.PrepareQuery()
    {
        // Resets every row to disconnected with no readings.
        UiThreadHelper.Invoke(this, new Action(ResetItems));
    }

    void ICommandExecutor.Execute(Int32 a_Index)
    {
        Action action = new Action(new IndexState { Index = a_Index, Owner = this }.Run);
        UiThreadHelper.Invoke(this, action);
    }

    void ICommandExecutor.Pause()
    {
        UiThreadHelper.Invoke(this, new Action(ShowErrorConnected));
    }

    void ICommandExecutor.Execute(Int16 a_DeviceAddr)
    {
    }

    void ICommandExecutor.PrepareQuery(Int32 a_State)
    {
        OperationState state = new OperationState();
        state.Owner = this;
        // The integer is cast to ItemStateKind without a range check, so values outside its named
        // members pass through.
        state.State = (ItemStateKind)a_State;
        UiThreadHelper.Invoke(this, new Action(state.Run));
    }

    /// <summary>
    /// Wraps the context, ids and handler into CommandArgs and stores them through
    /// Execute(CommandArgs).
    /// </summary>
    void ICommandExecutor.Execute(IUdContext udContext, Int32 deviceId, Int32 commandId, EventHandler<EventUdDevicePerformOperationParameters> handler)
    {
        ((ICommandExecutor)this).Execute(new CommandArgs(UiThreadHelper.GetContext(udContext), deviceId, commandId, handler));
    }

    void ICommandExecutor.Execute(IWin32Window father)
    {
        Action action = new Action(new OwnerState { Owner = this, Window = father }.Run);
        UiThreadHelper.Invoke(this, action);
    }

    void ICommandExecutor.Execute(Object sender, EventArgs e)
    {
        // Compares sender by reference; any other source raises ServiceActions.None.
        if (sender == contButton)
            OperationProcess(ServiceActions.Start);
        else if (sender == cancelButton)
            OperationProcess(ServiceActions.Close);
        else
            OperationProcess(ServiceActions.None);           
    }

    void ICommandExecutor.Execute(Int32 a_Step, Object argObj)
    {
        EventArgsState state = new EventArgsState();
        state.Owner = this;
        // The as cast leaves Arguments null when argObj is not an object array. Only step 2
        // schedules anything; other steps build the state and drop it.
        state.Arguments = argObj as Object[];
        if (a_Step == 2)
            UiThreadHelper.Invoke(this, new Action(state.Run));
    }

    void ICommandExecutor.Execute(Int32 a_ProgressPercent, Object[] argObj, Byte[] userData)
    {
    }

    void ICommandExecutor.Execute(Object state)
    {
        // Activation runs on a thread-pool thread, so the Action handler is called off the
        // caller's thread; the state argument is ignored.
        ThreadPool.QueueUserWorkItem(new WaitCallback(Activate));
    }

    void ICommandExecutor.Resume()
    {
        Action action = new Action(ClearView);
        UiThreadHelper.Invoke(this, action);
    }

    void ICommandExecutor.Stop()
    {
        UiThreadHelper.Invoke(this, new Action(Close));
    }
    #endregion

    #region 이벤트 핸들러

    void ControlMonitor_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
        // OwnerDraw is on, so without this the headers would not be painted.
        e.DrawDefault = true;
    }

    void ControlMonitor_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
        // Each row's Tag must be an ItemState; a row without one makes the next line throw.
        ItemState oSensorItem = m_listViewSensor.Items[e.ItemIndex].Tag as ItemState;

        if (oSensorItem.IsConnected() || oSensorItem.IsError())
        {
            // Columns 2 and 4 are painted as images chosen from the RSSI and battery state out of
            // m_hBuffer, so the text SetItemValue put there is not drawn.
            switch (e.ColumnIndex)
            {
                case 2:
                    e.DrawBackground();
                    FormatUtilities.DrawImage(e, m_hBuffer, FormatUtilities.GetSignalImageIndex(oSensorItem.GetRssi()));
                    break;

                case 4:
                    e.DrawBackground();
                    FormatUtilities.DrawImage(e, m_hBuffer, FormatUtilities.GetBatteryImageIndex(oSensorItem.GetBatteryState()));
                    break;

                default:
                    e.DrawDefault = true;
                    break;
            }
        }
        else
        {
            // Disconnected, non-error rows draw their blanked text normally.
            e.DrawDefault = true;
        }
    }

    void ControlMonitor_FormClosed(object sender, FormClosedEventArgs e)
    {
        // Closing the form, by any means, reports Close to the context.
        OperationProcess(ServiceActions.Close);
    }

    #endregion

    #region private methods

    private void ResetItems()
    {
        // Rows stay in the list; each is only marked disconnected, given null readings and
        // repainted.
        foreach (ListViewItem item in m_listViewSensor.Items)
            ChangeRssi(item, false, null, null);
    }

    private void ShowErrorConnected()
    {
        // Hides the picture box and disables the start button before showing the modal message,
        // which is owned by this form.
        m_pictureBox.Visible = false;
        contButton.Enabled = false;
        MessageBox.Show(this, 
            CultureResources.GetString("MSG_CommTestError"),
            CultureResources.GetString("MSG_CaptionError"), 
            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    private void Activate(Object state)
    {
        // Exceptions are swallowed here because an unhandled exception on a thread-pool thread
        // ends the process.
        try
        {
            OperationProcess(ServiceActions.Activate);
        }
        catch (Exception)
        {
        }
    }

    private void ClearView()
    {
        // Items, groups and the group cache are cleared together so GetSensorGroup cannot hand
        // back a group no longer in the ListView. PrepareQuery(0) then runs the state-0 update
        // through the interface.
        m_listViewSensor.Items.Clear();
        m_listViewSensor.Groups.Clear();
        m_dicSensorGroup.Clear();
        ((ICommandExecutor)this).PrepareQuery(0);
    }

    #endregion

    #region private fields

    private CommandArgs m_UdContext;
    private readonly DeviceListPresenter m_Presenter;
    private readonly ListViewController m_ListViewController;
    /// <summary>
    /// Image strip shared by all sub-item image drawing, loaded once per form.
    /// </summary>
    private readonly Image m_hBuffer = FormatUtilities.GetImageStrip();
    /// <summary>
    /// Group cache keyed by description text; see GetSensorGroup.
    /// </summary>
    private readonly IDictionary<String, ListViewGroup> m_dicSensorGroup = new Dictionary<String, ListViewGroup>();

    #endregion

    #region Windows Form Designer generated code

    private IContainer components;
    private ListView m_listViewSensor;
    private Button contButton;
    private Button cancelButton;
    private ColumnHeader columnHeader1;
    private ColumnHeader columnHeader2;
    private ColumnHeader columnHeader4;
    private PictureBox m_pictureBox;
    private ColumnHeader columnHeader3;
    private ColumnHeader columnHeader5;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceListForm));
        this.m_listViewSensor = new ListView();
        this.columnHeader1 = new ColumnHeader();
        this.columnHeader2 = new ColumnHeader();
        this.columnHeader3 = new ColumnHeader();
        this.columnHeader4 = new ColumnHeader();
        this.columnHeader5 = new ColumnHeader();
        this.contButton = new Button();
        this.cancelButton = new Button();
        this.m_pictureBox = new PictureBox();
        ((ISupportInitialize)(this.m_pictureBox)).BeginInit();
        this.SuspendLayout();
        // 
        // m_listViewSensor
        // 
        resources.ApplyResources(this.m_listViewSensor, "m_listViewSensor");
        this.m_listViewSensor.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
        this.m_listViewSensor.FullRowSelect = true;
        this.m_listViewSensor.Name = "m_listViewSensor";
        this.m_listViewSensor.OwnerDraw = true;
        this.m_listViewSensor.UseCompatibleStateImageBehavior = false;
        this.m_listViewSensor.View = View.Details;
        this.m_listViewSensor.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.ControlMonitor_DrawColumnHeader);
        this.m_listViewSensor.DrawSubItem += new DrawListViewSubItemEventHandler(this.ControlMonitor_DrawSubItem);
        // 
        // columnHeader1
        // 
        resources.ApplyResources(this.columnHeader1, "columnHeader1");
        // 
        // columnHeader2
        // 
        resources.ApplyResources(this.columnHeader2, "columnHeader2");
        // 
        // columnHeader3
        // 
        resources.ApplyResources(this.columnHeader3, "columnHeader3");
        // 
        // columnHeader4
        // 
        resources.ApplyResources(this.columnHeader4, "columnHeader4");
        // 
        // columnHeader5
        // 
        resources.ApplyResources(this.columnHeader5, "columnHeader5");
        // 
        // contButton
        // 
        resources.ApplyResources(this.contButton, "contButton");
        this.contButton.Name = "contButton";
        this.contButton.UseVisualStyleBackColor = true;
        // 
        // cancelButton
        // 
        resources.ApplyResources(this.cancelButton, "cancelButton");
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // m_pictureBox
        // 
        resources.ApplyResources(this.m_pictureBox, "m_pictureBox");
        this.m_pictureBox.Name = "m_pictureBox";
        this.m_pictureBox.TabStop = false;
        // 
        // DeviceListForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.m_pictureBox);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.contButton);
        this.Controls.Add(this.m_listViewSensor);
        this.Name = "DeviceListForm";
        this.FormClosed += new FormClosedEventHandler(this.ControlMonitor_FormClosed);
        ((ISupportInitialize)(this.m_pictureBox)).EndInit();
        this.ResumeLayout(false);
    }

    #endregion
}
