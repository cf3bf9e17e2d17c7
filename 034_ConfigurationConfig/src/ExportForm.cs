using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using RalroLin;
using ZalvaRel.Extensions;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Resources = ConfigurationConfig.Properties.Resources;

/// <summary>
/// Fenster für die Einstellungen zur Mitschnittdatenübertragung.
/// </summary>
internal sealed class ExportForm : Form {
    private readonly IUdDbConnectionFactory dbCon;
    private readonly IUdFailureLog flog;
    private readonly Action<int> storeLastSpan;
    private int exportRunning;
    private ActivityLogCleaner exporter;
    private bool autoClose;
    private bool closeButtonPressed;

    private IContainer components = null;
    private Label timeSpanLabel;
    private NumericUpDown timeSpanPicker;
    private Label fileNameLabel;
    private TextBox fileNameTextBox;
    private Button browseButton;
    private ProgressBar progressBar;
    private Button startButton;
    private Label fromDateLabel;
    private Label statusLabel;

    /// <summary>
    /// Erstellt einen neuen Dialog.
    /// </summary>
    internal ExportForm(IUdDbConnectionFactory dbCon, IUdFailureLog flog, int lastSpan,
        Action<int> storeLastSpan)
    {
        this.dbCon = dbCon;
        this.flog = flog;
        this.storeLastSpan = storeLastSpan;
        // 0 means idle and 1 means an export is running; the start button, the closing handler and
        // ResetGui all read this flag.
        exportRunning = 0;

        InitializeComponent();

        string minTimeSpanText = ConfigurationManager.AppSettings[ConfigContent.MinTimeSpanConfigKey];
        // The config value can only lower the picker minimum, never raise it. A missing,
        // non-numeric or negative value keeps the designer minimum of 100.
        if (int.TryParse(minTimeSpanText, out int minTimeSpan) && (minTimeSpan >= 0) &&
            (minTimeSpan < timeSpanPicker.Minimum))
        {
            timeSpanPicker.Minimum = minTimeSpan;
        }

        // A stored span outside the picker range is ignored and the designer default of 366 stays,
        // because setting Value out of range would throw.
        if ((lastSpan >= timeSpanPicker.Minimum) && (lastSpan <= timeSpanPicker.Maximum))
            timeSpanPicker.Value = lastSpan;
        UpdateFromDate();
        UpdateButtons();
    }

    /// <summary>
    /// Zeigt das Datum an, das gerade im Hintergrund als Von-Datum verwendet wird.
    /// </summary>
    private void UpdateFromDate() {
        double days = Convert.ToDouble(timeSpanPicker.Value);
        // The span counts back from now in UTC. For example, 366 days before a UTC moment is
        // converted back to local time just to show the date.
        DateTime fromDateUtc = DateTime.Now.ToUniversalTime().AddDays(-days);
        fromDateLabel.Text = fromDateUtc.ToLocalTime().ToLongDateString();
    }

    /// <summary>
    /// Prüft, ob die ausgewählte Datei angelegt werden kann
    /// und aktiviert den Start-Button in diesem Falle.
    /// </summary>
    private void UpdateButtons() {
        // Start needs an idle exporter and a file name that resolves to an absolute path.
        startButton.Enabled = (exportRunning == 0) && (GetFullFileName() != null);
    }

    /// <summary>
    /// Ruft den absoluten Pfad ab, der als Export-Datei verwendet werden kann.
    /// </summary>
    /// <returns>
    /// Der absolute Pfad zur Export-Datei, die im Textfeld angegeben wurde,
    /// oder <b>null</b>, falls diese nicht verwendet werden kann.
    /// </returns>
    private string GetFullFileName() {
        try {
            string name = fileNameTextBox.Text;
            // GetFullPath throws on illegal characters or bad formats; the catch turns that into
            // null, so the start button stays disabled.
            return string.IsNullOrEmpty(name) ? null : Path.GetFullPath(name);
        } catch (Exception ex) {
            if (flog.LogOn)
                flog.Write(string.Format(Resources.InvalidFilePath, ex));
            return null;
        }
    }

