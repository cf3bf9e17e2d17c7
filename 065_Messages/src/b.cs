/// <summary>
/// Stores an IPv4 address as an unsigned 32-bit value in an Int64 slot, with the first address byte
/// in the lowest 8 bits.
/// </summary>
internal sealed class DoubleType : ValueCodec {
    internal DoubleType( MetadataReader metadata, EncodedPacket packet, BufferReader reader ) : base( metadata, packet, reader ) { }

    internal override void Describe( AttributeMap attributes, BufferReader reader ) {
        attributes.WithLabel( StringTable.GetString( 126762880 ) );
        WriteDescription( attributes );
    }

    internal override object GetValue( BufferReader reader, int index, object targetType ) {
        long raw = ReadInt64( reader, index );
        if( IsDefaultValue( raw ) ) { return null; }
        // Only values that fit in 32 unsigned bits are accepted as stored data.
        if( raw < 0L || raw > 4294967295L ) {
            throw new Ace.InternalErrorException( 9571073 );
        }
        // An int target gets the stored value unchanged, matching the int branch of
        // ConvertToRangedValue.
        if( targetType == typeof( int ) ) {
            return (int) raw;
        }
        // Splits the value low byte first, so bytes[0] is the first address byte for the byte[],
        // string and IPAddress results.
        byte[] bytes = new byte[ 4 ];
        bytes[ 0 ] = (byte) raw;
        bytes[ 1 ] = (byte) ( raw >> 8 );
        bytes[ 2 ] = (byte) ( raw >> 16 );
        bytes[ 3 ] = (byte) ( raw >> 24 );
        if( targetType == typeof( byte[] ) ) {
            return bytes;
        }
        if( targetType == typeof( long ) ) {
            // Puts bytes[0] in the top byte, so this is the byte-reversed stored value: raw
            // 0x04030201 gives bytes {1,2,3,4} and returns 0x01020304.
            return ( (long) bytes[ 0 ] << 24 ) | ( (long) bytes[ 1 ] << 16 ) | ( (long) bytes[ 2 ] << 8 ) | ( (long) bytes[ 3 ] );
        }
        if( targetType == null || targetType == typeof( string ) ) {
            return string.Format( System.Globalization.CultureInfo.InvariantCulture, StringTable.GetString( 126762889 ), bytes[ 0 ], bytes[ 1 ], bytes[ 2 ], bytes[ 3 ] );
        }
        if( targetType == typeof( System.Net.IPAddress ) ) {
            return new System.Net.IPAddress( bytes );
        }
        throw new System.ArgumentException( ErrorMessages2.UnsupportedTypeMessage(), StringTable.GetString( 126762919 ) );
    }

    protected override long ConvertToRangedValue( int index, object value ) {
        if( value is int ) {
            int intValue = (int) value;
            return intValue;
        }
        if( value is long ) {
            long longValue = (long) value;
            if( longValue >= 0L && longValue <= 4294967295L ) {
                // A long is byte-reversed on the way in so the long branch of GetValue returns it
                // unchanged: 0x01020304 is stored as 0x04030201.
                return ( (byte) longValue << 24 ) | ( (byte) ( longValue >> 8 ) << 16 ) | ( (byte) ( longValue >> 16 ) << 8 ) | ( (byte) ( longValue >> 24 ) );
            }
            throw new System.ArgumentOutOfRangeException( StringTable.GetString( 126762922 ), value, ErrorMessages2.RangeErrorMessage() );
        }
        byte[] bytes = value as byte[];
        if( bytes != null ) {
            if( bytes.Length == 4 ) {
                // bytes[0] goes to the low byte, the same order GetValue uses when it splits the
                // value.
                return bytes[ 0 ] | ( bytes[ 1 ] << 8 ) | ( bytes[ 2 ] << 16 ) | ( bytes[ 3 ] << 24 );
            }
            throw new System.ArgumentException( string.Format( System.Globalization.CultureInfo.CurrentCulture, ErrorMessages2.GetMessage05(), bytes.Length ), StringTable.GetString( 126762941 ) );
        }
        string text = value as string;
        if( text != null ) {
            // Unparsable text throws from IPAddress.Parse; IPv6 text yields 16 bytes and is
            // rejected below.
            byte[] parsedBytes = System.Net.IPAddress.Parse( text ).GetAddressBytes();
            if( parsedBytes.Length == 4 ) {
                return parsedBytes[ 0 ] | ( parsedBytes[ 1 ] << 8 ) | ( parsedBytes[ 2 ] << 16 ) | ( parsedBytes[ 3 ] << 24 );
            }
            throw new System.ArgumentException( ErrorMessages2.UnsupportedTypeMessage(), StringTable.GetString( 126762560 ) );
        }
        System.Net.IPAddress address = value as System.Net.IPAddress;
        if( address != null ) {
            byte[] addressBytes = address.GetAddressBytes();
            if( addressBytes.Length == 4 ) {
                return addressBytes[ 0 ] | ( addressBytes[ 1 ] << 8 ) | ( addressBytes[ 2 ] << 16 ) | ( addressBytes[ 3 ] << 24 );
            }
            throw new System.ArgumentException( ErrorMessages2.UnsupportedTypeMessage(), StringTable.GetString( 126762571 ) );
        }
        throw new System.ArgumentException( ErrorMessages2.UnsupportedTypeMessage(), StringTable.GetString( 126762590 ) );
    }
}

