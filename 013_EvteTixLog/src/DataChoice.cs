// Date dialog of the BraleNix log (005 DatePickerDialog), joined into EvteTix.Log under the name LogControl uses.
using System;
using System.Windows.Forms;

namespace EvteTix.Log
{
internal sealed partial class DataChoice : Form
{
    DateTime _timeValue;

    public DataChoice()
    {
        InitializeComponent();
    }

    public DataChoice(DateTime timeValue)
    {
        InitializeComponent();
        // This value is returned by GetDate unless OK replaces it.
        _timeValue = timeValue;
        _dateTimePicker.Value = timeValue;
    }

    // Accessors:

    /// <summary>
    /// Gets the selected date.
    /// </summary>
    public DateTime GetDate() => _timeValue;

    // UI member methods:

    private void _btnOK_Click(object sender, EventArgs e)
    {
        // Only OK copies the picker value, so Cancel keeps the constructor value.
        _timeValue = _dateTimePicker.Value;
    }
}
}
