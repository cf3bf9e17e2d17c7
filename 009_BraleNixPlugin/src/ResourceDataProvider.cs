/*
 * Serves images to the plugin host by integer key. Only the Image data type is handled; any other
 * type throws NotImplementedException. Img maps each key to a localized image from
 * ResourceStrings.
 */
using System;
using System.Drawing;
using UdPluginApi.Data;
using UdPluginApi.Plugin;

internal sealed class ResourceDataProvider : IUdResourceDataProvider
{
    public ResourceDataProvider() { }

    Object IUdResourceDataProvider.Get(UdResourceDataType _type, Int32 _key)
    {
        if (_type == UdResourceDataType.Image)
            return Img(_key);
        throw new NotImplementedException();
    }

    /// <summary>
    /// Several keys share one image: for example 9, 11 and 12 all return LocalizedImage32, and
    /// 65540 returns the same image as 5002 and 5003. Keys absent from the switch, such as 8, fall
    /// to default and throw, and 5008 and 5010 throw explicitly.
    /// </summary>
    private Image Img(int _key)
    {
        switch (_key)
        {
            case 0: return ResourceStrings.LocalizedImage60();
            case 1: return ResourceStrings.LocalizedImage167();
            case 2: return ResourceStrings.LocalizedImage41();
            case 3: return ResourceStrings.LocalizedImage161();
            case 4: return ResourceStrings.LocalizedImage54();
            case 5: return ResourceStrings.LocalizedImage150();
            case 6: return ResourceStrings.LocalizedImage147();
            case 7: return ResourceStrings.LocalizedImage158();
            case 9: return ResourceStrings.LocalizedImage32();
            case 10: return ResourceStrings.LocalizedImage140();
            case 11: return ResourceStrings.LocalizedImage32();
            case 12: return ResourceStrings.LocalizedImage32();
            case 13: return ResourceStrings.LocalizedImage140();
            case 14: return ResourceStrings.LocalizedImage45();
            case 15: return ResourceStrings.LocalizedImage45();
            case 16: return ResourceStrings.LocalizedImage6();
            case 17: return ResourceStrings.LocalizedImage7();
            case 18: return ResourceStrings.LocalizedImage50();
            case 19: return ResourceStrings.LocalizedImage132();
            case 20: return ResourceStrings.LocalizedImage34();
            case 21: return ResourceStrings.LocalizedImage154();
            case 22: return ResourceStrings.LocalizedImage154();
            case 23: return ResourceStrings.LocalizedImage29();
            case 0x64: return ResourceStrings.LocalizedImage57();

            // These two keys are known but have no image, so callers get null rather than an
            // exception and must handle it.
            case 3140:
            case 3141:
                return null;

            // From here keys come in pairs that share an image. 5000 and 5001 match key 3, 5002
            // and 5003 match key 4, 5004 and 5005 match key 5, and 5006 and 5007 match key 6.
            case 5000:
            case 5001:
                return ResourceStrings.LocalizedImage161();
            case 5002:
            case 5003:
                return ResourceStrings.LocalizedImage54();
            case 5004:
            case 5005:
                return ResourceStrings.LocalizedImage150();
            case 5006:
            case 5007:
                return ResourceStrings.LocalizedImage147();
            case 5008:
            case 5010:
                throw new NotImplementedException();
            case 5009:
                return ResourceStrings.LocalizedImage163();
            case 5011:
                return ResourceStrings.LocalizedImage55();
            case 65540:
                return ResourceStrings.LocalizedImage54();
            case 65542:
                return ResourceStrings.LocalizedImage147();

            default:
                throw new NotImplementedException();
        }
    }
}
