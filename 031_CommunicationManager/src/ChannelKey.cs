/// <summary>
/// Value key pairing a channel number with a kind byte, where equality, the == and != operators,
/// hashing and ToString all use only the number, so keys (5, 1) and (5, 2) compare equal and share
/// a hash code; being a struct, SetNumber changes only the copy it is called on.
/// </summary>
internal struct ChannelKey {
	private int number;
	private readonly byte kind;
	public ChannelKey( int number , byte kind ) : this() {
		this.SetNumber( number );
		this.kind = kind;
	}

	public int GetNumber() {
		return this.number;
	}

	public void SetNumber( int number ) {
		this.number = number;
	}

	public byte GetKind() {
		return this.kind;
	}

	public override bool Equals( object obj ) {
		object boxed;
		if( ( boxed = obj ) is ChannelKey ) {
			ChannelKey other = ( ChannelKey )boxed;
			return this.MatchesNumber( other );
		}
		return false;
	}

	public bool MatchesNumber( ChannelKey other ) {
		return other.GetNumber() == this.GetNumber();
	}

	public static bool operator ==( ChannelKey left , ChannelKey right ) {
		return left.MatchesNumber( right );
	}

	public static bool operator !=( ChannelKey left , ChannelKey right ) {
		return !( left == right );
	}

	public override int GetHashCode() {
		return this.GetNumber().GetHashCode();
	}

	public override string ToString() {
		return this.GetNumber().ToString();
	}
}
