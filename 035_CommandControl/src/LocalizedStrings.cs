// The part's string and image resources (LocalizedStrings.GetResource*), called by number: their resource
// file is in no part, and the resource names its methods read are hidden with it, so each text gives its
// number as text ("#n", hidden strings) and each image is a blank placeholder.
using System.Drawing;

internal static class LocalizedStrings
{
    private static string Text(int number)
    {
        return "#" + number;
    }

    private static Bitmap Image()
    {
        return new Bitmap(16, 16);
    }

    internal static Bitmap GetResourceIcon117() => Image();
    internal static Bitmap GetResourceIcon118() => Image();
    internal static Bitmap GetResourceImage011() => Image();
    internal static Bitmap GetResourceImage012() => Image();
    internal static Bitmap GetResourceImage013() => Image();
    internal static Bitmap GetResourceImage014() => Image();
    internal static Bitmap GetResourceImage015() => Image();
    internal static Bitmap GetResourceImage016() => Image();
    internal static Bitmap GetResourceImage017() => Image();
    internal static Bitmap GetResourceImage018() => Image();
    internal static Bitmap GetResourceImage080() => Image();
    internal static string GetResourceText007() => Text(7);
    internal static string GetResourceText009() => Text(9);
    internal static string GetResourceText019() => Text(19);
    internal static string GetResourceText021() => Text(21);
    internal static string GetResourceText022() => Text(22);
    internal static string GetResourceText023() => Text(23);
    internal static string GetResourceText024() => Text(24);
    internal static string GetResourceText025() => Text(25);
    internal static string GetResourceText026() => Text(26);
    internal static string GetResourceText027() => Text(27);
    internal static string GetResourceText053() => Text(53);
    internal static string GetResourceText059() => Text(59);
    internal static string GetResourceText060() => Text(60);
    internal static string GetResourceText061() => Text(61);
    internal static string GetResourceText062() => Text(62);
    internal static string GetResourceText063() => Text(63);
    internal static string GetResourceText064() => Text(64);
    internal static string GetResourceText065() => Text(65);
    internal static string GetResourceText070() => Text(70);
    internal static string GetResourceText072() => Text(72);
    internal static string GetResourceText073() => Text(73);
    internal static string GetResourceText076() => Text(76);
    internal static string GetResourceText081() => Text(81);
    internal static string GetResourceText082() => Text(82);
    internal static string GetResourceText083() => Text(83);
    internal static string GetResourceText090() => Text(90);
    internal static string GetResourceText096() => Text(96);
    internal static string GetResourceText097() => Text(97);
    internal static string GetResourceText098() => Text(98);
    internal static string GetResourceText101() => Text(101);
    internal static string GetResourceText102() => Text(102);
    internal static string GetResourceText103() => Text(103);
    internal static string GetResourceText104() => Text(104);
    internal static string GetResourceText109() => Text(109);
    internal static string GetResourceText110() => Text(110);
    internal static string GetResourceText112() => Text(112);
    internal static string GetResourceText113() => Text(113);
    internal static string GetResourceText114() => Text(114);
    internal static string GetResourceText115() => Text(115);
    internal static string GetResourceText119() => Text(119);
    internal static string GetResourceText120() => Text(120);
    internal static string GetResourceText121() => Text(121);
    internal static string GetResourceText122() => Text(122);
    internal static string GetResourceText126() => Text(126);
    internal static string GetResourceText127() => Text(127);
    internal static string GetResourceText128() => Text(128);
    internal static string GetResourceText129() => Text(129);
    internal static string GetResourceText130() => Text(130);
    internal static string GetResourceText131() => Text(131);
    internal static string GetResourceText132() => Text(132);
    internal static string GetResourceText133() => Text(133);
    internal static string GetResourceText134() => Text(134);
    internal static string GetResourceText135() => Text(135);
}
