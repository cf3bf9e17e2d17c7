/// <summary>
/// Mutable holder for a connection record, a label and an enabled flag; as a ByteGenerator, its
/// Generate returns 0 whatever state is stored.
/// </summary>
internal sealed class EntryState : ByteGenerator {
	private ConnectionState record;
	private string label;
	private bool enabled;
	public EntryState() {
	}

	public ConnectionState GetRecord() => record;

	public void SetRecord( ConnectionState value ) {
		this.record = value;
	}

	public string GetLabel() => label;

	public void SetLabel( string value ) {
		this.label = value;
	}

	public bool GetEnabled() => enabled;

	public void SetEnabled( bool value ) {
		this.enabled = value;
	}

	public override byte Generate() {
		return 0;
	}
}
