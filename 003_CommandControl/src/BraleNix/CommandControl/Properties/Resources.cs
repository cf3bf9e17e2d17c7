// The part's resource class (Properties/Resources.resx is not in the tree): the names of the
// static structure definitions the reporter reads through ControlDefinition (LoaderStream). Like
// the family's other definition files, neither file is in the tree.
namespace BraleNix.CommandControl.Properties
{
    internal static class Resources
    {
        internal static string XmlStaticStructure
        {
            get { return "StaticStructure.xml"; }
        }

        internal static string CDCXmlStaticStructure
        {
            get { return "CDCStaticStructure.xml"; }
        }
    }
}
