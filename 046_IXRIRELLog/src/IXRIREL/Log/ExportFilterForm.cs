using System;
using System.Drawing;
using System.Windows.Forms;
using IXRIREL.Config;

namespace IXRIREL.Log
{
    /// <summary>
    /// Asks for the day up to which the log is backed up and then purged (joined from the ZENBEZA
    /// log's DatePickerForm).
    /// </summary>
    internal sealed class ExportFilterForm : Form
    {
        private DateTime selectedDate;

        private DateTimePicker datePicker;
        private Label dateLabel;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// GetSelectedDate returns this date until OK is pressed.
        /// </summary>
        public ExportFilterForm(DateTime date)
        {
            InitializeComponent();
            selectedDate = date;
            datePicker.Value = date;
        }

        public DateTime GetSelectedDate()
        {
            return selectedDate;
        }

        /// <summary>
        /// Cancel leaves the date passed in unchanged.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            selectedDate = datePicker.Value;
        }

        private void InitializeComponent()
        {
            datePicker = new DateTimePicker();
            dateLabel = new Label();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            dateLabel.AutoSize = true;
            dateLabel.Location = new Point(12, 15);
            dateLabel.Text = CultureResources.GetString(@":TitleBackup");
            datePicker.Format = DateTimePickerFormat.Short;
            datePicker.Location = new Point(12, 35);
            datePicker.Width = 200;
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(56, 70);
            okButton.Text = @"OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(OkButton_Click);
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(137, 70);
            cancelButton.Text = @"Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(224, 105);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(dateLabel);
            Controls.Add(datePicker);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Text = CultureResources.GetString(@":TitleBackup");
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
