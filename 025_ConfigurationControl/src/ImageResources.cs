/*
 * Loads images embedded in this assembly and builds the image list from them. A resource name is a
 * fixed string-table prefix followed by the given name and is read through
 * GetManifestResourceStream. LoadImage and LoadBitmap differ only in their declared return type.
 * Each returns a copy made from a temporary bitmap, so nothing returned depends on the resource
 * stream, which is disposed before the method returns. CreateImageList calls LoadImage once per
 * entry, pairs each image with a string key and returns a new list on every call.
 */
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;

internal static class ImageResources
{
    /// <summary>
    /// The name is appended directly to the prefix, so it must match the rest of the embedded
    /// resource's name exactly; the lookup is case-sensitive.
    /// </summary>
    internal static System.Drawing.Image LoadImage(string name)
    {
        // A missing resource yields a null stream, and the Bitmap constructor then throws, so
        // callers get an exception rather than a null image.
        using(System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.ni(-593012205) + name))
        using(System.Drawing.Bitmap source = new System.Drawing.Bitmap(stream))
        {
            // GDI+ needs the stream behind a stream-loaded bitmap to stay open for that bitmap's
            // lifetime; copying into a new Bitmap detaches the result, so both the stream and the
            // source bitmap can be disposed here.
            return new System.Drawing.Bitmap(source);
        }
    }

    /// <summary>
    /// Same steps as LoadImage, for callers that need the Bitmap type rather than Image.
    /// </summary>
    internal static System.Drawing.Bitmap LoadBitmap(string name)
    {
        using(System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.ni(-593012205) + name))
        using(System.Drawing.Bitmap source = new System.Drawing.Bitmap(stream))
        {
            return new System.Drawing.Bitmap(source);
        }
    }

    internal static System.Windows.Forms.ImageList CreateImageList()
    {
        // The caller owns the returned list and its images; each call loads every resource again.
        System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();
        // ImageList numbers images by insertion order as well as by key, so inserting, removing or
        // reordering any of these 75 entries shifts the index of every image after it for code
        // that selects by index.
        imageList.Images.Add(StringTable.ni(-593012127), LoadImage(StringTable.ni(-593012131)));
        imageList.Images.Add(StringTable.ni(-593012147), LoadImage(StringTable.ni(-593011780)));
        imageList.Images.Add(StringTable.ni(-593011797), LoadImage(StringTable.ni(-593011801)));
        imageList.Images.Add(StringTable.ni(-593011839), LoadImage(StringTable.ni(-593011726)));
        imageList.Images.Add(StringTable.ni(-593011750), LoadImage(StringTable.ni(-593011768)));
        imageList.Images.Add(StringTable.ni(-593011910), LoadImage(StringTable.ni(-593011913)));
        imageList.Images.Add(StringTable.ni(-593011931), LoadImage(StringTable.ni(-593011947)));
        imageList.Images.Add(StringTable.ni(-593016863), LoadImage(StringTable.ni(-593011962)));
        // This resource name is loaded again further down under a different key; each Add receives
        // its own copy, so the two entries share no bitmap.
        imageList.Images.Add(StringTable.ni(-593011864), LoadImage(StringTable.ni(-593011865)));
        imageList.Images.Add(StringTable.ni(-593011881), LoadImage(StringTable.ni(-593011897)));
        imageList.Images.Add(StringTable.ni(-593017110), LoadImage(StringTable.ni(-593012561)));
        imageList.Images.Add(StringTable.ni(-593012579), LoadImage(StringTable.ni(-593012594)));
        imageList.Images.Add(StringTable.ni(-593012493), LoadImage(StringTable.ni(-593012511)));
        imageList.Images.Add(StringTable.ni(-593016955), LoadImage(StringTable.ni(-593012528)));
        imageList.Images.Add(StringTable.ni(-593012529), LoadImage(StringTable.ni(-593012686)));
        imageList.Images.Add(StringTable.ni(-593012701), LoadImage(StringTable.ni(-593012720)));
        imageList.Images.Add(StringTable.ni(-593012735), LoadImage(StringTable.ni(-593012610)));
        // Reuses a resource already loaded above under another key, as a separate copy.
        imageList.Images.Add(StringTable.ni(-593012625), LoadImage(StringTable.ni(-593011865)));
        imageList.Images.Add(StringTable.ni(-593012656), LoadImage(StringTable.ni(-593012668)));
        imageList.Images.Add(StringTable.ni(-593012298), LoadImage(StringTable.ni(-593012319)));
        imageList.Images.Add(StringTable.ni(-593012336), LoadImage(StringTable.ni(-593012338)));
        imageList.Images.Add(StringTable.ni(-593012239), LoadImage(StringTable.ni(-593012243)));
        imageList.Images.Add(StringTable.ni(-593012259), LoadImage(StringTable.ni(-593012276)));
        imageList.Images.Add(StringTable.ni(-593012432), LoadImage(StringTable.ni(-593012448)));
        imageList.Images.Add(StringTable.ni(-593012460), LoadImage(StringTable.ni(-593012473)));
        imageList.Images.Add(StringTable.ni(-593012370), LoadImage(StringTable.ni(-593012399)));
        imageList.Images.Add(StringTable.ni(-593011016), LoadImage(StringTable.ni(-593011029)));
        imageList.Images.Add(StringTable.ni(-593011054), LoadImage(StringTable.ni(-593010952)));
        imageList.Images.Add(StringTable.ni(-593021317), LoadImage(StringTable.ni(-593010974)));
        imageList.Images.Add(StringTable.ni(-593010989), LoadImage(StringTable.ni(-593011008)));
        imageList.Images.Add(StringTable.ni(-593011151), LoadImage(StringTable.ni(-593011164)));
        imageList.Images.Add(StringTable.ni(-593011178), LoadImage(StringTable.ni(-593011080)));
        imageList.Images.Add(StringTable.ni(-593011089), LoadImage(StringTable.ni(-593011111)));
        imageList.Images.Add(StringTable.ni(-593011113), LoadImage(StringTable.ni(-593011134)));
        imageList.Images.Add(StringTable.ni(-593021400), LoadImage(StringTable.ni(-593010767)));
        imageList.Images.Add(StringTable.ni(-593021403), LoadImage(StringTable.ni(-593010782)));
        imageList.Images.Add(StringTable.ni(-593010797), LoadImage(StringTable.ni(-593010801)));
        // Another reuse of an earlier resource name, again as an independent copy under a new key.
        imageList.Images.Add(StringTable.ni(-593010689), LoadImage(StringTable.ni(-593012511)));
        imageList.Images.Add(StringTable.ni(-593010720), LoadImage(StringTable.ni(-593010734)));
        imageList.Images.Add(StringTable.ni(-593010747), LoadImage(StringTable.ni(-593010891)));
        imageList.Images.Add(StringTable.ni(-593010906), LoadImage(StringTable.ni(-593010944)));
        imageList.Images.Add(StringTable.ni(-593010828), LoadImage(StringTable.ni(-593010854)));
        imageList.Images.Add(StringTable.ni(-593010865), LoadImage(StringTable.ni(-593011530)));
        imageList.Images.Add(StringTable.ni(-593011559), LoadImage(StringTable.ni(-593011573)));
        imageList.Images.Add(StringTable.ni(-593011459), LoadImage(StringTable.ni(-593011474)));
        imageList.Images.Add(StringTable.ni(-593011501), LoadImage(StringTable.ni(-593011649)));
        imageList.Images.Add(StringTable.ni(-593011688), LoadImage(StringTable.ni(-593011703)));
        imageList.Images.Add(StringTable.ni(-593011589), LoadImage(StringTable.ni(-593011607)));
        imageList.Images.Add(StringTable.ni(-593011621), LoadImage(StringTable.ni(-593011647)));
        imageList.Images.Add(StringTable.ni(-593011275), LoadImage(StringTable.ni(-593011292)));
        imageList.Images.Add(StringTable.ni(-593011305), LoadImage(StringTable.ni(-593011207)));
        imageList.Images.Add(StringTable.ni(-593011232), LoadImage(StringTable.ni(-593011248)));
        imageList.Images.Add(StringTable.ni(-593011260), LoadImage(StringTable.ni(-593011404)));
        imageList.Images.Add(StringTable.ni(-593011432), LoadImage(StringTable.ni(-593011446)));
        imageList.Images.Add(StringTable.ni(-593011331), LoadImage(StringTable.ni(-593011346)));
        imageList.Images.Add(StringTable.ni(-593011373), LoadImage(StringTable.ni(-593014086)));
        imageList.Images.Add(StringTable.ni(-593014100), LoadImage(StringTable.ni(-593014113)));
        imageList.Images.Add(StringTable.ni(-593014141), LoadImage(StringTable.ni(-593014026)));
        imageList.Images.Add(StringTable.ni(-593021893), LoadImage(StringTable.ni(-593014050)));
        imageList.Images.Add(StringTable.ni(-593014066), LoadImage(StringTable.ni(-593014211)));
        imageList.Images.Add(StringTable.ni(-593021523), LoadImage(StringTable.ni(-593014226)));
        imageList.Images.Add(StringTable.ni(-593016157), LoadImage(StringTable.ni(-593014242)));
        imageList.Images.Add(StringTable.ni(-593021466), LoadImage(StringTable.ni(-593014260)));
        imageList.Images.Add(StringTable.ni(-593014147), LoadImage(StringTable.ni(-593014176)));
        imageList.Images.Add(StringTable.ni(-593014189), LoadImage(StringTable.ni(-593014194)));
        // This entry and the next reuse resource names already loaded above, each as an
        // independent copy.
        imageList.Images.Add(StringTable.ni(-593013827), LoadImage(StringTable.ni(-593011897)));
        imageList.Images.Add(StringTable.ni(-593013846), LoadImage(StringTable.ni(-593011801)));
        imageList.Images.Add(StringTable.ni(-593013858), LoadImage(StringTable.ni(-593013764)));
        imageList.Images.Add(StringTable.ni(-593013798), LoadImage(StringTable.ni(-593013810)));
        imageList.Images.Add(StringTable.ni(-593013968), LoadImage(StringTable.ni(-593013981)));
        imageList.Images.Add(StringTable.ni(-593013996), LoadImage(StringTable.ni(-593013893)));
        imageList.Images.Add(StringTable.ni(-593013920), LoadImage(StringTable.ni(-593013930)));
        imageList.Images.Add(StringTable.ni(-593014598), LoadImage(StringTable.ni(-593014610)));
        imageList.Images.Add(StringTable.ni(-593021349), LoadImage(StringTable.ni(-593014640)));
        imageList.Images.Add(StringTable.ni(-593021373), LoadImage(StringTable.ni(-593014533)));
        // The list is returned only after all 75 images have loaded; a failure on any of them
        // throws out of this method instead.
        return imageList;
    }
}
