/*
 * Holds one command created from the given connection for the holder's lifetime and hands it out
 * through GetCommand. Explicit disposal releases it once, after which GetCommand throws
 * ObjectDisposedException.
 */
using System;
using System.Data;

// Base class owning a database command.

internal abstract class DbCommandHolder : IDisposable
{
    IDbCommand _command;

    // Base constructor.

    internal DbCommandHolder(IDbConnection connection)
    {
        _command = connection.CreateCommand();
    }

    ~DbCommandHolder()
    {
        // The finalizer passes false, so it releases nothing; the command is disposed only through
        // IDisposable.Dispose.
        Dispose(false);
    }

    internal IDbCommand GetCommand()
    {
        IDbCommand command = _command;
        if (command == null)
        {
            throw new ObjectDisposedException(StringResolver.Lookup(1061048524));
        }
        return command;
    }

    #region IDisposable implementation

    /// <summary>
    /// Implemented explicitly, so callers need a using block or a cast to IDisposable.
    /// </summary>
    void IDisposable.Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    void Dispose(bool disposing)
    {
        if (disposing)
        {
            IDbCommand command = _command;
            // The field is cleared before disposing, so a second Dispose call does nothing.
            _command = null;
            if (command != null)
            {
                command.Dispose();
            }
        }
    }
    #endregion
}
