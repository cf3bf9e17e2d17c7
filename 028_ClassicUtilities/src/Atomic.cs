// Joined from SYTELOR.Utilities.Atomic (022), as the family Utilities hold it
namespace Classic.Utilities
{
	/// <summary>
	/// Atomic reference.
	/// </summary>
	public sealed class Atomic<TValue>
		where TValue : class
	{
		private volatile TValue mValue;

		/// <summary>
		/// Value.
		/// </summary>
		public TValue Value
		{
			get { return mValue; }
			set { mValue = value; }
		}

		/// <summary>
		/// Constructs from the initial value.
		/// </summary>
		/// <param name="initialValue">Initial value.</param>
		public Atomic(TValue initialValue)
		{
			mValue = initialValue;
		}

		/// <summary>
		/// Constructs.
		/// </summary>
		public Atomic()
		{}

		/// <summary>
		/// Compares-and-sets atomically.
		/// </summary>
		/// <param name="expect">Expected value.</param>
		/// <param name="update">New value.</param>
		/// <returns>True if succeeded; false otherwise.</returns>
		public bool CompareAndSet(TValue expect, TValue update)
		{
			// Compares references only, never Equals, so an equal but distinct instance does not
			// match the expected value.
			return ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref mValue, update, expect), expect);
		}

		/// <summary>
		/// Sets if the current value is either expected or update.
		/// </summary>
		/// <param name="expect">The expected value.</param>
		/// <param name="update">The new value.</param>
		/// <returns>True if succeeded; false otherwise.</returns>
		public bool SetWhen(TValue expect, TValue update)
		{
			// A single exchange attempt with no retry loop.
			TValue result = System.Threading.Interlocked.CompareExchange(ref mValue, update, expect);
			if (ReferenceEquals(result, expect))
				return true;
			// Also counts as success when another caller already stored the same update reference,
			// which makes repeated calls idempotent.
			if (ReferenceEquals(result, update))
				return true;

			return false;
		}
		/// <summary>
		/// Sets to the specified value atomically.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		/// <returns>The old value.</returns>
		public TValue GetAndSet(TValue newValue)
		{
			return System.Threading.Interlocked.Exchange(ref mValue, newValue);
		}
	}
}
