namespace IXRIREL.Utilities
{
	/// <summary>
	/// Atomic boolean.
	/// </summary>
	public sealed class AtomicBool
	{
		/// <summary>
		/// Stored as an int because Interlocked has no bool overloads; 0 means false and any other
		/// value reads as true.
		/// </summary>
		private volatile int mValue;

		/// <summary>
		/// Value.
		/// </summary>
		public bool Value
		{
			get { return mValue != 0; }
			set { mValue = value ? 1 : 0; }
		}

		/// <summary>
		/// Constructs from the initial value.
		/// </summary>
		/// <param name="initialValue">Initial value.</param>
		public AtomicBool(bool initialValue)
		{
			Value = initialValue;
		}

		/// <summary>
		/// Constructs.
		/// </summary>
		public AtomicBool()
		{}

		/// <summary>
		/// Compares-and-sets atomically.
		/// </summary>
		/// <param name="expect">Expected value.</param>
		/// <param name="update">New value.</param>
		/// <returns>True if succeeded; false otherwise.</returns>
		public bool CompareAndSet(bool expect, bool update)
		{
			int x = expect ? 1 : 0;
			// Succeeds only when the stored int equals the expected encoding, so the setter must
			// keep writing exactly 0 or 1.
			return (System.Threading.Interlocked.CompareExchange(ref mValue, update ? 1 : 0, x) == x);
		}

		/// <summary>
		/// Sets to the specified value atomically.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		/// <returns>The old value.</returns>
		public bool GetAndSet(bool newValue)
		{
			// Swaps unconditionally and returns whether the previous value was nonzero.
			return (System.Threading.Interlocked.Exchange(ref mValue, newValue ? 1 : 0) != 0);
		}
	}
}
