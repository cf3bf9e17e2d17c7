/*
 * Creates IDbCommand instances on demand from the connection held in a LazyConnection, behind a
 * lazily filled weak reference.
 */
using System.Data;
using SYTELOR.Utilities.Cache;
internal sealed class LazyCommandReference : LazyWeakReference<IDbCommand> {
    private readonly LazyConnection connection;
    internal LazyCommandReference(LazyConnection lazyConnection) {
        connection = lazyConnection;
    }
    protected override IDbCommand CreateInstance() {
        return connection.Value.CreateCommand();
    }
}
