/*
 * Holds one command, created from the given connection during construction, and hands it out until
 * disposal. Explicit disposal clears the field before disposing the command, so any later
 * GetCommand call throws ObjectDisposedException. The finalizer path leaves the command alone.
 */
using System;
using System.Data;

internal abstract class DbCommandHolder : IDisposable
{
    private IDbCommand command;

    internal DbCommandHolder(IDbConnection connection)
    {
        this.command = connection.CreateCommand();
    }

    ~DbCommandHolder()
    {
        this.Dispose(disposing: false);
    }

    internal IDbCommand GetCommand()
    {
        return this.command ?? throw new ObjectDisposedException(StringLookup.abh(1514095772));
    }

    void IDisposable.Dispose()
    {
        this.Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            var command = this.command;
            this.command = null;
            command?.Dispose();
        }
    }
}
