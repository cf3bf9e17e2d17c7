using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.Utilities;
using UdPluginApi.Utilities;
using System.Linq;


/// <summary>
/// 
/// </summary>
internal sealed class ValueSelectDialog : Form
{
    private readonly Int32 m_pepId;
    private readonly Func<Int32> m_onValueRequest;
    private Func<Int32, String> m_format;
    private Boolean m_isEventOn;
    private Boolean m_editing;
    private Int32 m_tickcount;
    private readonly IUdFailureLog m_failureLog;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label m_valueLabel;
    private System.Windows.Forms.NumericUpDown m_splLimit;
    private System.Windows.Forms.Label m_placeLabel;
    private System.Windows.Forms.ComboBox m_place;
    private System.Windows.Forms.Button m_set;
    private System.Windows.Forms.TextBox m_text;
    private System.Windows.Forms.Button m_refresh;
    private System.Windows.Forms.Timer m_timer;

    /// <summary>
    /// 
    /// </summary>
    /// <param name="failureLog"></param>
    /// <param name="items"></param>
    /// <param name="pepId"></param>
    /// <param name="splLimit"></param>
    /// <param name="onValueRequest"></param>
    /// <param name="format"></param>
    internal ValueSelectDialog(IUdFailureLog failureLog, IEnumerable<IdName> items, Int32 pepId, Int32 splLimit, Func<Int32> onValueRequest, Func<Int32, String> format)
    {
        m_failureLog = failureLog;
        m_pepId = pepId;
        m_onValueRequest = onValueRequest;
        m_format = format;

        this.InitializeComponent();

        // Sets the maximum before adding items, so the value stays inside the new range.
        m_splLimit.Maximum = splLimit;

        if (items != null) m_place.Items.AddRange(items.Select(item => new ZalvaRel.Configuration.ItemData(item.Name, item.Id, true)).ToArray());

        UpdateSplLimit();
        UpdatePlace();

        // Turned on only after setup, so the setup calls do not trigger a request.
        m_editing = true;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    internal Int32 GetSelectedValue()
    {
        return Convert.ToInt32(m_splLimit.Value);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="value"></param>
    internal void SetSelectedValue(Int32 value)
    {
        // Throws ArgumentOutOfRangeException outside Minimum to Maximum.
        m_splLimit.Value = value;
        UpdatePlace();
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    internal ItemIndex GetSelectedItemIndex()
    {
        if (m_place.SelectedIndex < 0) return ItemIndex.UnInitialised;
        return (ItemIndex)(m_place.SelectedItem as ZalvaRel.Configuration.ItemData).index;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="value"></param>
    internal void SetSelectedItemIndex(ItemIndex value)
    {
        ZalvaRel.Configuration.ItemData item = null;

        foreach (ZalvaRel.Configuration.ItemData i in m_place.Items)
        {
            if (i.index == (Int32)value)
            {
                item = i;
                break;
            }
        }

        m_place.SelectedItem = item;
    }

    IUdFailureLog FailureLog()
    {
        return m_failureLog;
    }

    void UpdatePlace()
    {
        m_text.Text = String.Empty;
        // Marks this edit; an older answer carrying a different tick is ignored.
        m_tickcount = Environment.TickCount;
        m_isEventOn = true;
    }

    void Placed(Int32 value, Int32 tickcount)
    {
        try
        {
            RemoteValueContext context = new RemoteValueContext();
            context.owner = this;
            context.requestId = tickcount;
            context.label = m_format(value);

            // Only the newest request updates the text, so stale worker results are dropped.
            if (m_tickcount == context.requestId)
            {
                ControlExtensions2.InvokeSafely(this, context.Placed);
            }
        }
        catch (Exception exception)
        {
            if (FailureLog().LogOn == true)
            {
                FailureLog().Write(String.Format("{0}", exception));
            }
        }
        finally
        {
            m_editing = true;
        }
    }

    void Ticker()
    {
        RefreshContext context = new RefreshContext();
        context.owner = this;

        // TickCount subtraction stays correct across wrap-around.
        var milliseconds = Environment.TickCount - m_tickcount;

        // Waits 800 ms after the last change before requesting. m_editing stays false while a
        // request runs, so requests do not overlap.
        if (m_editing == true && m_isEventOn == true && milliseconds >= 800)
        {
            m_isEventOn = false;
            m_editing = false;

            context.startTick = m_tickcount;
            context.value = this.GetSelectedValue();

            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(context.Set));
        }
    }

    void UpdateSplLimit()
    {
        var limit = GetSelectedItemIndex();

        switch (limit)
        {
            case ItemIndex.Installer:
            case ItemIndex.Level2:
            case ItemIndex.Level3:
            case ItemIndex.Level4:
            // Lower levels allow Set only up to 1000; levels 6 to 8 always allow it; no selection
            // disables it.
            case ItemIndex.Level5: m_set.Enabled = this.GetSelectedValue() <= 1000; break;
            case ItemIndex.Level6:
            case ItemIndex.Level7:
            case ItemIndex.Level8: m_set.Enabled = true; break;
            default: m_set.Enabled = false; break;
        }
    }

    void m_refresh_Click(object sender, EventArgs e)
    {
        try
        {
            Int32 value = m_onValueRequest();

            // Values outside the control range are dropped silently instead of throwing.
            if (value >= m_splLimit.Minimum && value <= m_splLimit.Maximum)
            {
                m_splLimit.Value = value;
                UpdatePlace();
            }
        }
        catch (Exception exception)
        {
            if (FailureLog().LogOn == true)
            {
                FailureLog().Write(String.Format("{0}", exception));
            }
        }
    }

    void m_splLimit_ValueChanged(object sender, EventArgs e)
    {
        UpdateSplLimit();
        UpdatePlace();
    }

    void m_place_SelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdateSplLimit();
    }

    void m_timer_Tick(object sender, EventArgs e)
    {
        Ticker();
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
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValueSelectDialog));
        this.m_valueLabel = new System.Windows.Forms.Label();
        this.m_splLimit = new System.Windows.Forms.NumericUpDown();
        this.m_placeLabel = new System.Windows.Forms.Label();
        this.m_place = new System.Windows.Forms.ComboBox();
        this.m_set = new System.Windows.Forms.Button();
        this.m_text = new System.Windows.Forms.TextBox();
        this.m_refresh = new System.Windows.Forms.Button();
        this.m_timer = new System.Windows.Forms.Timer(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.m_splLimit)).BeginInit();
        this.SuspendLayout();
        // 
        // m_valueLabel
        // 
        resources.ApplyResources(this.m_valueLabel, "m_valueLabel");
        this.m_valueLabel.Name = "m_valueLabel";
        // 
        // m_splLimit
        // 
        resources.ApplyResources(this.m_splLimit, "m_splLimit");
        this.m_splLimit.Maximum = new decimal(new int[] { 65534, 0, 0, 0 });
        this.m_splLimit.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
        this.m_splLimit.Name = "m_splLimit";
        this.m_splLimit.Value = new decimal(new int[] { 1, 0, 0, 0 });
        this.m_splLimit.ValueChanged += new System.EventHandler(this.m_splLimit_ValueChanged);
        // 
        // m_placeLabel
        // 
        resources.ApplyResources(this.m_placeLabel, "m_placeLabel");
        this.m_placeLabel.Name = "m_placeLabel";
        // 
        // m_place
        // 
        resources.ApplyResources(this.m_place, "m_place");
        this.m_place.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.m_place.FormattingEnabled = true;
        this.m_place.Name = "m_place";
        this.m_place.SelectionChangeCommitted += new System.EventHandler(this.m_place_SelectionChangeCommitted);
        // 
        // m_set
        // 
        resources.ApplyResources(this.m_set, "m_set");
        this.m_set.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.m_set.Name = "m_set";
        this.m_set.UseVisualStyleBackColor = true;
        // 
        // m_text
        // 
        resources.ApplyResources(this.m_text, "m_text");
        this.m_text.Name = "m_text";
        this.m_text.ReadOnly = true;
        // 
        // m_refresh
        // 
        resources.ApplyResources(this.m_refresh, "m_refresh");
        this.m_refresh.Image = ((System.Drawing.Image)(ConfigValues.RefreshImage()));
        this.m_refresh.Name = "m_refresh";
        this.m_refresh.UseVisualStyleBackColor = true;
        this.m_refresh.Click += new System.EventHandler(this.m_refresh_Click);
        // 
        // m_timer
        // 
        this.m_timer.Enabled = true;
        this.m_timer.Tick += new System.EventHandler(this.m_timer_Tick);
        // 
        // ValueSelectDialog
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.m_refresh);
        this.Controls.Add(this.m_text);
        this.Controls.Add(this.m_set);
        this.Controls.Add(this.m_place);
        this.Controls.Add(this.m_placeLabel);
        this.Controls.Add(this.m_splLimit);
        this.Controls.Add(this.m_valueLabel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.Name = "ValueSelectDialog";
        ((System.ComponentModel.ISupportInitialize)(this.m_splLimit)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }


    sealed class RefreshContext
    {
        internal ValueSelectDialog owner;
        internal Int32 value;
        internal Int32 startTick;

        /// <summary>
        /// Runs on the thread pool and calls m_format there.
        /// </summary>
        internal void Set(Object data)
        {
            owner.Placed(value, startTick);
        }
    }

    sealed class RemoteValueContext
    {
        internal ValueSelectDialog owner;
        internal Int32 requestId;
        internal String label;

        /// <summary>
        /// Marshalled onto the UI thread through InvokeSafely before it touches m_text.
        /// </summary>
        internal void Placed()
        {
            owner.m_text.Text = label;
        }
    }
}
