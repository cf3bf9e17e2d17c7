using System.Data.Common;

internal sealed partial class ProtectedConnection
{
	private sealed partial class ProtectedTransaction
	{
		/// <summary>
		/// The inner connection's transaction, which the wrapped command is given.
		/// </summary>
		internal DbTransaction Transaction
		{
			get { return m_Transaction; }
		}
	}
}
