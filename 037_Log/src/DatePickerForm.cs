/*
 * Shows a small fixed tool-window dialog for choosing a date, and hands the chosen date back
 * through GetSelectedDate after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed class DatePickerForm : Form
{
	private DateTime selectedDate;

	private IContainer components;

	private DateTimePicker datePicker;

	private Label dateLabel;

	private Button okButton;

	private Button cancelButton;

	public DatePickerForm()
	{
		InitializeComponent();
	}

	public DatePickerForm(DateTime date)
	{
		InitializeComponent();
		selectedDate = date;
	}

	public DateTime GetSelectedDate()
	{
		return selectedDate;
	}

	/// <summary>
	/// Runs only for OK. Cancel leaves selectedDate as the constructor set it, so callers need the
	/// dialog result to tell the two apart.
	/// </summary>
	private void OkButton_Click(object sender, EventArgs e)
	{
		selectedDate = datePicker.Value;
	}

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
		ComponentResourceManager resources = new ComponentResourceManager(typeof(DatePickerForm));
		datePicker = new DateTimePicker();
		dateLabel = new Label();
		okButton = new Button();
		cancelButton = new Button();
		SuspendLayout();
		datePicker.Format = DateTimePickerFormat.Short;
		resources.ApplyResources(datePicker, StringTable.GetString(1001659746));
		datePicker.Name = StringTable.GetString(1001659746);
		resources.ApplyResources(dateLabel, StringTable.GetString(1001659772));
		dateLabel.Name = StringTable.GetString(1001659772);
		okButton.DialogResult = DialogResult.OK;
		resources.ApplyResources(okButton, StringTable.GetString(1001659713));
		okButton.Name = StringTable.GetString(1001659713);
		okButton.UseVisualStyleBackColor = true;
		okButton.Click += new EventHandler(OkButton_Click);
		cancelButton.DialogResult = DialogResult.Cancel;
		resources.ApplyResources(cancelButton, StringTable.GetString(1001659734));
		cancelButton.Name = StringTable.GetString(1001659734);
		cancelButton.UseVisualStyleBackColor = true;
		AcceptButton = okButton;
		resources.ApplyResources(this, StringTable.GetString(1001659739));
		AutoScaleMode = AutoScaleMode.Font;
		CancelButton = cancelButton;
		Controls.Add(cancelButton);
		Controls.Add(okButton);
		Controls.Add(dateLabel);
		Controls.Add(datePicker);
		FormBorderStyle = FormBorderStyle.FixedToolWindow;
		Name = StringTable.GetString(1001659695);
		ResumeLayout(false);
		PerformLayout();
	}
}
