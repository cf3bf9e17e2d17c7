/*
 * Turns raw configuration value strings into display text, choosing the conversion by the value's
 * name. FormatValue is the single entry point: it screens out null and blank input, parses the
 * string (booleans count as 1 and 0), and dispatches to a formatter for hex codes, second counts,
 * dates, card digits, event sources, actions or enum names. Enum names come from types supplied by
 * the TypeMaker given to the constructor. Event-source text comes from resource format strings
 * read when the instance is built. Any exception raised while formatting is swallowed and the raw
 * value is returned unchanged.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using ZalvaRel.Configuration;
using IXRIREL.Config;
using IXRIREL.Utilities;

internal sealed class ValueTranslator : IValueTranslator
{
	private readonly TypeMaker m_TypeMaker;
	/// <summary>
	/// Resource format strings for a whole event source: ParseEventSource(string) picks m_diEvent
	/// when the fourth token is true and m_diCallback otherwise, passing the source text as {0} and
	/// the named value as {1}.
	/// </summary>
	private readonly string m_diCallback = CultureResources.GetString( "diCallback" );
	private readonly string m_diEvent = CultureResources.GetString( "diEvent" );
	/// <summary>
	/// Per-source format strings, each given the nonzero source number as its {0} argument; a
	/// source type absent here falls back to "&lt;type name&gt; &lt;number&gt;".
	/// </summary>
	private readonly IDictionary<EventSrcType, string> m_dicEventToFormatString = new Dictionary<EventSrcType, string>()
	{
		{ EventSrcType.AreaEventType, CultureResources.GetString( "diAsa" ) },
		{ EventSrcType.CSEventType, CultureResources.GetString( "diCs" ) },
		{ EventSrcType.DGPEventType, CultureResources.GetString( "diDgp" ) },
		{ EventSrcType.ExternalTriggerType, CultureResources.GetString( "diExttrg" ) },
		{ EventSrcType.FilterEventType, CultureResources.GetString( "diFilter" ) },
		{ EventSrcType.OutputEventType, CultureResources.GetString( "diOutput" ) },
		{ EventSrcType.RASEventType, CultureResources.GetString( "diRas" ) },
		{ EventSrcType.UserEventType, CultureResources.GetString( "diUser" ) },
		{ EventSrcType.ZoneEventType, CultureResources.GetString( "diZone" ) },
		{ EventSrcType.CameraEventType, CultureResources.GetString( "diCamera" ) }
	};

	/// <summary>
	/// The type maker is stored without a check; every enum-name lookup in this class goes through
	/// it.
	/// </summary>
	internal ValueTranslator(TypeMaker typeMaker)
	{
		m_TypeMaker = typeMaker;
	}

	#region IValueTranslator Members

	string IValueTranslator.FormatValue( string name, string value )
	{
		// Null stays null while whitespace-only input becomes an empty string, so callers can tell
		// a missing value from a blank one.
		if( value == null )
			return null;
		if( value.Trim().Length == 0 )
			return string.Empty;
		// The catch below covers parse failures, too few colon-separated parts and failed enum
		// lookups alike: each yields the original text.
		try
		{
			if( name == null )
				return value;
			switch( name )
			{
				case "Duration": return ParseInt32( value ).ToString( "X8" );
				case "Digits": return FormatDigits( ParseInt32( value ) );
				case "EventTime": return ParseTime( ParseInt32( value ) );
				case "ResponseTime": return ParseTimeSpan( ParseInt32( value ) );
				case "OfflineTime": return ParseDateTime( ParseInt32( value ) );
				case "EventSource": return ParseEventSource( value );
				case "Action": return FormatAction( value );
				case "TimeSpan": return ParseTimeSpan( value );
				case "Bitmask": return FormatBitmask16( ParseInt32( value ) );
				case "Date": return ParseDate( value );
				case "Code": return ParseDigits( value );
				// Any other name is taken as the name of an enum definition: a defined 3 shows its
				// member name, while an undefined 3 shows "3".
				default: return FormatEnumValue( name, ParseInt32( value ) );
			}
		}
		catch( Exception )
		{
			return value;
		}
	}

	#endregion
	private static string ParseDate( string value )
	{
		return System.Xml.XmlConvert.ToDateTime( value, System.Xml.XmlDateTimeSerializationMode.Utc ).ToShortDateString();
	}
	private static string ParseDigits( string value )
	{
		return CardDataConverter.ToString( CardDataConverter.PresentationFormat, CardDataConverter.ParseExact( CardDataConverter.DefaultFormat, value ) );
	}
	/// <summary>
	/// Moves bit groups: bits 20-27 stay, the low byte goes to bits 12-19, the second byte to bits
	/// 4-11 and bits 16-19 to bits 0-3, while bits 28-31 are dropped. For 0x01234567 the result is
	/// 0x01267453, printed "01267453".
	/// </summary>
	private static string FormatDigits( int value )
	{
		value = (value & 0x0FF00000) >> 20 << 20
						| (value & 0x000FF) << 12
						| (value & 0x0FF00) >> 8 << 4
						| (value & 0x0F0000) >> 16;
		return value.ToString( "X8" );
	}
	/// <summary>
	/// Bytes are printed low byte first, so 0x01020304 becomes "04-03-02-01".
	/// </summary>
	private static string FormatBitmask16( int value )
	{
		return string.Format( "{0:X2}-{1:X2}-{2:X2}-{3:X2}", (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) );
	}
	private string FormatEnumValue( string name, int value )
	{
		return Enum.GetName( m_TypeMaker.GetDefType( name ), value ) ?? value.ToString();
	}
	/// <summary>
	/// Only the time of day is kept, so counts wrap every 24 hours: 90061 seconds gives "01:01:01",
	/// and -1 gives "23:59:59".
	/// </summary>
	private static string ParseTime( int seconds )
	{
		DateTime baseTime = new DateTime( 2000, 1, 1 );
		DateTime time = baseTime.Add( TimeSpan.FromSeconds( seconds ) );
		return time.ToString( "HH:mm:ss" );
	}
	private static string ParseTimeSpan( int seconds )
	{
		// Zero gets a space instead of a sign so widths match, and -3725 becomes "-01:02:05". The
		// magnitude also wraps at 24 hours, and int.MinValue overflows in Math.Abs, which
		// FormatValue turns into the raw string.
		char sign = seconds == 0 ? ' ' : (seconds > 0 ? '+' : '-');
		DateTime baseTime = new DateTime( 2000, 1, 1 );
		DateTime time = baseTime.Add( TimeSpan.FromSeconds( Math.Abs( seconds ) ) );
		return string.Format( "{0}{1}", sign, time.ToString( "HH:mm:ss" ) );
	}
	/// <summary>
	/// Seconds are counted from the start of 2000: 2682000 seconds is 31 days and one hour, giving
	/// "02/01/00 01:00", with '/' replaced by the culture's date separator.
	/// </summary>
	private static string ParseDateTime( int seconds )
	{
		DateTime baseTime = new DateTime( 2000, 1, 1 );
		DateTime time = baseTime.Add( TimeSpan.FromSeconds( seconds ) );
		return time.ToString( "MM/dd/yy HH:mm" );
	}
	/// <summary>
	/// bool.TryParse ignores case, so "True" yields 1; anything else must be an integer or
	/// int.Parse throws.
	/// </summary>
	private static int ParseInt32( string value )
	{
		bool flagValue = false;
		if( bool.TryParse( value, out flagValue ) )
			return flagValue ? 1 : 0;
		else
			return int.Parse( value );
	}
	/// <summary>
	/// Expects "type:value". A type of 2, or a value of 0, gives only the DayOfWeek name for 2;
	/// otherwise "1:5" gives the DayOfWeek name for 1 followed by " 5". A missing second part
	/// throws when the type is not 2.
	/// </summary>
	private string ParseTimeSpan( string value )
	{
		string[] parts = value.Split( ':' );
		int timeSpanType = ParseInt32( parts[ 0 ] );
		if( timeSpanType == 2 )
			return FormatEnumValue( "DayOfWeek", 2 );
		int timeSpanValue = ParseInt32( parts[ 1 ] );
		if( timeSpanValue == 0 )
			return FormatEnumValue( "DayOfWeek", 2 );
		else
			return string.Format( "{0} {1}", FormatEnumValue( "DayOfWeek", timeSpanType ), timeSpanValue );
	}
	/// <summary>
	/// Expects seven colon-separated integers (function, area, flags, point, a0, sum, mask). An
	/// empty field counts as 0, while fewer than seven fields throws and FormatValue returns the
	/// raw text.
	/// </summary>
	private string FormatAction( string value )
	{
		string[] parts = value.Split( ':' );
		int func = string.IsNullOrEmpty( parts[ 0 ] ) ? 0 : int.Parse( parts[ 0 ] );
		int area = string.IsNullOrEmpty( parts[ 1 ] ) ? 0 : int.Parse( parts[ 1 ] );
		int flags = string.IsNullOrEmpty( parts[ 2 ] ) ? 0 : int.Parse( parts[ 2 ] );
		int point = string.IsNullOrEmpty( parts[ 3 ] ) ? 0 : int.Parse( parts[ 3 ] );
		int a0 = string.IsNullOrEmpty( parts[ 4 ] ) ? 0 : int.Parse( parts[ 4 ] );
		int sum = string.IsNullOrEmpty( parts[ 5 ] ) ? 0 : int.Parse( parts[ 5 ] );
		int mask = string.IsNullOrEmpty( parts[ 6 ] ) ? 0 : int.Parse( parts[ 6 ] );
		// Bits 0-31 come from flags; bits 32-63 hold a0 only for OutputTest and are zero
		// otherwise. The bracketed lists below show set bits as 1-based numbers, so flags 5 prints
		// "1,3".
		BitArray bits = new BitArray( new int[] { flags, func == (int)FunctionType.OutputTest ? a0 : 0, } );
		StringBuilder acc = new StringBuilder();
		Type areaDef = m_TypeMaker.GetDefType( "Area" );
		Type a0Def = m_TypeMaker.GetDefType( "FunctionType" );
		// Each function group starts with the function's own name and then appends only the fields
		// that group uses.
		switch( (FunctionType)func )
		{
			case FunctionType.None:
			case FunctionType.InhibitZone:
			case FunctionType.PerformTestCall:
			case FunctionType.PCConnection:
			case FunctionType.EnableServiceIn:
			case FunctionType.ZonesToAck:
				acc.Append( FormatEnumValue( "FunctionType", func ) );
				break;
			case FunctionType.PanicAlarm:
			case FunctionType.FireAlarm:
			case FunctionType.MedicalAlarm:
				acc.Append( FormatEnumValue( "FunctionType", func ) );
				if( a0Def != null )
					acc.Append( ' ' ).Append( Enum.GetName( a0Def, area ) ?? area.ToString() );
				break;
			case FunctionType.OpenZones:
			case FunctionType.ZonesInAlarm:
			case FunctionType.Faults:
			case FunctionType.AlarmMemory:
			case FunctionType.ShowInhibited:
			case FunctionType.GsmCredit:
				acc.Append( FormatEnumValue( "FunctionType", func ) );
				if( areaDef != null )
					acc.Append( ' ' ).Append( Enum.GetName( areaDef, area ) ?? area.ToString() );
				break;
			case FunctionType.Unset:
			case FunctionType.FireReset:
			case FunctionType.WalkTest:
			case FunctionType.SensorReset:
				acc.Append( FormatEnumValue( "FunctionType", func ) );
				acc.Append( " [" ).Append( FormatEnumValue( bits, 1 ) ).Append( ']' );
				break;
			case FunctionType.Set:
			case FunctionType.Partset:
			case FunctionType.SecondPartset:
			case FunctionType.SetWithoutExitTimer:
				acc.Append( FormatEnumValue( "FunctionType", func ) );
				if( areaDef != null )
					acc.Append( ' ' ).Append( Enum.GetName( areaDef, area ) ?? area.ToString() );
				acc.Append( " [" ).Append( FormatEnumValue( bits, 1 ) ).Append( ']' );
				break;
			case FunctionType.OutputTest:
				acc.Append( FormatEnumValue( "FunctionType", func ) );
				if( areaDef != null )
					acc.Append( ' ' ).Append( Enum.GetName( areaDef, area ) ?? area.ToString() );
				// Trailing fields are appended only when nonzero, so point 4 with zero a0, sum and
				// mask adds just ":4".
				if( point != 0 ) acc.Append( ':' ).Append( point );
				if( a0 != 0 ) acc.Append( ':' ).Append( a0 );
				if( sum != 0 ) acc.Append( ':' ).Append( sum );
				if( mask != 0 ) acc.Append( ':' ).Append( mask );
				break;
			case FunctionType.Trigger:
				acc.Append( FormatEnumValue( "FunctionType", func ) );
				acc.Append( ' ' ).Append( FormatEnumValue( "ExttrgAct", area ) );
				// Unlike OutputTest, the point is printed even when it is zero.
				acc.Append( ':' ).Append( point );
				break;
			case FunctionType.DoorBell:
			case FunctionType.DoorBellRAS:
				acc.Append( FormatEnumValue( "FunctionType", func ) );
				acc.Append( ' ' ).Append( FormatEnumValue( "DoorMode", area ) );
				acc.Append( " [" ).Append( FormatEnumValue( bits, 1 ) ).Append( ']' );
				break;
			case FunctionType.RasControl:
				acc.Append( FormatEnumValue( "FunctionType", func ) );
				acc.Append( ' ' ).Append( FormatEnumValue( "RasControlType", area ) );
				acc.Append( ':' ).Append( point );
				break;
			case FunctionType.UserGroupControl:
				acc.Append( FormatEnumValue( "FunctionType", func ) );
				acc.Append( ':' ).Append( point ).Append( ' ' );
				acc.Append( '[' ).Append( FormatEnumValue( bits, "UserGroup", 1 ) ).Append( ']' );
				break;
			default:
				acc.Append( FormatEnumValue( "FunctionType", func ) );
				// Functions not listed above show every generic field, for example "Name-2 #7
				// [1]".
				acc.Append( '-' ).Append( area ).Append( ' ' );
				acc.Append( '#' ).Append( point ).Append( ' ' );
				acc.Append( '[' ).Append( FormatEnumValue( bits, 1 ) ).Append( ']' );
				break;
		}
		return acc.ToString();
	}
	private string FormatEnumValue( BitArray bits, string bitsDefType, int bitQty )
	{
		StringBuilder result = new StringBuilder();
		Type def = m_TypeMaker.GetDefType( bitsDefType );
		// Bit i maps to member value i + 1 of the named type; a bit with no member appends
		// nothing, leaving an empty entry between commas.
		Action<int> formatAction = idx => { if( result.Length > 0 ) result.Append( ',' ); result.Append( Enum.GetName( def, 1 + idx ) ); };
		Iterate( bits, formatAction );
		return result.ToString();
	}
	private static string FormatEnumValue( BitArray bits, int bitQty )
	{
		StringBuilder result = new StringBuilder();
		Action<int> formatAction = idx => { if( result.Length > 0 ) result.Append( ',' ); result.Append( 1 + idx ); };
		Iterate( bits, formatAction );
		return result.ToString();
	}
	private static void Iterate( BitArray bits, Action<int> action )
	{
		// Visits bits in ascending index order, so the lists come out sorted.
		for( int i = 0; i < bits.Length; ++i )
			if( bits[ i ] )
				action( i );
	}
	private string ParseEventSource( EventSrcType eventType, int value )
	{
		string eventTypeName = FormatEnumValue( "EventSrcType", (int)eventType );
		// A zero number means the whole source type, shown by its type name alone.
		if( value == 0 )
			return eventTypeName;
		else if( m_dicEventToFormatString.ContainsKey( eventType ) )
			return string.Format( m_dicEventToFormatString[ eventType ], value );
		else
			return string.Format( "{0} {1}", eventTypeName, value );
	}
	/// <summary>
	/// Expects "source type:source number:value:flag"; an empty first token yields an empty string,
	/// and fewer than four tokens throws.
	/// </summary>
	private string ParseEventSource( string value )
	{
		string[] tokens = value.Split( ':' );
		if( tokens[ 0 ].Length == 0 )
			return string.Empty;
		EventSrcType type = (EventSrcType)ParseInt32( tokens[ 0 ] );
		// The third token is named through the definition type whose name matches the source
		// type's enum member name; an undefined source type gives its number as that name.
		return string.Format( bool.Parse( tokens[ 3 ] ) ? m_diEvent : m_diCallback, ParseEventSource( type, ParseInt32( tokens[ 1 ] ) ), FormatEnumValue( type.ToString(), ParseInt32( tokens[ 2 ] ) ) );
	}
}
