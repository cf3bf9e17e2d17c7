using System.IO;
using System.Xml;
using System.Xml.Xsl;
using BraleNix.Config;
using BraleNix.Utilities;

/// <summary>
/// Brings a backup to the newest database layout with the model's synchronization stylesheet (a
/// BraleNix.Config definition file).
/// </summary>
internal sealed class ReportRenderer
{
	private readonly string stylesheet;

	internal ReportRenderer(string stylesheet)
	{
		this.stylesheet = stylesheet;
	}

	internal void TransformForModel(XmlDocument backup, Stream output, string subvariant)
	{
		XslCompiledTransform transform = new XslCompiledTransform();
		using (XmlReader reader = XmlReader.Create(new LoaderStream(stylesheet)))
			transform.Load(reader, XsltSettings.Default, new EmbeddedResolver());
		XsltArgumentList args = new XsltArgumentList();
		args.AddParam("subvariant", string.Empty, subvariant ?? string.Empty);
		args.AddParam("databaseVersion", string.Empty, ((int)PanelModelData.GetHighestDatabaseVersion()).ToString());
		transform.Transform(backup, args, output);
	}
}
