using System.Collections.Generic;
using System.Xml;

internal sealed partial class NodeListReader
{
	/// <summary>
	/// Uses the same card filter as C4CardReader, so both readers see the same cards.
	/// </summary>
	private IEnumerable<XmlNode> SelectedNodes()
	{
		foreach ( XmlNode node in document.SelectNodes( "/PanelEntities/Cards/Card[not(valueListEnabling/checkbox/@checkbox != 1 and valueAndPermission/@valueAndPermissionEnabling != 1)]" ) )
		{
			yield return node;
		}
	}

	/// <summary>
	/// Yields the replacement pattern before the data, each one only when it is non-empty, so zero,
	/// one or two strings come back.
	/// </summary>
	private static IEnumerable<string> ReportField( string key )
	{
		string text = ReportFieldReplacementPattern( key );
		if ( !string.IsNullOrEmpty( text ) )
		{
			yield return text;
		}

		string data = ReportFieldData( key );
		if ( !string.IsNullOrEmpty( data ) )
		{
			yield return data;
		}
	}
}