/// <summary>
/// Each slot holds a one-byte length prefix followed by the payload, with any remaining bytes left
/// zero.
/// </summary>
internal sealed class ByteArrayType : BlockRecordBase {
    internal ByteArrayType( MetadataReader metadata, EncodedPacket packet, BufferReader reader ) : base( metadata, packet, reader ) { }

    internal override void Describe( AttributeMap attributes, BufferReader reader ) {
        int size = GetBlockSize( reader );
        // A slot of 2 to 256 bytes keeps the payload length within what the one-byte prefix can
        // hold, with room for at least one payload byte.
        if( size < 2 || size > 256 ) { throw new Ace.InternalErrorException( 9571074 ); }
        base.WritePrefixed( attributes, 0, size - 1 );
    }

    internal override Ace.PropertyStatus GetStatus( BufferReader reader, int index ) {
        if( GetBlockSize( reader.GetContext() ) == -1 ) {
            return Ace.PropertyStatus.Blocked;
        }
        byte[] block = ReadBlock( reader, index );
        if( block.Length == 0 ) { throw new Ace.InternalErrorException( 9571075 ); }
        int length = block[ 0 ] & 0xff;
        // A prefix that points past the slot is reported as Empty here, while GetValue throws for
        // the same data.
        if( length >= block.Length ) {
            return Ace.PropertyStatus.Empty;
        }
        byte[] payload = new byte[ length ];
        if( length > 0 ) {
            System.Buffer.BlockCopy( block, 1, payload, 0, length );
        }
        return Status( payload );
    }

    internal override object GetValue( BufferReader reader, int index, object targetType ) {
        byte[] block = ReadBlock( reader, index );
        if( block.Length == 0 ) { throw new Ace.InternalErrorException( 9571076 ); }
        int length = block[ 0 ];
        if( length >= block.Length ) {
            throw new System.InvalidOperationException( string.Format( ErrorMessages2.OutOfBoundsFormat(), length ) );
        }
        byte[] payload = new byte[ length ];
        if( length > 0 ) {
            System.Buffer.BlockCopy( block, 1, payload, 0, length );
        }
        return Status( payload, targetType );
    }

    protected internal override void WritePrefixed( BufferReader reader, int index, byte[] value ) {
        int size = GetBlockSize( reader.GetContext() );
        if( size == -1 ) { throw new Ace.InternalErrorException( 13042242 ); }
        if( size < 2 || size > 256 ) {
            throw new Ace.InternalErrorException( 9571077 );
        }
        // The payload must leave room for the prefix byte, so at most size - 1 bytes fit; a
        // 256-byte slot takes up to 255.
        if( size <= value.Length ) {
            throw new System.ArgumentException( ErrorMessages2.GetMessage17() );
        }
        byte[] block = new byte[ size ];
        block[ 0 ] = (byte) value.Length;
        System.Buffer.BlockCopy( value, 0, block, 1, value.Length );
        WriteBlock( reader, index, block );
    }

    internal override int GetItemLength( byte[] buffer, int offset, int count ) {
        // The prefix byte plus the payload it counts.
        return buffer[ offset ] + 1;
    }
}

