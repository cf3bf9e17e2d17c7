/*
 * Serves resource data to the framework, and only images. Get casts the integer id to ImageKind,
 * and GetImage maps each kind to a bitmap from LocalizedStrings. Any other data type, or a kind
 * with no case, throws NotImplementedException. Returned images are not disposed here; the caller
 * owns them.
 */
using System;
using System.Drawing;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

/// <summary>
/// Provides resource data to the framework.
/// </summary>
internal sealed class ResourceDataProvider : IUdResourceDataProvider
{
    #region Public methods
    /// <summary>
    /// Gets an image.
    /// </summary>
    /// <param name="dataType"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    object IUdResourceDataProvider.Get(UdResourceDataType dataType, int id)
    {
        if (dataType == UdResourceDataType.Image)
        {
            // The cast is not range-checked, so an id that matches no ImageKind value reaches the
            // switch and ends at the throw after it.
            return GetImage((ImageKind)id);
        }//if
        // Every data type other than Image ends here.
        throw new NotImplementedException();
    }
    #endregion
    #region Private methods
    /// <summary>
    /// Gets images, does not dispose them after use; the control is responsible.
    /// </summary>
    /// <param name="identifier"></param>
    /// <returns></returns>
    private Image GetImage(ImageKind identifier)
    {
        switch (identifier)
        {
            case ImageKind.UdpmNonExtendedOrAdvancedPic:
                return LocalizedStrings.GetBitmapResource09();
            case ImageKind.UdpmNonExtendedOrAdvancedCorrupted:
                return LocalizedStrings.GetBitmapResource15();
            case ImageKind.UdpmInCommunicationPic:
                return LocalizedStrings.GetBitmapResource02();
            case ImageKind.HexKeyGracefullyScaled:
                return LocalizedStrings.GetBitmapResource13();
            // Logged and unlogged devices share one bitmap, so replacing it changes both.
            case ImageKind.DeviceLoggedpic:
            case ImageKind.DeviceUnloggedpic:
                return LocalizedStrings.GetBitmapResource04();
            case ImageKind.DeviceDisabledthemepic:
                return LocalizedStrings.GetBitmapResource12();
            case ImageKind.DeviceUnloggedthemepic:
            // Both kinds return the same bitmap, like the 32x32 pair below.
            case ImageKind.DeviceUnloggedthemepicAlt:
                return LocalizedStrings.GetBitmapResource07();
            case ImageKind.UdpmNonConfiguredPic:
                return LocalizedStrings.GetBitmapResource14();
            case ImageKind.UdpmNonExtendedOrAdvancedPic_32x32:
            case ImageKind.UdpmNonExtendedOrAdvancedPic_32x32Alt:
                return LocalizedStrings.GetBitmapResource08();
            case ImageKind.DeviceUnloggedpic_32x32:
                return LocalizedStrings.GetBitmapResource01();
            case ImageKind.DeviceDisabledthemepic_32x32:
                return LocalizedStrings.GetBitmapResource05();
            case ImageKind.DeviceUnloggedthemepic_32x32:
                return LocalizedStrings.GetBitmapResource10();
            case ImageKind.UdpmNonConfiguredPic_32x32:
                return LocalizedStrings.GetBitmapResource03();
        }//switch
        // Reached by any kind not listed above, so a value added to ImageKind needs a case here or
        // Get throws.
        throw new NotImplementedException();
    }
    #endregion
}
