using System;
using System.Windows.Forms;
using ConfigurationConfig.Customers;
using UdPluginApi.Utilities.CommonUsers;

/// <summary>
/// Edits the common-user settings of a customer: duress mode, PIN length and the range of user
/// numbers (a maximum of 0 means no maximum).
/// </summary>
internal sealed class CommonUsersEditor : UserControl
{
    private readonly ComboBox _duress = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
    private readonly NumericUpDown _pinLength = new NumericUpDown { Minimum = 0, Maximum = 16, Dock = DockStyle.Top };
    private readonly NumericUpDown _minimumUserNumber = new NumericUpDown { Minimum = 0, Maximum = int.MaxValue, Dock = DockStyle.Top };
    private readonly NumericUpDown _maximumUserNumber = new NumericUpDown { Minimum = 0, Maximum = int.MaxValue, Dock = DockStyle.Top };
    private bool _loading;

    public event EventHandler<EventArgs> CommonUsersChanged;

    public CommonUsersEditor()
    {
        _duress.Items.AddRange(Array.ConvertAll((UdCommonUsers.Duress[])Enum.GetValues(typeof(UdCommonUsers.Duress)), duress => (object)duress));
        Controls.Add(_maximumUserNumber);
        Controls.Add(_minimumUserNumber);
        Controls.Add(_pinLength);
        Controls.Add(_duress);
        _duress.SelectedIndexChanged += OnChanged;
        _pinLength.ValueChanged += OnChanged;
        _minimumUserNumber.ValueChanged += OnChanged;
        _maximumUserNumber.ValueChanged += OnChanged;
    }

    public CommonUsersSettings Data
    {
        get
        {
            int maximum = (int)_maximumUserNumber.Value;
            return new CommonUsersSettings(_duress.SelectedItem is UdCommonUsers.Duress duress ? duress : default(UdCommonUsers.Duress),
                                           (int)_pinLength.Value, (int)_minimumUserNumber.Value, maximum == 0 ? (int?)null : maximum);
        }
        set
        {
            _loading = true;
            _duress.SelectedItem = value.Duress;
            _pinLength.Value = value.PinLength;
            _minimumUserNumber.Value = value.MinimumUserNumber;
            _maximumUserNumber.Value = value.MaximumUserNumber ?? 0;
            _loading = false;
        }
    }

    /// <summary>
    /// The settings are valid when the maximum user number, if given, is not below the minimum.
    /// </summary>
    public bool Valid => _maximumUserNumber.Value == 0 || _maximumUserNumber.Value >= _minimumUserNumber.Value;

    private void OnChanged(object sender, EventArgs e)
    {
        if (!_loading)
        {
            CommonUsersChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