/// <summary>
/// Holds at most one element, chosen by a nonzero key; key 0 means nothing is selected and
/// currentElement is null. Position 0 refers to the node itself, and other positions map to keys.
/// </summary>
internal sealed class KeyedNode : ElementAccessor {
    private ulong currentKey;
    private ElementAccessor currentElement;

    internal KeyedNode( DataSource source, int position ) : base( source, position ) { }

    internal override void Reset() { }

    internal override void Read( System.IO.Stream stream ) {
        // Read and Write must agree: the element body follows the key only when the key is
        // nonzero.
        currentKey = decimal.ToUInt64( ReadNumber( stream, 0, (decimal) ulong.MaxValue ) );
        if( currentKey > 0UL ) {
            int index = FindIndex( currentKey );
            if( index == -1 ) { throw new Ace.InternalErrorException( 12780801 ); }
            KeyLocator locator = new KeyLocator( GetSource().GetDriver().GetTableView( index ) );
            currentElement = Create( GetSource(), locator.GetTypeId(), stream );
        }
    }

    internal override void Write( System.IO.Stream stream ) {
        WriteNumber( stream, currentKey );
        if( currentKey != 0UL ) {
            currentElement.Write( stream );
        }
    }

    internal override bool HasEntries( int position ) {
        ulong key = GetKeyAt( position );
        if( key == 0 ) { return false; }
        return FindIndex( key ) > 0;
    }

    internal override bool MatchesValue( int position, int value ) {
        if( position == 0 ) {
            return value == 0;
        }
        ElementAccessor element;
        GetElement( position, out element );
        return element.MatchesValue( 0, value );
    }

    internal override bool MatchesObject( int position, object value ) {
        // At position 0, another node matches when it has the same driver and cursor position, not
        // when it has the same contents.
        if( position == 0 ) {
            if( value == null || value == typeof( Ace.IMessage ) ) {
                return true;
            }
            KeyedNode other = value as KeyedNode;
            if( other == null ) {
                return false;
            }
            if( GetSource().GetDriver() != other.GetSource().GetDriver() ) {
                return false;
            }
            return other.GetCursor().GetPosition() == GetCursor().GetPosition();
        }
        ElementAccessor element;
        GetElement( position, out element );
        return element.MatchesObject( 0, value );
    }

    internal override object GetValue( int position, int index ) {
        if( position == 0 ) {
            // The copy is taken through a serialize round trip, so changes to it do not reach this
            // node.
            return CreateCopy();
        }
        ulong key = GetKeyAt( position );
        // A position whose key is not selected reads as null.
        if( currentKey != key ) {
            return null;
        }
        return currentElement.GetValue( 0, index );
    }

    internal override void SetValueAt( int position, int index, object value ) {
        KeyedNode other;
        if( position == 0 ) {
            other = value as KeyedNode;
            if( other == null ) { throw new System.ArgumentException( ErrorMessages2.UnsupportedTypeMessage(), StringTable.GetString( 126759617 ) ); }
            // Only a node of the same driver and position can be copied in, so both resolve keys
            // through the same table.
            if( GetSource().GetDriver() != other.GetSource().GetDriver() ||
                other.GetCursor().GetPosition() != GetCursor().GetPosition() ) {
                throw new System.ArgumentException( ErrorMessages2.UnsupportedTypeMessage(), StringTable.GetString( 126759636 ) );
            }
            if( other != this ) {
                CopyFrom( other );
            }
            return;
        }
        ulong key = GetKeyAt( position );
        if( value == null ) {
            currentKey = 0UL;
            currentElement = null;
        }
        ElementAccessor element;
        bool isCurrent = GetElement( position, out element );
        element.SetValueAt( 0, index, value );
        // The selection switches only after the element accepted the value, so a throwing set
        // leaves the current key unchanged.
        if( !isCurrent ) {
            currentKey = key;
            currentElement = element;
        }
    }

    internal override bool TryReadValueAt( int position, object key, ref object value ) {
        if( position == 0 ) { return false; }
        ElementAccessor element;
        GetElement( position, out element );
        return element.TryReadValueAt( 0, key, ref value );
    }

    internal override bool TryFindAt( int position, ref object value ) {
        if( position == 0 ) { return false; }
        ElementAccessor element;
        GetElement( position, out element );
        return element.TryFindAt( 0, ref value );
    }

    internal override int GetElementTypeId( int position ) {
        ulong key = GetKeyAt( position );
        int index = FindIndex( key );
        KeyLocator locator = new KeyLocator( GetSource().GetDriver().GetTableView( index ) );
        return locator.GetTypeId();
    }

