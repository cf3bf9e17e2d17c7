/// <summary>
/// Two value codecs that move properties between caller types and stored buffer slots. DoubleType
/// handles a 32-bit value that can be read or written as int, long, a 4-byte array, an IPv4 address
/// or a string. Its raw integer keeps the first address byte in its lowest 8 bits, so [127,0,0,1]
/// is stored as 0x0100007F. ByteArrayType keeps a variable-length payload in a fixed-size block
/// whose first byte holds the payload length. Reads, status checks and GetEncodedLength all depend
/// on that prefix byte, which WritePrefixed sets.
/// </summary>
internal sealed class DoubleType : ValueCodec {
    internal DoubleType( MetadataReader metadata, EncodedPacket packet, BufferReader reader ) : base( metadata, packet, reader ) { }

    internal override void Describe( AttributeMap attributes, BufferReader reader ) {
        attributes.WithLabel( StringTable.GetString( 126762880 ) );
        WriteDescription( attributes );
    }

    internal override object GetValue( BufferReader reader, int index, object targetType ) {
        // A raw value that IsDefaultValue accepts means nothing was stored, so the read yields
        // null rather than zero.
        long raw = ReadInt64( reader, index );
        if( IsDefaultValue( raw ) ) { return null; }
        if( raw < 0L || raw > 4294967295L ) {
            throw new Ace.InternalErrorException( 9571073 );
        }
        // The int branch returns the raw value as is, with no byte reordering.
        if( targetType == typeof( int ) ) {
            return (int) raw;
        }
        // The raw value is split low byte first, so raw 0x0100007F gives bytes [127,0,0,1]; the
        // byte[], string and IPAddress results all use this order.
        byte[] bytes = new byte[ 4 ];
        bytes[ 0 ] = (byte) raw;
        bytes[ 1 ] = (byte) ( raw >> 8 );
        bytes[ 2 ] = (byte) ( raw >> 16 );
        bytes[ 3 ] = (byte) ( raw >> 24 );
        if( targetType == typeof( byte[] ) ) {
            return bytes;
        }
        if( targetType == typeof( long ) ) {
            // The long result puts bytes[0] in the top byte, which reverses the stored order: raw
            // 0x0100007F becomes 0x7F000001. ConvertToRangedValue's long branch applies the
            // inverse swap.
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
        // An int is stored unchanged, matching the int branch of GetValue.
        if( value is int ) {
            return (int) value;
        }
        if( value is long ) {
            long longValue = (long) value;
            if( longValue >= 0L && longValue <= 4294967295L ) {
                // The bytes are swapped back into storage order, so 0x7F000001 is stored as
                // 0x0100007F.
                return ( (byte) longValue << 24 ) | ( (byte) ( longValue >> 8 ) << 16 ) | ( (byte) ( longValue >> 16 ) << 8 ) | ( (byte) ( longValue >> 24 ) );
            }
            throw new System.ArgumentOutOfRangeException( StringTable.GetString( 126762922 ), value, ErrorMessages2.RangeErrorMessage() );
        }
        byte[] bytes = value as byte[];
        if( bytes != null ) {
            if( bytes.Length == 4 ) {
                // The array is packed with bytes[0] as the lowest byte, the inverse of the split
                // in GetValue.
                return bytes[ 0 ] | ( bytes[ 1 ] << 8 ) | ( bytes[ 2 ] << 16 ) | ( bytes[ 3 ] << 24 );
            }
            throw new System.ArgumentException( string.Format( System.Globalization.CultureInfo.CurrentCulture, ErrorMessages2.GetMessage05(), bytes.Length ), StringTable.GetString( 126762941 ) );
        }
        string text = value as string;
        if( text != null ) {
            // IPAddress.Parse throws on text it cannot parse. An IPv6 address gives 16 bytes and
            // fails the length check below.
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

internal sealed class ByteArrayType : BlockRecordBase {
    internal ByteArrayType( MetadataReader metadata, EncodedPacket packet, BufferReader reader ) : base( metadata, packet, reader ) { }

    internal override void Describe( AttributeMap attributes, BufferReader reader ) {
        int size = GetBlockSize( reader );
        // The first byte of each block is the length prefix, so blocks of 2 to 256 bytes hold
        // payloads of 1 to 255 bytes. The limit passed on is size - 1.
        if( size < 2 || size > 256 ) { throw new Ace.InternalErrorException( 9571074 ); }
        base.WritePrefixed( attributes, 0, size - 1 );
    }

    internal override Ace.PropertyStatus GetStatus( BufferReader reader, int index ) {
        // A block size of -1 from the context marks the property as blocked, and this is checked
        // before any block is read.
        if( GetBlockSize( reader.GetContext() ) == -1 ) {
            return Ace.PropertyStatus.Blocked;
        }
        byte[] block = ReadBlock( reader, index );
        if( block.Length == 0 ) { throw new Ace.InternalErrorException( 9571075 ); }
        int length = block[ 0 ] & 0xff;
        // A prefix that claims as many bytes as the block holds, or more, cannot fit after the
        // prefix byte. The status check reports Empty here, while GetValue throws for the same
        // case.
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
        // The payload must be at least one byte shorter than the block to leave room for the
        // prefix. With size 8, at most 7 bytes fit.
        if( size <= value.Length ) {
            throw new System.ArgumentException( ErrorMessages2.GetMessage17() );
        }
        // The new block starts zeroed, so unused bytes after the payload are written as zero. For
        // example, [3,a,b,c,0,0,0,0] for a 3-byte value in an 8-byte block.
        byte[] block = new byte[ size ];
        block[ 0 ] = (byte) value.Length;
        System.Buffer.BlockCopy( value, 0, block, 1, value.Length );
        WriteBlock( reader, index, block );
    }

    internal override int GetEncodedLength( byte[] buffer, int offset, int count ) {
        // The encoded length is the prefix value plus the prefix byte itself. The block above
        // gives 4.
        return buffer[ offset ] + 1;
    }
}