    /// <summary>
    /// Setzt den Inhalt des Anzeige-Textfelds.
    /// </summary>
    /// <param name="text">Der neue Inhalt.</param>
    private void ShowStatusMessage(string text) {
        // Exporter callbacks can come from a worker thread, so every control update is marshalled
        // to the UI thread.
        this.InvokeIfRequired(delegate {
            statusLabel.Text = text;
        });
    }

    /// <summary>
    /// Setzt den Fortschrittsbalken.
    /// </summary>
    /// <param name="currentPlace">Der aktuelle Fortschritt.</param>
    private void ShowProgress(int currentPlace) {
        this.InvokeIfRequired(delegate {
            // The value must stay within the bar's Minimum and Maximum, or setting it throws.
            progressBar.Value = currentPlace;
        });
    }

    /// <summary>
    /// Zeigt eine Fehlermeldung an.
    /// </summary>
    /// <param name="ex">Die auszugebende Fehlermeldung.</param>
    private void ShowError(Exception ex) {
        this.InvokeIfRequired(delegate {
            // A null exception is the end of a successful export (ActivityLogCleaner); either end
            // frees the form, which closes after a written export or a close asked for meanwhile.
            if (ex != null)
                statusLabel.Text = Resources.Error + ex.Message;
            ResetGui();
            if ((ex == null && autoClose) || closeButtonPressed)
                Close();
        });
    }

    /// <summary>
    /// Stellt alle Eingabefelder zurück.
    /// </summary>
    private void ResetGui() {
        exporter = null;
        exportRunning = 0;
        startButton.Enabled = true;
        timeSpanPicker.Enabled = true;
        fileNameTextBox.Enabled = true;
        browseButton.Enabled = true;
    }

    /// <summary>
    /// Öffnet einen Datei-Auswahl-Dialog für die Export-Datei.
    /// </summary>
    private void BrowseButtonClick(object sender, EventArgs e) {
        using (SaveFileDialog saveDialog = new SaveFileDialog()) {
            // Gives the dialog the current path as a starting point, or an empty name when none is
            // valid.
            saveDialog.FileName = GetFullFileName() ?? string.Empty;
            saveDialog.CheckFileExists = false;
            saveDialog.CheckPathExists = true;
            saveDialog.OverwritePrompt = true;
            saveDialog.Filter = Resources.HtmlFileDialogFilter;
            if (saveDialog.ShowDialog(this) == DialogResult.OK) {
                fileNameTextBox.Text = saveDialog.FileName;
                UpdateButtons();
            }
        }
    }

    /// <summary>
    /// Erstellt den Schreiber für die Export-Datei.
    /// </summary>
    private IActivityLogger CreateXmlHandler(DateTime startDateUtc) {
        // Called by the exporter with its start date. It writes the report header with the span in
        // whole days and sets autoClose.
        ActivityReportWriter handler = new ActivityReportWriter(GetFullFileName(), true);
        DateTime nowDateUtc = DateTime.Now.ToUniversalTime();
        handler.WriteBackupReport(nowDateUtc, startDateUtc, Convert.ToInt32(timeSpanPicker.Value));
        autoClose = true;
        return handler;
    }

    /// <summary>
    /// Erstellt den Dateiname und startet die Übertragung.
    /// </summary>
    private void StartButtonClick(object sender, EventArgs e) {
        // export Aufruf vorbereiten und jegliche UI deaktivieren
        exportRunning = 1;
        startButton.Enabled = false;
        timeSpanPicker.Enabled = false;
        fileNameTextBox.Enabled = false;
        browseButton.Enabled = false;

        // The decimal picker value becomes whole days; this span is used for the export and stored
        // as the last span.
        int exportOkSpan = Convert.ToInt32(timeSpanPicker.Value);
        exporter = new ActivityLogCleaner(dbCon.CreateConnection(), flog, exportOkSpan,
            data => CreateXmlHandler(data));

        // Event-Handler registrieren
        exporter.AddErrorListener(ShowStatusMessage);
        exporter.AddErrorListener(ShowProgress);
        exporter.AddErrorListener(ShowError);

        // und den event-fähigen Export aufrufen
        exporter.Start();

        // The span is stored once the export has started, not when it finishes.
        storeLastSpan?.Invoke(exportOkSpan);
    }

