/// <summary>
/// Holds a flags byte, an owner token, a name, two token arrays and a fallback token behind plain
/// get/set pairs that store references as given, arrays included. HasReadFlag tests bit value 1 and
/// HasWriteFlag tests bit value 2, so flags 3 report both and 0 report neither. The FlagsBase
/// override always returns 2.
/// </summary>
internal sealed class AclEntry : FlagsBase
{
	private byte flags;

	private MethodToken owner;

	private string name;

	private MethodToken[] entries;

	private MethodToken[] readEntries;

	private MethodToken fallback;

	public byte GetFlags()
	{
		return flags;
	}

	public void SetFlags(byte value)
	{
		flags = value;
	}

	public bool HasWriteFlag()
	{
		return (GetFlags() & 2) != 0;
	}

	public bool HasReadFlag()
	{
		return (GetFlags() & 1) != 0;
	}

	public MethodToken GetOwner()
	{
		return owner;
	}

	public void SetOwner(MethodToken value)
	{
		owner = value;
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
	}

	public MethodToken[] GetEntries()
	{
		return entries;
	}

	public void SetEntries(MethodToken[] value)
	{
		entries = value;
	}

	public MethodToken[] GetReadEntries()
	{
		return readEntries;
	}

	public void SetReadEntries(MethodToken[] value)
	{
		readEntries = value;
	}

	public MethodToken GetFallback()
	{
		return fallback;
	}

	public void SetFallback(MethodToken value)
	{
		fallback = value;
	}

	public override byte __n81c5696699afce5a134e69dc()
	{
		return 2;
	}
}
