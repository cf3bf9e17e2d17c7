using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A status flag of the panel shown as a button: set (green), not set (grey) or unknown (cleared).
/// </summary>
internal sealed class StatusItemButton : Button
{
    internal StatusItemButton()
    {
        AutoSize = true;
        Clear();
    }

    internal void Enable()
    {
        Enabled = true;
        BackColor = Color.LightGreen;
    }

    internal void Disable()
    {
        Enabled = true;
        BackColor = Color.LightGray;
    }

    internal void Clear()
    {
        Enabled = false;
        UseVisualStyleBackColor = true;
    }
}