    internal override bool IsValid() {
        if( currentKey == 0UL ) {
            return true;
        }
        int index = FindIndex( currentKey );
        KeyLocator locator = new KeyLocator( GetSource().GetDriver().GetTableView( index ) );
        return GetSource().Supports( locator.GetTypeKey() ) &&
            currentElement.IsValid();
    }

    internal override bool IsValidAt( int position, int index ) {
        if( position == 0 ) {
            return IsValid();
        }
        ulong key = GetKeyAt( position );
        if( currentKey != key ) {
            // Positions that are not selected count as valid.
            return true;
        }
        return currentElement.IsValid();
    }

    internal override decimal ComputeMetric( AggregateKind kind, ByteCursor cursor ) {
        ElementAccessor element;
        switch( kind ) {
            // The nested kinds read a position from the cursor and ask that position's element for
            // the plain kind. An unselected position gets a freshly created element.
            case AggregateKind.NestedMin:
                GetElement( cursor.ReadCheckedInt( false ), out element );
                return element.ComputeMetric( AggregateKind.Min, cursor );
            case AggregateKind.NestedMax:
                GetElement( cursor.ReadCheckedInt( false ), out element );
                return element.ComputeMetric( AggregateKind.Max, cursor );
            case AggregateKind.NestedCount:
                GetElement( cursor.ReadCheckedInt( false ), out element );
                return element.ComputeMetric( AggregateKind.Count, cursor );
            case AggregateKind.NestedSum:
                GetElement( cursor.ReadCheckedInt( false ), out element );
                return element.ComputeMetric( AggregateKind.Sum, cursor );
            case AggregateKind.Key:
                return (decimal) currentKey;
            case AggregateKind.Count:
                return (decimal) GetCount( cursor.ReadCheckedInt( false ) );
            default:
                throw new Ace.InternalErrorException( 12784391 );
        }
    }

    private int FindIndex( ulong key ) {
        TupleDecoder decoder = new TupleDecoder( GetCursor() );
        TableProtocolDriver driver = GetSource().GetDriver();
        return decoder.FindKeyIndex( driver, key );
    }

    private ulong GetKeyAt( int position ) {
        TupleDecoder decoder = new TupleDecoder( GetCursor() );
        TableProtocolDriver driver = GetSource().GetDriver();
        FieldIndex fields = decoder.GetFieldIndex( driver );
        ulong value;
        // A position with no key yields 0, which the callers treat as "nothing selected".
        if( !fields.TryGetValueAt( driver, position, out value ) ) {
            return 0;
        }
        return value;
    }

    /// <summary>
    /// Returns true when the key is already selected. Otherwise it returns a new element that is
    /// not attached to this node.
    /// </summary>
    private bool GetElement( int position, out ElementAccessor element ) {
        ulong key = GetKeyAt( position );
        if( key == currentKey ) {
            element = currentElement;
            return true;
        }
        int index = FindIndex( key );
        KeyLocator locator = new KeyLocator( GetSource().GetDriver().GetTableView( index ) );
        element = Create( GetSource(), locator.GetTypeId() );
        return false;
    }

    private KeyedNode CreateCopy() {
        System.IO.MemoryStream stream = new System.IO.MemoryStream();
        try {
            KeyedNode copy = new KeyedNode( GetSource(), GetCursor().GetPosition() );
            Write( stream );
            stream.Seek( 0, System.IO.SeekOrigin.Begin );
            copy.Read( stream );
            return copy;
        }
        finally {
            stream.Dispose();
        }
    }

    private void CopyFrom( KeyedNode other ) {
        currentKey = other.currentKey;
        if( currentKey == 0 ) {
            currentElement = null;
            return;
        }
        int index = FindIndex( currentKey );
        KeyLocator locator = new KeyLocator( GetSource().GetDriver().GetTableView( index ) );
        System.IO.MemoryStream stream = new System.IO.MemoryStream();
        try {
            // The other element is copied through a stream, so the two nodes never share one
            // element instance.
            other.currentElement.Write( stream );
            stream.Seek( 0, System.IO.SeekOrigin.Begin );
            currentElement = Create( GetSource(), locator.GetTypeId(), stream );
        }
        finally {
            stream.Dispose();
        }
    }
}
