/*
 * Turns Wi-Fi RSSI and battery capacity readings into text, quality bands and image indices for
 * list-view cells. Both kinds of reading map onto SignalLevel bands. A band becomes a zero-based
 * row of a six-row icon strip, or one of four condition texts. DrawSignalCell paints the
 * background, the chosen icon row and then the text.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ZENBEZA.Config;

static partial class SignalHelper
{
    #region Static

    /// <summary>
    /// Copies the image into a new Bitmap, because an Image from FromStream needs its stream to
    /// stay open; the copy can outlive the disposed stream.
    /// </summary>
    internal static Image LoadResourceImage()
    {
        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceDecoder.GetString(1698608350)))
        {
            using (Image image = Image.FromStream(stream))
                return new Bitmap(image);
        }
    }

    /// <summary>
    /// With no reading, the text depends on bond: placeholder text when true, an empty string when
    /// false. Otherwise the value goes through the culture-aware formatter.
    /// </summary>
    internal static string FormatSignalText(Int32? rssi, bool bond)
    {
        if (!rssi.HasValue)
            return bond ? ResourceDecoder.GetString(1698608898) : string.Empty;
        return CultureResources.Format(ResourceDecoder.GetString(1698608917), rssi);
    }

    /// <summary>
    /// Same as FormatSignalText, except it uses string.Format with a different format resource.
    /// </summary>
    internal static string FormatSignalTextInvariant(Int32? rssi, bool bond)
    {
        if (!rssi.HasValue)
            return bond ? ResourceDecoder.GetString(1698608898) : string.Empty;
        return string.Format(ResourceDecoder.GetString(1698608999), rssi);
    }

    /// <summary>
    /// A missing reading gives -1, which DrawSignalCell treats as no icon. Any other band gives its
    /// enum value minus one as the strip row.
    /// </summary>
    internal static int GetSignalLevelIndex(Int32? rssi)
    {
        SignalLevel quality = GetRSSIQuality(rssi);
        if (quality == SignalLevel.None)
            return -1;

        return (int)quality - 1;
    }

    internal static string GetSignalLevelName(Int32? rssi)
    {
        return GetCondition(GetRSSIQuality(rssi));
    }

    internal static int GetQualityIndex(Int32? signal)
    {
        SignalLevel _state = GetCapacityQuality(signal);
        if (_state == SignalLevel.None)
            return -1;

        return (int)_state - 1;
    }

    internal static string GetQualityName(Int32? signal)
    {
        return GetCondition(GetCapacityQuality(signal));
    }

    /// <summary>
    /// The strip is split into six equal rows, and imageIndex picks one. For example, a 96-pixel
    /// strip has 16-pixel rows, index 2 takes source rows 32 to 47, and a 20-pixel cell centers it
    /// with a 2-pixel offset. Text starts after the full image width plus 4 pixels, even when no
    /// icon is drawn.
    /// </summary>
    internal static void DrawSignalCell(DrawListViewSubItemEventArgs e, Image image, int imageIndex)
    {
        const int delta = 2;

        Rectangle bounds = e.Bounds;

        // Highlight when the item is selected and the list has focus; the control color when it is
        // selected and the selection stays visible; otherwise the window color.
        Brush backgroundBrush = e.Item.Selected && e.Item.ListView.Focused ? SystemBrushes.Highlight
                            : e.Item.Selected && !e.Item.ListView.HideSelection ? SystemBrushes.Control
                            : SystemBrushes.Window;

        Color foregroundBrush = e.Item.Selected && e.Item.ListView.Focused ? SystemColors.HighlightText
                            : SystemColors.WindowText;
        //first
        e.Graphics.FillRectangle(backgroundBrush, bounds);

        var imageWidth = image.Width;
        //second
        if (imageIndex != -1)
        {
            var imageHeight = image.Height / 6;
            int imageOffset = (bounds.Height - imageHeight) / 2;
            e.Graphics.DrawImage(image,
                new Rectangle(bounds.Left + delta, bounds.Top + imageOffset, imageWidth, imageHeight),
                new Rectangle(0, imageHeight * imageIndex, imageWidth, imageHeight), GraphicsUnit.Pixel);
        }
        //last
        TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font,
            new Rectangle(bounds.Left + imageWidth + delta * 2, bounds.Top, bounds.Width - imageWidth - delta * 2, bounds.Height),
            foregroundBrush, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
    }

    #endregion Static

    #region Wifi

    /// <summary>
    /// Uses strict greater-than, so a value on a boundary falls into the lower band. For example,
    /// -53 is not above -53 but is above -69, so it gives NotBad.
    /// </summary>
    private static SignalLevel GetRSSIQuality(Int32? rssi)
    {
        if (!rssi.HasValue)
            return SignalLevel.None;
        else if (rssi > -37)
            return SignalLevel.Excellent;
        else if (rssi > -53)
            return SignalLevel.Good;
        else if (rssi > -69)
            return SignalLevel.NotBad;
        else if (rssi > -85)
            return SignalLevel.Poor;
        else if (rssi > -99)
            return SignalLevel.Bad;
        else
            return SignalLevel.Terrible;
    }

    /// <summary>
    /// Six bands become four texts: Excellent and Good share one text, and so do Bad and Terrible.
    /// </summary>
    private static string GetCondition(SignalLevel value)
    {
        switch (value)
        {
            case SignalLevel.None:
                return string.Empty;
            case SignalLevel.Excellent:
            case SignalLevel.Good:
                return CultureResources.GetString(ResourceDecoder.GetString(1698609000));
            case SignalLevel.NotBad:
                return CultureResources.GetString(ResourceDecoder.GetString(1698608967));
            case SignalLevel.Poor:
                return CultureResources.GetString(ResourceDecoder.GetString(1698608983));
            case SignalLevel.Bad:
            case SignalLevel.Terrible:
                return CultureResources.GetString(ResourceDecoder.GetString(1698609059));
            default:
                return string.Empty;
        }
    }

    #endregion Wifi

    #region Battery

    /// <summary>
    /// Uses inclusive lower bounds, so 80 is Excellent and 79 is Good. Zero or a negative value is
    /// Terrible.
    /// </summary>
    private static SignalLevel GetCapacityQuality(Int32? capacity)
    {
        if (!capacity.HasValue)
            return SignalLevel.None;
        else if (capacity >= 80)
            return SignalLevel.Excellent;
        else if (capacity >= 60)
            return SignalLevel.Good;
        else if (capacity >= 40)
            return SignalLevel.NotBad;
        else if (capacity >= 20)
            return SignalLevel.Poor;
        else if (capacity >= 1)
            return SignalLevel.Bad;
        else
            return SignalLevel.Terrible;
    }

    #endregion Battery
}
