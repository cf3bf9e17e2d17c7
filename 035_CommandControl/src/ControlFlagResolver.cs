using System.Collections.Generic;

/// <summary>
/// Maps SMS report flag names to ColumnState bits.
/// </summary>
internal static class ControlFlagResolver
{
    private static readonly IDictionary<string, ColumnState> SmsReportFlags = new Dictionary<string, ColumnState>
    {
        {
            ResourceDecoder.GetString( 1698606424 ), ColumnState.Control
        },

        {
            ResourceDecoder.GetString( 1698606519 ), ColumnState.Disabled
        }
    };

    /// <summary>
    /// The flags of all matching names are combined with OR. An empty collection gives
    /// default(ColumnState).
    /// </summary>
    internal static ColumnState ResolveFlags( ICollection<string> supportInformationDetails )
    {
        var result = default( ColumnState );

        foreach( var item in SmsReportFlags )
        {
            // Check if that SMS Report flag is set in supportInformation
            if( supportInformationDetails.Contains( item.Key ) )
            {
                // yes ..so add to result enumeration flag
                result |= item.Value;
            }
        }

        return result;
    }
}
