/*
 * Describes one device image slot through IDeviceInfo and turns any image into the bytes that slot
 * takes. Each nested profile fixes a colour-depth byte, a width and height, and a localized title
 * through the base constructor. Thumbnail returns a 32-bit ARGB copy of the image. ImageBytes
 * makes the same copy, reads its pixel rows into a packed buffer and runs that buffer through UdXz
 * into a byte array.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using UdPluginApi.Utilities;
using ZalvaRel.Tools;

/// <summary>
/// Provides images and their formatting.
/// </summary>
internal abstract class ImageProfile : IDeviceInfo
{
    private readonly IUdFailureLog _log;
    private readonly byte _dest;
    private readonly int _width;
    private readonly int _height;
    private readonly string _image;

    /// <summary>
    /// The patch argument is kept as the title that Title returns, and dest is what ColorDepth
    /// returns.
    /// </summary>
    protected ImageProfile(IUdFailureLog log, byte dest, int width, int height, string patch)
    {
        this._log = log;
        this._dest = dest;
        this._width = width;
        this._height = height;
        this._image = patch;
    }

    string IDeviceInfo.Title()
    {
        return this._image;
    }

    int IDeviceInfo.Width()
    {
        return this._width;
    }

    int IDeviceInfo.Height()
    {
        return this._height;
    }

    string IDeviceInfo.FileName()
    {
        return StringDecoder.Decode(-721627548);
    }

    byte IDeviceInfo.ColorDepth()
    {
        return this._dest;
    }

    int IDeviceInfo.Channels()
    {
        return -32;
    }

    byte[] IDeviceInfo.ImageBytes(Image image)
    {
        using (var first = new MemoryStream(ConvertImageToARGB(image)))
        {
            using (var second = new MemoryStream())
            {
                // Reads from the packed ARGB buffer and writes into a fresh memory stream; the
                // stream's array is returned only after Execute has written all of its output.
                new UdXz(this._log, StringDecoder.Decode(-721627559)).Execute(first, second);
                return second.ToArray();
            }
        }
    }

    Image IDeviceInfo.Thumbnail(Image image)
    {
        return CreateArgbCopy(image);
    }

    private static Bitmap CreateArgbCopy(Image image)
    {
        // Copies the image into a new 32bpp ARGB bitmap of the same size, so later code can assume
        // four bytes per pixel whatever the source format was.
        var result = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
        using (Graphics g = Graphics.FromImage(result))
        {
            // Draws at the source's own pixel size, clipped to the rectangle, so image resolution
            // cannot rescale the copy.
            g.DrawImageUnscaledAndClipped(image, new Rectangle(0, 0, image.Width, image.Height));
        }

        return result;
    }

    private static byte[] ConvertImageToARGB(Image image)
    {
        Bitmap bitmap = CreateArgbCopy(image);

        try
        {
            // Lock the entire bitmap for reading in 32 bits per pixel ARGB format.
            BitmapData bitmapData = bitmap.LockBits(
                new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadOnly,
                PixelFormat.Format32bppArgb
            );

            try
            {
                // Holds exactly four bytes per pixel with no padding, so a 198 by 148 image gives
                // 198 × 148 × 4 = 117,216 bytes.
                byte[] pixels = new byte[bitmapData.Height * bitmapData.Width * 4];
                int destinationIndex = 0;
                // Sized to a whole locked row, including any stride padding, so each Marshal.Copy
                // reads one full row.
                var row = new byte[bitmapData.Stride];

                IntPtr pointer = bitmapData.Scan0;

                // Copy each row of pixels without the stride padding.
                for (int rowIndex = 0; rowIndex < bitmapData.Height; rowIndex++)
                {
                    Marshal.Copy(pointer, row, 0, bitmapData.Stride);
                    pointer += bitmapData.Stride;
                    // Keeps only the first Width × 4 bytes of each row and drops the padding.
                    // image.Width equals the copy's width because CreateArgbCopy sizes the copy
                    // from it.
                    Buffer.BlockCopy(row, 0, pixels, destinationIndex, image.Width * 4);

                    destinationIndex += image.Width * 4;
                }

                return pixels;
            }
            finally
            {
                // Unlocks the bits before the outer finally disposes the bitmap, so the lock is
                // released first even when the copy throws.
                bitmap.UnlockBits(bitmapData);
            }
        }
        finally
        {
            if (bitmap != null)
            {
                ((IDisposable)bitmap).Dispose();
            }
        }
    }

    /// <summary>
    /// Four of the six profiles use 198 by 148; BannerProfile uses 370 by 292 and TinyIconProfile
    /// 250 by 47.
    /// </summary>
    internal sealed class LargeIconProfile : ImageProfile
    {
        internal LargeIconProfile(IUdFailureLog log) :
            base(log, 16, 198, 148, ResourceStrings.LocalizedText9())
        {
        }
    }

    internal sealed class MediumIconProfile : ImageProfile
    {
        internal MediumIconProfile(IUdFailureLog log) :
            base(log, 17, 198, 148, ResourceStrings.LocalizedText10())
        {
        }
    }

    internal sealed class SmallIconProfile : ImageProfile
    {
        internal SmallIconProfile(IUdFailureLog log) :
            base(log, 18, 198, 148, ResourceStrings.LocalizedText11())
        {
        }
    }

    internal sealed class BannerProfile : ImageProfile
    {
        internal BannerProfile(IUdFailureLog log) :
            base(log, 2, 370, 292, ResourceStrings.LocalizedText13())
        {
        }
    }

    internal sealed class WideIconProfile : ImageProfile
    {
        internal WideIconProfile(IUdFailureLog log) :
            base(log, 19, 198, 148, ResourceStrings.LocalizedText12())
        {
        }
    }

    internal sealed class TinyIconProfile : ImageProfile
    {
        internal TinyIconProfile(IUdFailureLog log) :
            base(log, 1, 250, 47, ResourceStrings.LocalizedText14())
        {
        }
    }
}
