/*
 * Encodes a screen image for a format that reports a 480 by 320 size. The image is converted to
 * 16-bit RGB565, rotated, flattened to raw pixel bytes and then compressed through UdXz into the
 * returned array. Preview runs only the RGB565 conversion, so the caller sees the reduced colour
 * depth without the rotation or compression. The failure log given to the constructor is passed to
 * each UdXz run.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using UdPluginApi.Utilities;
using ZalvaRel.Tools;

internal sealed class ImageConverter : IImageEncoder
{
    private readonly IUdFailureLog failureLog;

    internal ImageConverter(IUdFailureLog failureLog)
    {
        this.failureLog = failureLog;
    }

    string IImageEncoder.GetName()
    {
        return Resources.GetImageFormatName();
    }

    int IImageEncoder.GetWidth()
    {
        return 480;
    }

    int IImageEncoder.GetHeight()
    {
        return 320;
    }

    string IImageEncoder.GetExtension()
    {
        return ResourceStringDecoder.GetString(-523763104);
    }

    byte IImageEncoder.GetFormatVersion()
    {
        return 1;
    }

    int IImageEncoder.GetOffset()
    {
        return -32;
    }

    byte[] IImageEncoder.Encode(Image screen)
    {
        using (MemoryStream ms = new MemoryStream(GetPixelBytes(screen)))
            using (MemoryStream os = new MemoryStream())
            {
                // The uncompressed input holds width times height times two bytes, so a 480 by 320
                // screen gives 307,200 bytes.
                new UdXz(failureLog, ResourceStringDecoder.GetString(-523763083)).Execute(ms, os);
                return os.ToArray();
            }
    }

    Image IImageEncoder.Preview(Image screen)
    {
        return ConvertToRgb565(screen);
    }

    static Bitmap ConvertToRgb565(Image screen)
    {
        Bitmap bmp = new Bitmap(screen.Width, screen.Height, PixelFormat.Format16bppRgb565);
        using (Graphics g = Graphics.FromImage(bmp))
            g.DrawImageUnscaledAndClipped(screen, new Rectangle(0, 0, screen.Width, screen.Height));
        return bmp;
    }

    static byte[] GetPixelBytes(Image screen)
    {
        using (Bitmap bm = ConvertToRgb565(screen))
        {
            // A 90-degree rotation with an X flip swaps width and height, so a 480 by 320 image is
            // read as 320 columns by 480 rows.
            bm.RotateFlip(RotateFlipType.Rotate90FlipX);
            BitmapData bmd = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), ImageLockMode.ReadOnly, PixelFormat.Format16bppRgb565);
            try
            {
                byte[] bytes = new byte[bmd.Height * bmd.Width * 2];
                int t = 0;
                IntPtr p = bmd.Scan0;
                // Rows are copied one full stride at a time because Stride can include padding
                // past Width times two bytes. Only the first Width pixels of each row are kept.
                byte[] row = new byte[bmd.Stride];
                for (int y = 0; y < bmd.Height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(p, row, 0, bmd.Stride);
                    p += bmd.Stride;
                    for (int x = 0; x < bmd.Width; x++)
                    {
                        // Each pixel is read in the machine's byte order and written high byte
                        // first, so the output is big-endian RGB565.
                        ushort pixel = BitConverter.ToUInt16(row, x * 2);
                        bytes[t++] = (byte)(pixel >> 8);
                        bytes[t++] = (byte)pixel;
                    }
                }
                return bytes;
            }
            finally
            {
                // This runs in finally so the bits are unlocked even when copying throws.
                bm.UnlockBits(bmd);
            }
        }
    }
}
