/// <summary>
/// Mutable pair of a retry count and a pending flag, with plain getters and setters and no
/// validation.
/// </summary>
internal sealed class SessionState {
	private int retries;
	private bool isPending;
	public SessionState() {
	}

	public int GetRetries() => retries;

	public void SetRetries( int value ) {
		this.retries = value;
	}

	public bool GetIsPending() => isPending;

	public void SetIsPending( bool value ) {
		this.isPending = value;
	}
}
