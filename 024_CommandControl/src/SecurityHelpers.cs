using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;

[System.Diagnostics.DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class Resources2
{
    private static ResourceManager ResMgr;

    private static CultureInfo _Culture;

    internal Resources2() { }

    internal static ResourceManager GetResourceManager()
    {
        if (ResMgr == null)
        {
            ResMgr = new ResourceManager(StringResources.GetString(492849204), typeof(Resources2).Assembly);
        }
        return ResMgr;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return _Culture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        _Culture = culture;
    }

    internal static string GetPrimaryText()
    {
        return GetResourceManager().GetString(StringResources.GetString(492849211), _Culture);
    }

    internal static string GetSecondaryText()
    {
        return GetResourceManager().GetString(StringResources.GetString(492849175), _Culture);
    }

    internal static string GetCancelText()
    {
        return GetResourceManager().GetString(StringResources.GetString(492850165), _Culture);
    }

    internal static string GetOkText()
    {
        return GetResourceManager().GetString(StringResources.GetString(492850140), _Culture);
    }

    internal static string GetCloseText()
    {
        return GetResourceManager().GetString(StringResources.GetString(492850107), _Culture);
    }

    internal static string GetErrorText()
    {
        return GetResourceManager().GetString(StringResources.GetString(492850055), _Culture);
    }

    internal static Icon GetAppIcon()
    {
        return (Icon)GetResourceManager().GetObject(StringResources.GetString(492850043), _Culture);
    }

    internal static string GetTitleText()
    {
        return GetResourceManager().GetString(StringResources.GetString(492850028), _Culture);
    }
}

internal static class EmbeddedResourceLoader
{
    private static readonly Assembly OwnAssembly;

    static EmbeddedResourceLoader()
    {
        OwnAssembly = typeof(EmbeddedResourceLoader).Assembly;
    }

    /// <summary>
    /// Get a binary file's resources in bytes array from assembly.
    /// </summary>
    /// <param name="asm">The assembly.</param>
    /// <param name="type">The type of a class in the assembly.</param>
    /// <param name="name">The full name of the resource file.</param>
    /// <returns>A Stream</returns>
    internal static Stream OpenResourceStream(Assembly asm, Type type, string name)
    {
        Stream result = asm.GetManifestResourceStream(type, name);
        if (result != null)
        {
            return result;
        }

        if ((asm == null) || (type == null) || (name == null))
        {
            return result;
        }

        if (type.Assembly != OwnAssembly)
        {
            return result;
        }

        string res = FindResourceName(asm, type, name);

        if (res != null)
        {
            result = asm.GetManifestResourceStream(res);
        }

        return result;
    }

    private static byte Decrypt(byte theByte, ref byte index, byte addNum)
    {
        theByte = (byte)(theByte ^ addNum ^ (index ^ ((index & 1) << ((2 + index) & 3))));
        index = (byte)(index + 1);

        return theByte;
    }

    private static byte Decrypt(int theByte, ref byte index, byte addNum)
    {
        return Decrypt((byte)theByte, ref index, addNum);
    }

    private static int ComputeHash(string str)
    {
        uint chVal = 0u;
        foreach (byte b in Encoding.Unicode.GetBytes(str))
        {
            chVal += b;
            chVal += chVal << 10;
            chVal ^= chVal >> 6;
        }

        chVal += chVal << 3;
        chVal ^= chVal >> 11;
        chVal += chVal << 15;

        return (int)chVal;
    }

    private static int ComputeHash(byte itemType, string data)
    {
        byte num = itemType;
        if (num == 1)
        {
            return ComputeHash(data);
        }

        return 1282383;
    }

    private static string FindResourceName(Assembly asm, Type type, string name)
    {
        if ((type == null) || (name == null))
        {
            return null;
        }

        string resPath = "d6kX.gfTC.Ac";

        Stream resStream = OwnAssembly.GetManifestResourceStream(resPath);
        if (resStream == null)
        {
            return null;
        }

        using (Stream stream = resStream)
        {
            string fullName = type.FullName;
            if (fullName == null)
            {
                return null;
            }

            int plusIndex = fullName.IndexOf('+');
            if (plusIndex != -1)
            {
                fullName = fullName.Substring(0, plusIndex);
            }

            byte[] buffer = new byte[6];
            stream.Read(buffer, 1, 5);
            byte b2 = (byte)(((buffer[1] | (0x12 ^ (buffer[3] + buffer[2]))) + (buffer[2] >> 3)) | ((buffer[5] << 2) + (buffer[3] ^ 0x38)) | ((buffer[1] & 0xFC) ^ (buffer[4] << 7)));

            string[] arr = GetResourceNames(asm);
            if (arr == null || arr.Length == 0)
            {
                return null;
            }

            byte indexOfDecryKey = 5;
            while (true)
            {
                byte high = Decrypt(stream.ReadByte(), ref indexOfDecryKey, b2);
                byte low = Decrypt(stream.ReadByte(), ref indexOfDecryKey, b2);
                short a = (short)(high | (low << 8));
                byte b = Decrypt(stream.ReadByte(), ref indexOfDecryKey, b2);
                if (b == 2)
                {
                    break;
                }
                a -= 1;
                if (b == 1)
                {
                    int num2 = a + 3;
                    buffer = new byte[num2];
                    stream.Read(buffer, 3, a);
                    for (short i = 3; i != num2; i++)
                    {
                        buffer[i] = Decrypt((int)buffer[i], ref indexOfDecryKey, b2);
                    }
                }
                else
                {
                    stream.Seek(a, SeekOrigin.Current);
                    indexOfDecryKey = (byte)(indexOfDecryKey + a);
                }

                if (b == 1)
                {
                    int num3 = buffer[15] | (buffer[13] << 8);
                    if (fullName.Length == num3)
                    {
                        byte itemType = buffer[10];
                        int num4 = ComputeHash(itemType, fullName);
                        int num5 = buffer[16] | (buffer[8] << 8) | (buffer[12] << 16) | (buffer[14] << 24);
                        if (num4 == num5)
                        {
                            int num = buffer[3] | (buffer[4] << 8);
                            byte num8 = buffer[6];
                            int expected = buffer[5] | (buffer[7] << 8) | (buffer[9] << 16) | (buffer[11] << 24);
                            foreach (string str in arr)
                            {
                                if ((str.Length > num) && (str[num] == '.') && str.EndsWith(name, StringComparison.InvariantCulture))
                                {
                                    string text = str.Substring(0, num);
                                    int resCanRead = ComputeHash(num8, text);
                                    if ((resCanRead == expected) && (str.Length == ((num + 1) + name.Length)))
                                    {
                                        return str;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Get a img:Image resource from a image file's embedded binary resources.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="file"></param>
    /// <returns>ImageElement</returns>
    internal static Bitmap LoadBitmap(Type type, string file)
    {
        Stream stream = OpenResourceStream(type.Module.Assembly, type, file);
        if (stream == null)
        {
            return new Bitmap(type, file);
        }

        Bitmap result;
        using (stream)
        {
            result = new Bitmap(stream);
        }
        return result;
    }

    /// <summary>
    /// Get all the resources from assembly.
    /// </summary>
    /// <param name="asm">The assembly.</param>
    /// <returns>String array</returns>
    internal static string[] GetResourceNames(Assembly asm)
    {
        string[] result = asm.GetManifestResourceNames();

        return result;
    }
}