    /// <summary>
    /// Möchte der Anwender das Fenster schließen, während gerade eine Übertragung stattfindet,
    /// sollte diese vorher gestoppt werden.
    /// </summary>
    private void CloseFormClosing(object sender, FormClosingEventArgs e) {
        // While an export runs the close is refused and a cancel is requested instead;
        // closeButtonPressed records the request.
        if (exportRunning == 1) {
            closeButtonPressed = true;
            exporter.Cancel();
            e.Cancel = true;
        }
    }

    /// <summary>
    /// Aktualisiert die Ausgabe.
    /// </summary>
    private void TimeSpanChanged(object sender, EventArgs e) {
        UpdateFromDate();
    }

    /// <summary>
    /// Der Text des Textfeldes wurde geändert.
    /// </summary>
    private void FileNameTextChanged(object sender, EventArgs e) {
        UpdateButtons();
    }

    /// <summary>
    /// Gibt die verwendeten Ressourcen frei.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    #region ### Windows Form Designer generated code ###
    private void InitializeComponent() {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ExportForm));
        timeSpanLabel = new Label();
        timeSpanPicker = new NumericUpDown();
        fileNameLabel = new Label();
        fileNameTextBox = new TextBox();
        browseButton = new Button();
        progressBar = new ProgressBar();
        startButton = new Button();
        fromDateLabel = new Label();
        statusLabel = new Label();
        ((ISupportInitialize) timeSpanPicker).BeginInit();
        SuspendLayout();
        //
        // timeSpanLabel
        //
        resources.ApplyResources(timeSpanLabel, "timeSpanLabel");
        timeSpanLabel.Name = "timeSpanLabel";
        //
        // timeSpanPicker
        //
        resources.ApplyResources(timeSpanPicker, "timeSpanPicker");
        timeSpanPicker.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
        timeSpanPicker.Minimum = new decimal(new int[] { 100, 0, 0, 0 });
        timeSpanPicker.Name = "timeSpanPicker";
        timeSpanPicker.Value = new decimal(new int[] { 366, 0, 0, 0 });
        timeSpanPicker.ValueChanged += TimeSpanChanged;
        //
        // fileNameLabel
        //
        resources.ApplyResources(fileNameLabel, "fileNameLabel");
        fileNameLabel.Name = "fileNameLabel";
        //
        // fileNameTextBox
        //
        resources.ApplyResources(fileNameTextBox, "fileNameTextBox");
        fileNameTextBox.Name = "fileNameTextBox";
        fileNameTextBox.TextChanged += FileNameTextChanged;
        //
        // browseButton
        //
        resources.ApplyResources(browseButton, "browseButton");
        browseButton.Name = "browseButton";
        browseButton.UseVisualStyleBackColor = true;
        browseButton.Click += BrowseButtonClick;
        //
        // progressBar
        //
        resources.ApplyResources(progressBar, "progressBar");
        progressBar.Name = "progressBar";
        //
        // startButton
        //
        resources.ApplyResources(startButton, "startButton");
        startButton.Name = "startButton";
        startButton.UseVisualStyleBackColor = true;
        startButton.Click += StartButtonClick;
        //
        // fromDateLabel
        //
        resources.ApplyResources(fromDateLabel, "fromDateLabel");
        fromDateLabel.Name = "fromDateLabel";
        //
        // statusLabel
        //
        resources.ApplyResources(statusLabel, "statusLabel");
        statusLabel.Name = "statusLabel";
        //
        // ExportForm
        //
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(statusLabel);
        Controls.Add(fromDateLabel);
        Controls.Add(startButton);
        Controls.Add(progressBar);
        Controls.Add(browseButton);
        Controls.Add(fileNameTextBox);
        Controls.Add(fileNameLabel);
        Controls.Add(timeSpanPicker);
        Controls.Add(timeSpanLabel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        Name = "ExportForm";
        FormClosing += CloseFormClosing;
        ((ISupportInitialize) timeSpanPicker).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion
}
