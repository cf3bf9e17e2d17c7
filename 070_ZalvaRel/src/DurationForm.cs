/*
 * Dialog that edits a duration in days, hours, minutes and seconds and keeps the total in
 * m_Result, read back with GetTotalSeconds. The constructor parses the initial value, Shown
 * spreads it over the controls, and each ValueChanged recomputes the total from all four fields. A
 * day count of 366 locks the other fields at zero.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// 日・時・分・秒で期間を入力するダイアログのクラスです。
/// </summary>
internal sealed class DurationForm : Form
{
	private int m_Result;
	private IContainer components;
	private NumericUpDown numericUpDownDay;
	private Label label1;
	private Label label2;
	private NumericUpDown numericUpDownHour;
	private NumericUpDown numericUpDownMinute;
	private NumericUpDown numericUpDownSecond;
	private Label label3;
	private Label label4;

	internal DurationForm(Object seconds)
	{
		InitializeComponent();

		Int32 temp;
		// The value's string form must be an integer: "90061" is kept, while null or "1.5" give 0.
		this.m_Result = Int32.TryParse(seconds != null ? seconds.ToString() : string.Empty, out temp) ? temp : 0;
	}

	internal Int32 GetTotalSeconds()
	{
		return m_Result;
	}

	private void SetTotalSeconds(Int32 value)
	{
		m_Result = value;
	}

	private void OnShown(Object sender, EventArgs e)
	{
		if (GetTotalSeconds() == 0)
		{
			this.numericUpDownDay.Value = 0;
			this.numericUpDownHour.Value = 0;
			this.numericUpDownMinute.Value = 0;
			this.numericUpDownSecond.Value = 0;
		}
		else
		{
			// For example 90061 seconds shows 1 day, 1 hour, 1 minute and 1 second; setting each
			// control fires its handler, which recomputes the total from the fields.
			TimeSpan ts = TimeSpan.FromSeconds(GetTotalSeconds());
			this.numericUpDownDay.Value = ts.Days;
			this.numericUpDownHour.Value = ts.Hours;
			this.numericUpDownMinute.Value = ts.Minutes;
			this.numericUpDownSecond.Value = ts.Seconds;
		}
	}

	private void OnDayValueChanged(Object sender, EventArgs e)
	{
		if (this.numericUpDownDay.Value == 366)
		{
			this.numericUpDownHour.Value = 0;
			this.numericUpDownMinute.Value = 0;
			this.numericUpDownSecond.Value = 0;
			this.numericUpDownHour.Enabled = false;
			this.numericUpDownMinute.Enabled = false;
			this.numericUpDownSecond.Enabled = false;
			// 366 days times 86,400 seconds gives 31,622,400.
			SetTotalSeconds(31622400);
			return;
		}
		this.numericUpDownHour.Enabled = true;
		this.numericUpDownMinute.Enabled = true;
		this.numericUpDownSecond.Enabled = true;

		// For example 2 days, 3 hours, 4 minutes and 5 seconds give 172,800 + 10,800 + 240 + 5 =
		// 183,845.
		Int32 seconds = (Int32)this.numericUpDownDay.Value * 24 * 60 * 60
			+ (Int32)this.numericUpDownHour.Value * 60 * 60
			+ (Int32)this.numericUpDownMinute.Value * 60
			+ (Int32)this.numericUpDownSecond.Value;
		SetTotalSeconds(seconds);
	}

	private void OnTimeValueChanged(Object sender, EventArgs e)
	{
		Int32 seconds = (Int32)this.numericUpDownDay.Value * 24 * 60 * 60
				+ (Int32)this.numericUpDownHour.Value * 60 * 60
				+ (Int32)this.numericUpDownMinute.Value * 60
				+ (Int32)this.numericUpDownSecond.Value;
		SetTotalSeconds(seconds);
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
		ComponentResourceManager resources = new ComponentResourceManager(typeof(DurationForm));
		this.numericUpDownDay = new NumericUpDown();
		this.label1 = new Label();
		this.label2 = new Label();
		this.numericUpDownHour = new NumericUpDown();
		this.numericUpDownMinute = new NumericUpDown();
		this.numericUpDownSecond = new NumericUpDown();
		this.label3 = new Label();
		this.label4 = new Label();
		((ISupportInitialize)(this.numericUpDownDay)).BeginInit();
		((ISupportInitialize)(this.numericUpDownHour)).BeginInit();
		((ISupportInitialize)(this.numericUpDownMinute)).BeginInit();
		((ISupportInitialize)(this.numericUpDownSecond)).BeginInit();
		this.SuspendLayout();
		//
		// numericUpDownDay
		//
		resources.ApplyResources(this.numericUpDownDay, "numericUpDownDay");
		this.numericUpDownDay.Maximum = new decimal(new int[] { 366, 0, 0, 0 });
		this.numericUpDownDay.Name = "numericUpDownDay";
		this.numericUpDownDay.ValueChanged += new EventHandler(this.OnDayValueChanged);
		//
		// label1
		//
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		//
		// label2
		//
		resources.ApplyResources(this.label2, "label2");
		this.label2.Name = "label2";
		//
		// numericUpDownHour
		//
		resources.ApplyResources(this.numericUpDownHour, "numericUpDownHour");
		this.numericUpDownHour.Maximum = new decimal(new int[] { 23, 0, 0, 0 });
		this.numericUpDownHour.Name = "numericUpDownHour";
		this.numericUpDownHour.ValueChanged += new EventHandler(this.OnTimeValueChanged);
		//
		// numericUpDownMinute
		//
		resources.ApplyResources(this.numericUpDownMinute, "numericUpDownMinute");
		this.numericUpDownMinute.Maximum = new decimal(new int[] { 59, 0, 0, 0 });
		this.numericUpDownMinute.Name = "numericUpDownMinute";
		this.numericUpDownMinute.ValueChanged += new EventHandler(this.OnTimeValueChanged);
		//
		// numericUpDownSecond
		//
		resources.ApplyResources(this.numericUpDownSecond, "numericUpDownSecond");
		this.numericUpDownSecond.Maximum = new decimal(new int[] { 59, 0, 0, 0 });
		this.numericUpDownSecond.Name = "numericUpDownSecond";
		this.numericUpDownSecond.ValueChanged += new EventHandler(this.OnTimeValueChanged);
		//
		// label3
		//
		resources.ApplyResources(this.label3, "label3");
		this.label3.Name = "label3";
		//
		// label4
		//
		resources.ApplyResources(this.label4, "label4");
		this.label4.Name = "label4";
		//
		// DurationForm
		//
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = AutoScaleMode.Font;
		this.Controls.Add(this.label4);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.numericUpDownSecond);
		this.Controls.Add(this.numericUpDownMinute);
		this.Controls.Add(this.numericUpDownHour);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.numericUpDownDay);
		this.Name = "DurationForm";
		this.Shown += new EventHandler(this.OnShown);
		((ISupportInitialize)(this.numericUpDownDay)).EndInit();
		((ISupportInitialize)(this.numericUpDownHour)).EndInit();
		((ISupportInitialize)(this.numericUpDownMinute)).EndInit();
		((ISupportInitialize)(this.numericUpDownSecond)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
