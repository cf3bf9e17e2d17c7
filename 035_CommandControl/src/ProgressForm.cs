/*
 * Progress dialog that shows either a status text or a progress bar, and lets listeners hold off
 * closing. Listeners registered through IDisplayState are stored in the form's Events list. A
 * button click or a close attempt raises them once and cancels the close. The form only really
 * closes when Reset calls CloseDialog, or at once when no listener is registered. All display
 * updates are marshalled to the UI thread through InvokeSafely.
 */
using System;
using System.Windows.Forms;
using UdPluginApi.Utilities;

internal sealed partial class ProgressForm : Form, IDisplayState
{
    private readonly IUdFailureLog _logger;
    private bool _dialogResultSet;
    private bool _formClosing;

    internal ProgressForm(IUdFailureLog logger)
    {
        this._logger = logger;
        this.InitializeComponent();
        this.button1.Visible = false;
        this.progressBar1.Visible = false;
        this.label2.Visible = true;
    }

    /// <summary>
    /// Key for the closing listeners in Events.
    /// </summary>
    private static object EventFormClosing = new object();

    void IDisplayState.AddEnabledChanged(EventHandler value)
    {
        this.Events.AddHandler(EventFormClosing, value);
    }

    void IDisplayState.RemoveEnabledChanged(EventHandler value)
    {
        this.Events.RemoveHandler(EventFormClosing, value);
    }

    void IDisplayState.SetStatus(string text)
    {
        this.InvokeSafely(this._logger, () =>
        {
            this.button1.Visible = false;
            this.progressBar1.Visible = false;
            this.label2.Visible = true;
            this.label2.Text = text;
        });
    }

    /// <summary>
    /// percent must lie within the bar's Minimum to Maximum range, or ProgressBar throws when the
    /// value is set.
    /// </summary>
    void IDisplayState.SetProgress(int percent)
    {
        this.InvokeSafely(this._logger, () =>
        {
            this.button1.Visible = false;
            this.progressBar1.Visible = true;
            this.label2.Visible = false;
            this.progressBar1.Value = percent;
        });
    }

    void IDisplayState.Reset()
    {
        this.InvokeSafely(this._logger, this.CloseDialog);
    }

    /// <summary>
    /// _formClosing makes the listeners fire at most once, and after CloseDialog nothing is raised.
    /// </summary>
    private void NotifyOfFormClosingIfHasHandlers()
    {
        if (!this._formClosing && !this._dialogResultSet)
        {
            EventHandler eventHandler = (EventHandler)this.Events[EventFormClosing];
            if (eventHandler != null)
            {
                this._formClosing = true;
                eventHandler(this, EventArgs.Empty);
            }
        }
    }

    private void button1_Click(object sender, EventArgs e)
    {
        this.NotifyOfFormClosingIfHasHandlers();
    }

    /// <summary>
    /// Without listeners, the close is accepted and both flags are latched. With listeners, every
    /// close is cancelled until CloseDialog has set _dialogResultSet.
    /// </summary>
    private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (this.Events[EventFormClosing] == null)
        {
            this._dialogResultSet = true;
            this._formClosing = true;
        }
        else
        {
            this.NotifyOfFormClosingIfHasHandlers();
        }

        e.Cancel = !this._dialogResultSet;
    }

    /// <summary>
    /// Sets the flag before Close so that the FormClosing handler lets the close through. Repeated
    /// calls do nothing.
    /// </summary>
    private void CloseDialog()
    {
        if (!this._dialogResultSet)
        {
            this._dialogResultSet = true;
            this.Close();
        }
    }
}
