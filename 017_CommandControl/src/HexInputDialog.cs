using System;
using System.Linq;
using System.Windows.Forms;
using SYTELOR.Utilities.Api;

/// <summary>
/// Asks for the panel data of the power control command in hex: header (16 bytes), body (16 bytes,
/// or random ones) and footer, a key index and the enabled flag. The checksum is the sum of all
/// bytes.
/// </summary>
internal class HexInputDialog : Form, IPanelData
{
    private readonly IHexBytesConverter _converter;
    private readonly IRandomGenerator _generator;
    protected readonly TableLayoutPanel Layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
    private readonly TextBox _header = new TextBox { Width = 260 };
    private readonly TextBox _body = new TextBox { Width = 260 };
    private readonly TextBox _footer = new TextBox { Width = 260 };
    private readonly NumericUpDown _keyIndex = new NumericUpDown { Minimum = 0, Maximum = 255 };
    private readonly CheckBox _enabled = new CheckBox { Checked = true };
    private byte[] _headerBytes;
    private byte[] _bodyBytes;
    private byte[] _footerBytes;

    internal HexInputDialog(IHexBytesConverter converter, IRandomGenerator generator)
    {
        _converter = converter;
        _generator = generator;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MinimizeBox = false;
        MaximizeBox = false;
        AddRow("Header", _header);
        AddRow("Body", _body);
        AddRow("Footer", _footer);
        AddRow("Key", _keyIndex);
        AddRow("Enabled", _enabled);
        var random = new Button { Text = "Random" };
        random.Click += (sender, e) =>
        {
            var bytes = new byte[16];
            _generator.GetBytes(bytes);
            _body.Text = _converter.ConvertToString(bytes);
        };
        var ok = new Button { Text = "OK" };
        ok.Click += (sender, e) =>
        {
            if (Accept())
                DialogResult = DialogResult.OK;
        };
        var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        var buttons = new FlowLayoutPanel { AutoSize = true };
        buttons.Controls.AddRange(new Control[] { random, ok, cancel });
        Layout.Controls.Add(buttons);
        Layout.SetColumnSpan(buttons, 2);
        Controls.Add(Layout);
        CancelButton = cancel;
    }

    protected void AddRow(string caption, Control input)
    {
        Layout.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
        Layout.Controls.Add(input);
    }

    /// <summary>Parses the hex fields; a field that does not parse is marked and keeps the dialog open.</summary>
    protected virtual bool Accept()
    {
        return Parse(_header, 16, 16, out _headerBytes) & Parse(_body, 16, 16, out _bodyBytes) & Parse(_footer, 0, 16, out _footerBytes);
    }

    protected bool Parse(TextBox box, int minLen, int maxLen, out byte[] value)
    {
        var ok = _converter.TryParse(box.Text, minLen, maxLen, out value);
        box.BackColor = ok ? System.Drawing.SystemColors.Window : System.Drawing.Color.MistyRose;
        return ok;
    }

    public byte[] ReadHeader() => _headerBytes;

    public byte[] ReadBody() => _bodyBytes;

    public byte[] ReadFooter() => _footerBytes;

    public int GetLength() => _bodyBytes?.Length ?? 0;

    public int GetVersion() => 1;

    public int GetKeyIndex() => (int)_keyIndex.Value;

    public int GetChecksum() => new[] { _headerBytes, _bodyBytes, _footerBytes }.Where(b => b != null).SelectMany(b => b).Sum(b => b) & 0xFFFF;

    public bool IsValid() => _headerBytes != null && _bodyBytes != null && _footerBytes != null;

    public bool IsEnabled() => _enabled.Checked;
}

/// <summary>
/// The panel data of the hardware model: the plain panel data plus status, mode and option bytes
/// and the locked and visible flags.
/// </summary>
internal sealed class AdvancedHexInputDialog : HexInputDialog, IExtendedPanelData
{
    private readonly NumericUpDown _status = new NumericUpDown { Minimum = 0, Maximum = 255 };
    private readonly NumericUpDown _mode = new NumericUpDown { Minimum = 0, Maximum = 255 };
    private readonly NumericUpDown _option = new NumericUpDown { Minimum = 0, Maximum = 255 };
    private readonly CheckBox _locked = new CheckBox();
    private readonly CheckBox _visible = new CheckBox { Checked = true };

    internal AdvancedHexInputDialog(IHexBytesConverter converter, IRandomGenerator generator)
        : base(converter, generator)
    {
        AddRow("Status", _status);
        AddRow("Mode", _mode);
        AddRow("Option", _option);
        AddRow("Locked", _locked);
        AddRow("Visible", _visible);
    }

    public byte GetStatusByte() => (byte)_status.Value;

    public byte GetModeByte() => (byte)_mode.Value;

    public byte GetOptionByte() => (byte)_option.Value;

    public bool IsLocked() => _locked.Checked;

    public bool IsVisible() => _visible.Checked;
}

/// <summary>
/// Asks for the record value sent with the engineering control command.
/// </summary>
internal sealed class EditRecordDialog : Form
{
    private readonly NumericUpDown _value = new NumericUpDown { Minimum = 0, Maximum = 65535 };

    internal EditRecordDialog()
    {
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MinimizeBox = false;
        MaximizeBox = false;
        ClientSize = new System.Drawing.Size(220, 70);
        _value.SetBounds(12, 12, 196, 20);
        var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        ok.SetBounds(52, 40, 75, 23);
        var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        cancel.SetBounds(133, 40, 75, 23);
        Controls.AddRange(new Control[] { _value, ok, cancel });
        AcceptButton = ok;
        CancelButton = cancel;
    }

    internal int GetRecordValue() => (int)_value.Value;
}
