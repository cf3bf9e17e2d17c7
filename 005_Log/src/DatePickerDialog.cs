/*
 * Dialog for picking one date: the constructor argument seeds the picker, and the picker's value
 * is copied into SelectedDate only when OK is clicked.
 */
using System;
using System.Windows.Forms;

internal sealed partial class DatePickerDialog : Form
{
    DateTime _timeValue;

    public DatePickerDialog()
    {
        InitializeComponent();
    }

    public DatePickerDialog(DateTime timeValue)
    {
        InitializeComponent();
        _timeValue = timeValue;
        _dateTimePicker.Value = timeValue;
    }

    // Accessors:

    /// <summary>
    /// Gets the selected date.
    /// </summary>
    public DateTime SelectedDate => _timeValue;

    // UI member methods:

    private void _btnOK_Click(object sender, EventArgs e)
    {
        // Cancel skips this handler, so SelectedDate keeps the seeded value.
        _timeValue = _dateTimePicker.Value;
    }
}
