// Joined from the EvteTix panel manager (015 CardDataSource.cs) into the IXRIREL family.
// C4 user list of the BraleNix panel manager (007 C4CardReader), joined into the EvteTix family under
// the name IXRIREL.PanelManager uses.
using System.Collections.Generic;
using System.Xml.XPath;
using IXRIREL.Config;
using IXRIREL.Utilities;
using UdPluginApi.Utilities.C4;

internal sealed partial class CardDataSource
{
	/// <summary>
	/// Yields one entry per card whose list checkbox or value-and-permission flag is on; cards with
	/// id 1 or 2 are skipped.
	/// </summary>
	public IEnumerable<UdC4UserData> ParsePanelToCards()
	{
		foreach ( XPathNavigator cardNavigator in dataSource.CreateNavigator().Select( "/PanelEntities/Cards/Card[not(valueListEnabling/checkbox/@checkbox != 1 and valueAndPermission/@valueAndPermissionEnabling != 1)]" ) )
		{
			int cardId = cardNavigator.SelectSingleNode( "id" ).ValueAsInt;
			if ( cardId == 1 || cardId == 2 )
			{
				continue;
			}

			// Name falls back from the description to the lifetime expiration logical id, then to
			// a resource-formatted default that includes the card id.
			string Description = cardNavigator.SelectSingleNode( "description" ).Value;
			if ( string.IsNullOrWhiteSpace( Description ) )
			{
				Description = cardNavigator.SelectSingleNode( "lifetimeExpirationEvent/logicalId" ).Value;
			}
			if ( string.IsNullOrWhiteSpace( Description ) )
			{
				Description = CultureResources.Format( "DefaultCardName", cardId );
			}

			string credentials = cardNavigator.SelectSingleNode( "credentialsSet" ).Value;
			KeyValuePair<int, string> cardData;
			// A card without credentials gets size 0 and a null value.
			if ( !string.IsNullOrEmpty( credentials ) )
			{
				cardData = CardDataConverter.ToC4( CardDataConverter.ParseExact( 0, credentials ) );
			}
			else
			{
				cardData = new KeyValuePair<int, string>( 0, null );
			}

			string blockedState = cardNavigator.SelectSingleNode( "cardBlocked" ).Value;
			bool disabled;
			// Blocked is recognised by either of two fixed display strings; any other value,
			// including empty, counts as not blocked.
			if ( blockedState == "Blocked" || blockedState == "Останова" )
			{
				disabled = true;
			}
			else
			{
				disabled = false;
			}

			yield return new UdC4UserData
			{
				Id = ( long )cardId,
				Description = Description,
				CardSize = cardData.Key,
				CardValue = cardData.Value,
				Disabled = disabled
			};
		}
	}
}
