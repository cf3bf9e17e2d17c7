using System;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using ZENBEZA.Config;
using ZalvaRel.Configuration;

internal sealed partial class KeyGenerationDialog : Form
{
    internal KeyGenerationDialog(TypeMaker maker, int encryptionData)
    {
        InitializeComponent();

        encryptionScheme.Text = Enum.GetName(maker.GetDefType(Stags.EncryptionScheme),encryptionData);
        buttonOk.Enabled = false;
    }

    internal string GetKey()
    {
        return sguardKey.Text ?? string.Empty;
    }

    internal void SetKey(string value)
    {
        sguardKey.Text = value;
    }

    /// <summary>
    /// Hex needs two digits per byte, so n=32 uses 16 random bytes; an odd n such as 5 takes 3
    /// bytes and trims to 5 digits.
    /// </summary>
    static string GetRandomHex(int n)
    {
        var rnd = RandomNumberGenerator.Create();
        var bytes = new byte[(n + 1) / 2];

        rnd.GetBytes(bytes);
        // ToString("x2") yields lowercase digits, which IsHex rejects, so a generated key does not
        // enable OK.
        return (string.Concat(bytes.Select(b => b.ToString("x2"))).Substring(0, n));
    }

    static bool IsHex(string text)
    {
        // Accepts only digits and uppercase A to F; an empty string passes.
        return text.All(c => (('0' <= c) && (c <= '9')) || (('A' <= c) && (c <= 'F')));
    }

    static bool IsRepeated(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }

        var previousChar = text[0];

        for (var i = 1; i < text.Length; ++i)
        {
            var currentChar = text[i];
            // Uses strict comparisons, so only digits 1 to 8 count; two of them in a row mark the
            // key.
            if ((('0' < currentChar) && (currentChar < '9')) && (('0' < previousChar) && (previousChar < '9')))
            {
                return true;
            }

            previousChar = currentChar;
        }

        return false;
    }

    bool IsConsecutive(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return false;
        }

        var previousChar = text[0];

        for (var i = 1; i < text.Length; ++i)
        {
            var currentChar = text[i];
            // Likewise only B to E count here, as uppercase letters.
            if ((('A' < currentChar) && (currentChar < 'F')) && (('A' < previousChar) && (previousChar < 'F')))
            {
                return true;
            }

            previousChar = currentChar;
        }
        return false;
    }

    bool IsSequential(string text)
    {
        // Lowercase letter runs only, case-sensitive; uppercase hex keys never match.
        return Regex.IsMatch(text, "(?:(?:abc|bcd|cde|def|efg|fgh|ghi|hij|ijk|jkl|klm|lmn|mno|nop|opq|pqr|qrs|rst|stu|tuv|uvw|vwx|wxy|xyz))");
    }

    private KeyStrength GetKeyStrength(string key)
    {
        // Strong needs all three tests to fail; failing only the letter-pair test gives Average.
        if (!IsSequential(key) && !IsRepeated(key) && !IsConsecutive(key))
        {
            return KeyStrength.Strong;
        }

        if (!IsSequential(key) && !IsRepeated(key))
        {
            return KeyStrength.Average;
        }

        return KeyStrength.Weak;
    }

    private enum KeyStrength
    {
        Strong = 1,
        Average = 2,
        Weak = 3
    }

    private void _ButtonRandom_Click(object sender, EventArgs e)
    {
        SetKey(GetRandomHex(32));
    }

    private void _TxtKey_TextChanged(object sender, EventArgs e)
    {
        var key = ((TextBox) sender).Text;
        var keyStrength = GetKeyStrength(key);

        SetKeyStrength(keyStrength);
        // OK requires exactly 32 uppercase hex digits, regardless of strength.
        buttonOk.Enabled = IsHex(key) && key.Length == 32;
    }

    private void SetKeyStrength(KeyStrength keyStrength)
    {
        // Clips the label to a 13 by 13 circle so it shows as a colored dot.
        var path = new System.Drawing.Drawing2D.GraphicsPath();
        path.AddEllipse(0, 0, 13, 13);
        keyStrengthLabel.Region = new System.Drawing.Region(path);
        keyStrengthLabel.Width = 13;
        keyStrengthLabel.Height = 13;

        switch (keyStrength)
        {
            case KeyStrength.Strong:
                keyStrengthLabel.ForeColor = System.Drawing.Color.Green;
                break;
            case KeyStrength.Average:
                keyStrengthLabel.ForeColor = System.Drawing.Color.Yellow;
                break;
            case KeyStrength.Weak:
                keyStrengthLabel.ForeColor = System.Drawing.Color.Red;
                break;
        }

        strengthValueLabel.Text = Enum.GetName(typeof(KeyStrength), keyStrength).ToString();
    }

    private void _FrmEncryption_FormClosing(object sender, FormClosingEventArgs e)
    {
        // On cancel the key text is cleared so GetKey returns an empty string.
        if (DialogResult == DialogResult.Cancel)
        {
            SetKey(string.Empty);
        }
    }
}
