using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BraleNix.Config;

/// <summary>
/// 
/// </summary>
internal static class LevelDisplay
{
    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    internal static Image LoadEmbeddedImage()
    {
        // Throws if the resource is missing, because the stream is then null.
        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("BraleNix.CommandControl.Resources.faster.jpg"))
        using (Image image = Image.FromStream(stream))
        {
            // Image.FromStream needs its stream kept open, so the image is copied into a Bitmap
            // before the stream is disposed.
            return new Bitmap(image);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    internal static string FormatLevelText(int? level, bool nullString)
    {
        if (level == null)
        {
            // A missing level gives "N/A" or an empty string, depending on nullString.
            return (nullString != false ? "N/A" : string.Empty);
        }

        return CultureResources.Format("frameAlignment", new object[] { level });
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    internal static string FormatLevelTextInvariant(int? level, bool nullString)
    {
        if (level == null)
        {
            return (nullString != false ? "N/A" : string.Empty);
        }

        return string.Format("{0}", level);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    internal static int GetLevelIndex(int? level)
    {
        var signal = GetSignalLevel(level);

        if (signal != SignalLevel.Unknown)
        {
            // Turns Level1 to Level6 into row indexes 0 to 5; Unknown gives -1, meaning no image
            // row.
            return (int)signal - 1;
        }

        return -1;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    internal static string GetLevelLabel(int? level)
    {
        return ToLabel(GetSignalLevel(level));
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="percent"></param>
    /// <returns></returns>
    internal static int GetPercentIndex(int? percent)
    {
        var signal = GetPercentLevel(percent);

        if (signal != SignalLevel.Unknown)
        {
            return (int)signal - 1;
        }

        return -1;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="percent"></param>
    /// <returns></returns>
    internal static string GetPercentLabel(int? percent)
    {
        return ToLabel(GetPercentLevel(percent));
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="e"></param>
    /// <param name="img"></param>
    /// <param name="row"></param>
    internal static void DrawLevelSubItem(DrawListViewSubItemEventArgs e, Image img, int row)
    {
        var r = e.Bounds;
        // Focused selection uses the highlight colour; unfocused selection uses the control colour
        // only if HideSelection is off.
        var brush = (e.Item.Selected == true && e.Item.ListView.Focused == true) ? SystemBrushes.Highlight : (e.Item.Selected == true && e.Item.ListView.HideSelection == false) ? SystemBrushes.Control : SystemBrushes.Window;
        var foreColor = (e.Item.Selected == true && e.Item.ListView.Focused == true) ? SystemColors.HighlightText : SystemColors.WindowText;

        e.Graphics.FillRectangle(brush, r);

        var width = img.Width;

        if (row != -1)
        {
            // The strip image holds 6 rows stacked vertically, one for each level.
            var height = img.Height / 6;
            var top = (int)((r.Height - height) / 2);
            e.Graphics.DrawImage(img, new Rectangle(r.Left + 2, r.Top + top, width, height), new Rectangle(0, height * row, width, height), GraphicsUnit.Pixel);
        }

        // The text starts 4 pixels after the icon width, even when no icon was drawn.
        TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, new Rectangle(r.Left + width + 4, r.Top, r.Width - width - 4, r.Height), foreColor, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
    }

    enum SignalLevel
    {
        Unknown,
        Level1,
        Level2,
        Level3,
        Level4,
        Level5,
        Level6,
    }

    static SignalLevel GetSignalLevel(int? level)
    {
        if (level == null)
        {
            return SignalLevel.Unknown;
        }

        // Thresholds fall in steps of 16 from -37, then 14 at the last. For example, -60 gives
        // Level4 and -99 gives Level1.
        if (level > -37)
        {
            return SignalLevel.Level6;
        }

        if (level > -53)
        {
            return SignalLevel.Level5;
        }

        if (level > -69)
        {
            return SignalLevel.Level4;
        }

        if (level > -85)
        {
            return SignalLevel.Level3;
        }

        if (level > -99)
        {
            return SignalLevel.Level2;
        }

        return SignalLevel.Level1;
    }


    static SignalLevel GetPercentLevel(int? spl)
    {
        if (spl == null)
        {
            return SignalLevel.Unknown;
        }

        // Steps of 20 percent. 0 and negative values give Level1, and 1 to 19 gives Level2.
        if (spl >= 80)
        {
            return SignalLevel.Level6;
        }

        if (spl >= 60)
        {
            return SignalLevel.Level5;
        }

        if (spl >= 40)
        {
            return SignalLevel.Level4;
        }

        if (spl >= 20)
        {
            return SignalLevel.Level3;
        }

        if (spl >= 1)
        {
            return SignalLevel.Level2;
        }
        return SignalLevel.Level1;
    }

    static string ToLabel(SignalLevel level)
    {
        // Labels are shared by several levels: 5 and 6, and also 1 and 2, get the same text.
        switch (level)
        {
            case SignalLevel.Unknown: return string.Empty;
            case SignalLevel.Level5:
            case SignalLevel.Level6: return CultureResources.GetString("picord100");
            case SignalLevel.Level4: return CultureResources.GetString("picord300");
            case SignalLevel.Level3: return CultureResources.GetString("picord600");
            case SignalLevel.Level1:
            case SignalLevel.Level2: return CultureResources.GetString("picord1100");
        }

        return string.Empty;
    }
}
