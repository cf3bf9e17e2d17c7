// The localized template document TemplateInfo.OpenLocalizedStream gives (ReportXmlBuilder's defaults),
// which no part holds: written from its caller. The device type's document is copied with its texts
// translated, as the family's XHTML reports are (XHtmlTranslator, over IXRIREL's culture texts), in the
// culture asked for.
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Xml;
using IXRIREL.Config;
using IXRIREL.Utilities;

internal sealed class TemplateTransformer
{
    private static readonly ResourceManager Texts = new ResourceManager("IXRIREL.Config.CultureResources", typeof(CultureResources).Assembly);

    private readonly string templateName;

    internal TemplateTransformer(string templateName)
    {
        this.templateName = templateName;
    }

    /// <summary>
    /// Writes the template's element of the document (the one named after the template), or the
    /// whole document when it holds none, with its texts in the culture; a null culture keeps the
    /// current one.
    /// </summary>
    internal void TranslateStream(Stream input, Stream output, string culture)
    {
        var document = new XmlDocument();
        document.Load(input);
        XmlNode template = templateName == null ? null : document.DocumentElement.SelectSingleNode(string.Format("*[@name='{0}']", templateName.Replace("'", string.Empty)));

        CultureInfo current = Thread.CurrentThread.CurrentUICulture;
        try
        {
            if (culture != null)
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(culture);
            }

            using (XmlReader reader = new XmlNodeReader(template ?? document.DocumentElement))
            using (XmlWriter writer = XmlWriter.Create(output, new XmlWriterSettings { CloseOutput = false }))
            {
                reader.MoveToContent();
                new XHtmlTranslator(Texts).Translate(reader, writer);
            }
        }
        finally
        {
            Thread.CurrentThread.CurrentUICulture = current;
        }
    }
}
