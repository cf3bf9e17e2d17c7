/*
 * Shortens the PINs stored on the selected Card elements of an XmlDocument, changing the document
 * in place and recording one warning for each shortened card. Cards are chosen with the same
 * filter C4CardReader uses. Each PIN is decrypted, cut and re-encrypted with the supplied cipher,
 * and the warning text is built from localized resource strings.
 */
using System.Collections.Generic;
using System.Xml;

internal sealed partial class NodeListReader
{
	private IEnumerable<XmlNode> SelectedNodes()
	{
		foreach ( XmlNode node in document.SelectNodes( "/PanelEntities/Cards/Card[not(valueListEnabling/checkbox/@checkbox != 1 and valueAndPermission/@valueAndPermissionEnabling != 1)]" ) )
		{
			yield return node;
		}
	}

	private static IEnumerable<string> ReportField( string key )
	{
		string text = ReportFieldReplacementPattern( key );
		// Yields the pattern string first and then the plain string, leaving out any that is null
		// or empty. The joined text therefore contains a separator only when both exist.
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

internal sealed partial class NodeListReader
{
	private readonly UdPluginApi.Utilities.IUdPocketCipher cipher;
	private readonly XmlDocument document;
	private readonly ICollection<LogRecord> warnings;
	private readonly int maximumPinLength;

	internal NodeListReader( UdPluginApi.Utilities.IUdPocketCipher cipher, XmlDocument document, ICollection<LogRecord> warnings, int maximumPinLength )
	{
		this.cipher = cipher;
		this.document = document;
		this.warnings = warnings;
		this.maximumPinLength = maximumPinLength;
	}

	/// <summary>
	/// Cuts the converted cards' PIN codes (pocket-cipher encrypted, base64) to the longest PIN the
	/// Classic conversion allows, with a warning for each card cut.
	/// </summary>
	internal void Process()
	{
		foreach ( XmlNode card in SelectedNodes() )
		{
			XmlNode pinNode = card.SelectSingleNode( "pin" );
			if ( pinNode == null || string.IsNullOrEmpty( pinNode.InnerText ) )
			{
				continue;
			}
			// Trailing NUL characters are removed before the length is measured. Invalid base64
			// text makes FromBase64String throw FormatException.
			string pin = cipher.DecryptData( System.Convert.FromBase64String( pinNode.InnerText ) ).TrimEnd( '\0' );
			if ( pin.Length <= maximumPinLength )
			{
				continue;
			}
			// Keeps the first maximumPinLength characters, re-encrypts them and writes the base64
			// result into the same node. For example, "12345678" with a limit of 6 becomes
			// "123456".
			pinNode.InnerText = System.Convert.ToBase64String( cipher.EncryptData( pin.Substring( 0, maximumPinLength ) ) );
			XmlNode id = card.SelectSingleNode( "id" );
			// The warning text is "Cards|||", then the joined resource strings, then "|||", then
			// the card id, which is empty when the card has no id element.
			warnings.Add( new LogRecord( "Cards|||" + string.Join( "|", ReportField( "PinTruncated" ) ) + "|||" + ( id != null ? id.InnerText : string.Empty ) ) );
		}
	}

	private static string ReportFieldReplacementPattern( string key )
	{
		return BraleNix.Config.CultureResources.GetStringDirect( key + "Pattern" );
	}

	private static string ReportFieldData( string key )
	{
		return BraleNix.Config.CultureResources.GetStringDirect( key );
	}
}
