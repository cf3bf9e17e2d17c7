using System.Collections.Generic;
using System.Xml;
using ZalvaRel.Configuration;

/// <summary>
/// Second pass over a converted native file: every record whose "type" names no definition type of
/// the family gives a warning.
/// </summary>
internal sealed class PostProcessor
{
	private readonly TypeMaker typeMaker;
	private readonly XmlDocument document;
	private readonly ICollection<LogRecord> warnings;

	internal PostProcessor(TypeMaker typeMaker, XmlDocument document, ICollection<LogRecord> warnings)
	{
		this.typeMaker = typeMaker;
		this.document = document;
		this.warnings = warnings;
	}

	internal void Process()
	{
		foreach (XmlAttribute type in document.SelectNodes("//@type"))
		{
			if (typeMaker.GetDefType(type.Value) == null)
				warnings.Add(new LogRecord(type.OwnerElement.Name + "|||UnknownType|||" + type.Value));
		}
	}
}
