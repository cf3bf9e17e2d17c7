using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Texts and images of the sensor list: signal (RSSI) and battery columns. The image strip is
/// not in the tree, so a blank strip stands in for it.
/// </summary>
internal static class FormatUtilities
{
    private const int ImageSize = 16;
    private const int ImageCount = 8;

    internal static Image GetImageStrip()
    {
        return new Bitmap(ImageSize * ImageCount, ImageSize);
    }

    internal static void DrawImage(DrawListViewSubItemEventArgs e, Image strip, int index)
    {
        if (index < 0)
            return;
        var source = new Rectangle(index * ImageSize, 0, ImageSize, ImageSize);
        var target = new Rectangle(e.Bounds.X, e.Bounds.Y, ImageSize, ImageSize);
        e.Graphics.DrawImage(strip, target, source, GraphicsUnit.Pixel);
    }

    internal static string GetSignalInfo(int? rssi, bool withUnit)
    {
        if (!rssi.HasValue)
            return string.Empty;
        return withUnit ? rssi.Value + " dBm" : rssi.Value.ToString();
    }

    internal static string GetStatusInfo(int? rssi)
    {
        return rssi.HasValue ? GetSignalImageIndex(rssi).ToString() + "/4" : string.Empty;
    }

    /// <summary>
    /// 0 (no signal) to 4 (strong); -1 when no value was read.
    /// </summary>
    internal static int GetSignalImageIndex(int? rssi)
    {
        if (!rssi.HasValue)
            return -1;
        int value = rssi.Value;
        if (value >= -60) return 4;
        if (value >= -70) return 3;
        if (value >= -80) return 2;
        if (value >= -90) return 1;
        return 0;
    }

    internal static string GetBatteryInfo(int? batteryState, bool withUnit)
    {
        if (!batteryState.HasValue)
            return string.Empty;
        return withUnit ? batteryState.Value + " %" : batteryState.Value.ToString();
    }

    internal static string GetBatteryVoltageInfo(int? batteryState)
    {
        return batteryState.HasValue ? batteryState.Value.ToString() : string.Empty;
    }

    /// <summary>
    /// Battery images follow the signal images in the strip: 5 (empty) to 7 (full).
    /// </summary>
    internal static int GetBatteryImageIndex(int? batteryState)
    {
        if (!batteryState.HasValue)
            return -1;
        if (batteryState.Value >= 66) return 7;
        if (batteryState.Value >= 33) return 6;
        return 5;
    }
}
