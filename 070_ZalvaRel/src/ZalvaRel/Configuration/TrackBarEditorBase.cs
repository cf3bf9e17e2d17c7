/*
 * Provides a small form that picks an integer with a track bar between given bounds. It shows the
 * value as text, the bounds and a default as clickable labels, and optionally a Clear button.
 * Values may pass through a StringConverter: the bounds and the default go through their string
 * forms and the converter, and the shown text is the converter's string form. The text box doubles
 * as the state for GetResult, where empty text means no value. Closing the form closes the
 * drop-down of the editor service it was given.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ZalvaRel.Configuration
{
	public class TrackBarEditorBase : Form
	{
		private object minValue;

		private object maxValue;

		private object defaultValue;

		private System.ComponentModel.StringConverter typeConverter;

		private IWindowsFormsEditorService editorService;

		private IContainer components;

		private TrackBar trackBar;

		private TextBox textBox;

		private Label lblMax;

		private Label lblMin;

		private Label lblDefault;

		private Button btnClear;

		public TrackBarEditorBase()
		{
			this.InitializeComponent();
		}

		public TrackBarEditorBase(object value, object min, object max, object defaultValue, System.ComponentModel.StringConverter typeConverter, IWindowsFormsEditorService fes, bool clearButton)
		{
			this.InitializeComponent();

			this.minValue = min;
			this.maxValue = max;
			this.defaultValue = defaultValue;
			this.typeConverter = typeConverter;
			this.editorService = fes;
			this.btnClear.Visible = clearButton;

			if (typeConverter != null)
			{
				this.trackBar.Minimum = Convert.ToInt32(typeConverter.ConvertFrom(null, null, min.ToString()));
				this.trackBar.Maximum = Convert.ToInt32(typeConverter.ConvertFrom(null, null, max.ToString()));
			}
			else
			{
				this.trackBar.Minimum = Convert.ToInt32(min);
				this.trackBar.Maximum = Convert.ToInt32(max);
			}
			// A value whose string form is empty counts as no value: the text stays empty, so
			// GetResult reports null until the bar is moved.
			if (!value.ToString().Equals(String.Empty, StringComparison.CurrentCultureIgnoreCase))
			{
				if (typeConverter != null)
				{
					this.textBox.Text = typeConverter.ConvertTo(null, null, value, typeof (string)).ToString();
				}
				else
				{
					this.textBox.Text = value.ToString();
				}

				// A value outside the bounds makes TrackBar throw ArgumentOutOfRangeException.
				// When the position changes, ValueChanged runs and rewrites the text from the bar.
				this.trackBar.Value = Convert.ToInt32(value);
			}
			this.lblMin.Text = min.ToString();
			this.lblMax.Text = max.ToString();
			this.lblDefault.Text = defaultValue.ToString();
		}

		/// <summary>
		/// Keeps the text in step with the bar on every move; with a converter, the integer is
		/// shown in the converter's string form.
		/// </summary>
		private void TrackBarValueChanged(object sender, EventArgs args)
		{
			var val = sender as TrackBar;
			if (this.typeConverter != null)
			{
				this.textBox.Text = this.typeConverter.ConvertTo(null, null, val.Value, typeof (string)).ToString();
				return;
			}
			this.textBox.Text = val.Value.ToString();
		}

		/// <summary>
		/// Null when the text is empty (no starting value, or Clear was pressed); otherwise the
		/// bar's position, e.g. 7 when the bar sits at 7.
		/// </summary>
		public int? GetResult
		{
			get
			{
				if (this.textBox.Text.Equals(String.Empty, StringComparison.CurrentCultureIgnoreCase))
				{
					return null;
				}
				return this.trackBar.Value;
			}
		}

		private void LblMinClick(object sender, EventArgs args)
		{
			this.trackBar.Value = this.trackBar.Minimum;
		}

		private void LblMaxClick(object sender, EventArgs args)
		{
			this.trackBar.Value = this.trackBar.Maximum;
		}

		/// <summary>
		/// Any close, including the one Clear triggers, ends the editor service's drop-down, so
		/// DropDownControl in the calling editor returns.
		/// </summary>
		private void EditorFormClosed(object sender, FormClosedEventArgs args)
		{
			this.editorService.CloseDropDown();
		}

		private void LblDefaultClick(object sender, EventArgs args)
		{
			if (this.typeConverter != null)
			{
				// This path converts the default's string form through the converter, then to int,
				// as the constructor does for the bounds.
				this.trackBar.Value = Convert.ToInt32(this.typeConverter.ConvertFrom(null, null, this.defaultValue.ToString()));
				return;
			}
			this.trackBar.Value = Convert.ToInt32(this.defaultValue);
		}

		/// <summary>
		/// The bar moves first, and its ValueChanged may write a number into the text. Only then is
		/// the text emptied, so GetResult yields null, and the form closes; swapping the first two
		/// steps would leave a number behind.
		/// </summary>
		private void BtnClearClick(object sender, EventArgs args)
		{
			this.trackBar.Value = this.trackBar.Minimum;
			this.textBox.Text = String.Empty;
			this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls, applies their layout from the class resources, and wires the bar's
		/// value change and each label's click to the handlers above. The text box is read-only, so
		/// only the bar and the labels change it.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof (TrackBarEditorBase));

			this.trackBar = new TrackBar();

			this.textBox = new TextBox();
			this.lblMax = new Label();
			this.lblMin = new Label();
			this.lblDefault = new Label();

			this.btnClear = new Button();

			((ISupportInitialize) (this.trackBar)).BeginInit();
			this.SuspendLayout();
			resources.ApplyResources(this.trackBar, StringTable.mp(-649237412));
			this.trackBar.Name = StringTable.mp(-649237412);
			this.trackBar.ValueChanged += this.TrackBarValueChanged;
			resources.ApplyResources(this.textBox, StringTable.mp(-649237396));
			this.textBox.Name = StringTable.mp(-649237396);
			this.textBox.ReadOnly = true;
			resources.ApplyResources(this.lblMax, StringTable.mp(-649239021));
			this.lblMax.Cursor = Cursors.Hand;
			this.lblMax.Name = StringTable.mp(-649239021);
			this.lblMax.Click += this.LblMaxClick;
			resources.ApplyResources(this.lblMin, StringTable.mp(-649237379));
			this.lblMin.Cursor = Cursors.Hand;
			this.lblMin.Name = StringTable.mp(-649237379);
			this.lblMin.Click += this.LblMinClick;
			resources.ApplyResources(this.lblDefault, StringTable.mp(-649237368));
			this.lblDefault.Cursor = Cursors.Hand;
			this.lblDefault.Name = StringTable.mp(-649237368);
			this.lblDefault.Click += this.LblDefaultClick;
			resources.ApplyResources(this.btnClear, StringTable.mp(-649237349));
			this.btnClear.Name = StringTable.mp(-649237349);
			this.btnClear.UseVisualStyleBackColor = true;
			this.btnClear.Click += this.BtnClearClick;
			resources.ApplyResources(this, StringTable.mp(-649239003));
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.lblDefault);
			this.Controls.Add(this.lblMin);
			this.Controls.Add(this.lblMax);
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.trackBar);
			this.MaximizeBox = false;
			this.Name = StringTable.mp(-649234486);
			this.FormClosed += this.EditorFormClosed;
			((ISupportInitialize) (this.trackBar)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
