/// <summary>
/// Holds at most one element, chosen by a nonzero key; key 0 means nothing is selected and
/// currentElement is null. Position 0 refers to the node itself, and other positions map to keys.
/// </summary>
internal sealed class KeyedNode : ElementAccessor {
    private ulong currentKey;
    private ElementAccessor currentElement;

    internal KeyedNode( DataSource source, int position ) : base( source, position ) { }

    internal override void Initialize() { }

    internal override void Load( System.IO.Stream stream ) {
        // Load and Save must agree: the element body follows the key only when the key is
        // nonzero.
        currentKey = decimal.ToUInt64( ReadNumber( stream, 0, (decimal) ulong.MaxValue ) );
        if( currentKey > 0UL ) {
            int index = FindIndex( currentKey );
            if( index == -1 ) { throw new Ace.InternalErrorException( 12780801 ); }
            KeyLocator locator = new KeyLocator( GetSource().GetDriver().GetTableView( index ) );
            currentElement = Create( GetSource(), locator.GetTypeId(), stream );
        }
    }

    internal override void Save( System.IO.Stream stream ) {
        WriteNumber( stream, currentKey );
        if( currentKey != 0UL ) {
            currentElement.Save( stream );
        }
    }

    internal override bool IsFirst( int position ) {
        ulong key = GetKeyAt( position );
        if( key == 0 ) { return false; }
        return FindIndex( key ) > 0;
    }

    internal override bool IsIndexInRange( int position, int value ) {
        if( position == 0 ) {
            return value == 0;
        }
        ElementAccessor element;
        GetElement( position, out element );
        return element.IsIndexInRange( 0, value );
    }

    internal override bool MatchElement( int position, object value ) {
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
        return element.MatchElement( 0, value );
    }

    internal override object GetElement( int position, int index ) {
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
        return currentElement.GetElement( 0, index );
    }

    internal override void SetElement( int position, int index, object value ) {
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
            return;
        }
        ElementAccessor element;
        bool isCurrent = GetElement( position, out element );
        element.SetElement( 0, index, value );
        // The selection switches only after the element accepted the value, so a throwing set
        // leaves the current key unchanged.
        if( !isCurrent ) {
            currentKey = key;
            currentElement = element;
        }
    }

    internal override bool TryGetElement( int position, object key, ref object value ) {
        if( position == 0 ) { return false; }
        ElementAccessor element;
        GetElement( position, out element );
        return element.TryGetElement( 0, key, ref value );
    }

    internal override bool TryGetElementValue( int position, ref object value ) {
        if( position == 0 ) { return false; }
        ElementAccessor element;
        GetElement( position, out element );
        return element.TryGetElementValue( 0, ref value );
    }

    internal override int ResolveOffset( int position ) {
        ulong key = GetKeyAt( position );
        int index = FindIndex( key );
        KeyLocator locator = new KeyLocator( GetSource().GetDriver().GetTableView( index ) );
        return locator.GetTypeId();
    }

    internal override bool ValidateAll() {
        if( currentKey == 0UL ) {
            return true;
        }
        int index = FindIndex( currentKey );
        KeyLocator locator = new KeyLocator( GetSource().GetDriver().GetTableView( index ) );
        return GetSource().Matches( locator.GetTypeKey() ) &&
            currentElement.ValidateAll();
    }

    internal override bool IsElementValid( int position, int index ) {
        if( position == 0 ) {
            return ValidateAll();
        }
        ulong key = GetKeyAt( position );
        if( currentKey != key ) {
            // Positions that are not selected count as valid.
            return true;
        }
        return currentElement.ValidateAll();
    }

    internal override decimal Aggregate( AggregateKind kind, ByteCursor cursor ) {
        ElementAccessor element;
        switch( kind ) {
            // The nested kinds read a position from the cursor and ask that position's element for
            // the plain kind. An unselected position gets a freshly created element.
            case AggregateKind.NestedMin:
                GetElement( cursor.ReadCheckedInt( false ), out element );
                return element.Aggregate( AggregateKind.Min, cursor );
            case AggregateKind.NestedMax:
                GetElement( cursor.ReadCheckedInt( false ), out element );
                return element.Aggregate( AggregateKind.Max, cursor );
            case AggregateKind.NestedCount:
                GetElement( cursor.ReadCheckedInt( false ), out element );
                return element.Aggregate( AggregateKind.Count, cursor );
            case AggregateKind.NestedSum:
                GetElement( cursor.ReadCheckedInt( false ), out element );
                return element.Aggregate( AggregateKind.Sum, cursor );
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
            Save( stream );
            stream.Seek( 0, System.IO.SeekOrigin.Begin );
            copy.Load( stream );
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
            other.currentElement.Save( stream );
            stream.Seek( 0, System.IO.SeekOrigin.Begin );
            currentElement = Create( GetSource(), locator.GetTypeId(), stream );
        }
        finally {
            stream.Dispose();
        }
    }
}
