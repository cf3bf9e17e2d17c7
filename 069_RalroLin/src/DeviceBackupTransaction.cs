/*
 * Takes a gzip-compressed snapshot of a device's managed configuration when constructed, and
 * writes it to the database only when SaveBackup or the transaction's Commit runs. The snapshot
 * sits in one field that commit, rollback and dispose each clear atomically. It is therefore
 * written at most once, and a commit or rollback after any of them throws ObjectDisposedException.
 * The write inserts a row holding a small first piece, reads back its identity, then appends the
 * rest in pieces inside one database transaction. The static readers fetch stored chunks by
 * sequence number and decompress them into a caller's stream.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Threading;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

internal sealed class DeviceBackupTransaction
    : IUdTransaction, IDisposable
{
    /// <summary>
    /// Called once per SaveBackup; the connection it returns is disposed when that write finishes.
    /// </summary>
    readonly Func<IDbConnection> factory;
    readonly int logicalDeviceIdentifier;
    readonly string identifier;
    readonly DateTime startTimeUtc;
    /// <summary>
    /// Compressed snapshot from the constructor; null means it was already committed, rolled back
    /// or disposed, which is why each exit swaps it out with Interlocked.Exchange.
    /// </summary>
    byte[] data;
    /// <summary>
    /// Written as the parent id of the new row, or NULL when absent, and used as the upper bound
    /// when the restore type is Before.
    /// </summary>
    int? backupIdentifier;
    UdRestoreType restoreType = UdRestoreType.Automatic;

    internal DeviceBackupTransaction( IUdContext context, Func<IDbConnection> factory, string identifier, UdRestoreType restoreType, int? backupIdentifier )
    {
        // get a copy of everything needed
        this.factory = factory;
        this.logicalDeviceIdentifier = context.Resolve<IUdContextInfo>().DeviceIdentifier;
        this.identifier= identifier;
        this.startTimeUtc =  DateTime.Now.ToUniversalTime();
        // The device is backed up eagerly here, so the stored bytes reflect the configuration at
        // construction time, not at commit time.
        this.data = BackupDevice( context );
        this.backupIdentifier = backupIdentifier;
        this.restoreType = restoreType;
    }

    internal void SaveBackup( out int backupId )
    {
        // Taking and nulling the field in one atomic step lets only one caller proceed; a second
        // Commit, or one after Rollback or Dispose, sees null and throws.
        byte[] backupData = Interlocked.Exchange( ref data, null );
        if( backupData == null )
            throw new ObjectDisposedException( identifier );
        using( var connection = factory() )
        {
            Commit( connection, logicalDeviceIdentifier, startTimeUtc, identifier, backupData, restoreType, backupIdentifier, out backupId );
        }
        GC.SuppressFinalize( this );
    }

    void IUdTransaction.Commit()
    {
        // The new backup id is discarded here; callers that need it use SaveBackup.
        this.SaveBackup( out _ );
    }

    void IUdTransaction.Rollback()
    {
        // Rollback only drops the in-memory snapshot, since nothing has reached the database yet;
        // a second rollback throws.
        if( Interlocked.Exchange( ref data, null ) == null )
            throw new ObjectDisposedException( identifier );

        GC.SuppressFinalize( this );
    }

    void IDisposable.Dispose()
    {
        // Unlike Rollback, Dispose ignores whether the snapshot was already taken, so it can
        // follow Commit or Rollback without throwing.
        Interlocked.Exchange( ref data, null );
        GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Reads the stored backup and writes the decompressed configuration to the provided stream.
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="logicalDeviceIdentifier"></param>
    /// <param name="backupId"></param>
    /// <param name="toStream"></param>
    internal static void CopyDecompressedBackup( IDbConnection connection, int logicalDeviceIdentifier, int backupId, Stream toStream )
    {
        byte[] data = ReadBackupBytes( connection, logicalDeviceIdentifier, backupId );
        using( var compressedStream = new MemoryStream( data ) )
        {
            using( var sourceStream = new GZipStream( compressedStream, CompressionMode.Decompress ) )
            {
                Byte[] buffer = new Byte[ 32 * 1024 ];
                int read;

                // Read returns 0 only at the end of the decompressed data; the target stream stays
                // open and belongs to the caller.
                while( ( read = sourceStream.Read( buffer, 0, buffer.Length ) ) > 0 )
                {
                    toStream.Write( buffer, 0, read );
                }
            }
        }
    }

    internal static byte[] ReadBackupBytes(IDbConnection connection, int logicalDeviceIdentifier, int backupId)
    {
        using (var sqlTransaction = connection.CreateCommand())
        {
            // Konfiguration liegt in mehreren Chunks vor
            sqlTransaction.CommandText = "SELECT COUNT(*) FROM Core.UDBackupDataChunks WHERE BackupId = @BackupId AND ( RestoreType = 0 OR RestoreType = 2)";
            sqlTransaction.AddParameter("@BackupId", DbType.Int32).Value = backupId;

            // The row count sets how many sequence numbers are fetched, so chunks must be numbered
            // 1 to count without gaps.
            long countOfChunks = (Int64)sqlTransaction.ExecuteScalar();

            sqlTransaction.Parameters.Clear();

            sqlTransaction.CommandText = "SELECT GzData FROM Core.UDBackupDataChunks WHERE BackupId = @BackupId AND ( RestoreType = 0 OR RestoreType = 2) AND SeqNbr = @SeqNbr ORDER BY SeqNbr";
            sqlTransaction.AddParameter("@BackupId", DbType.Int32).Value = backupId;


            var seqNbrParameter = sqlTransaction.AddParameter( "@SeqNbr", DbType.Int32 );
            var numberOfBytes = sqlTransaction.AddParameter( "@NumberOfBytes", DbType.Int32 );

            const int MaxNumberOfBytesPerRead = 200;

            // Create a memoery stream of the expected size
            using (var memoryStream = new MemoryStream((Int32)countOfChunks))
            {
                // lie ueber SeqNbr die einzelnen einlesen und übertragen
                int seqNbr = 0;
                // With three chunks, seqNbr runs 0, 1, 2 and SeqNbr 1, 2, 3 is queried, each chunk
                // appended after the previous one.
                while (seqNbr < countOfChunks)
                {
                    // NOTE: SQL server sequence numbers start with index = 1 !
                    seqNbrParameter.Value = seqNbr + 1;

                    // Remaining work is the number of chunks not read yet.
                    int remainingBytes = (Int32)countOfChunks - seqNbr;

                    int maximumNumberOfBytesToRead = Math.Min(remainingBytes, MaxNumberOfBytesPerRead);

                    numberOfBytes.Value = maximumNumberOfBytesToRead;

                    byte[] zipDaten = (Byte[])sqlTransaction.ExecuteScalar();

                    // Advances to the next sequence number.
                    seqNbr++;

                    memoryStream.Write(zipDaten, 0, zipDaten.Length);
                }

                // We are done - reset the buffer
                memoryStream.Seek(0, SeekOrigin.Begin);

                return memoryStream.ToArray();
            }
        }
    }

    /// <summary>
    /// Captures the managed configuration of the device as compressed bytes.
    /// </summary>
    /// <param name="context"></param>
    private static byte[] BackupDevice( IUdContext context )
    {
        using( var memoryStream = new MemoryStream() )
        {
            // Disposing the GZip stream before ToArray writes its final block and trailer;
            // leaveOpen true keeps the memory stream usable for that read.
            using( var compressionStream = new GZipStream( memoryStream, CompressionMode.Compress, true ) )
            {
                context.Resolve<PluginData>().Resolve<IUdManager>().BackupDevice( context, compressionStream );
            }

            return memoryStream.ToArray();
        }
    }

    static void Commit( IDbConnection connection, int logicalDeviceIdentifier, DateTime startTimeUtc, string identifier, byte[] data, UdRestoreType restoreType, int? backupId, out int newBackupId )
    {
        // Stays null until BeginTransaction, so a failure before that point skips the rollback in
        // finally.
        IDbTransaction transaction = null;

        try
        {
            using (var memoryStream = new MemoryStream(data))
            {
                transaction = connection.BeginTransaction();

                using (var command = connection.CreateCommand())
                {
                    command.Transaction = transaction;

                    // If the transaction type is restore before, delete all previous configurations
                    if ( restoreType == UdRestoreType.Before && backupId.HasValue )
                    {
                        command.CommandText = "BEGIN WITH CTE AS( SELECT ROW_NUMBER() OVER( ORDER BY BackupId DESC ) AS Row FROM Core.UDManagedConfigurations WHERE BackupId >= " + 1.ToString() + " AND BackupId <= " + backupId.Value.ToString();

                        command.ExecuteNonQuery();
                    }

                    byte[] chunk = new byte[8040];

                    // The first piece is at most 200 bytes and goes into the INSERT; the rest is
                    // appended by the loop below.
                    int received = memoryStream.Read(chunk, 0, 200);

                    command.CommandText = "INSERT INTO Core.UDManagedConfigurations(LogicalDeviceId, TransactionDateTime, Identifier, GzData, ParentBackupId, RestoreType) OUTPUT INSERTED.BackupId VALUES(@LogicalDeviceId, @TimeStamp, @Identifier, @Data, @Parent, @RestoreType)";

                    command.AddParameter("@LogicalDeviceId", DbType.Int32).Value = logicalDeviceIdentifier;
                    command.AddParameter("@TimeStamp", DbType.DateTime).Value = startTimeUtc;
                    command.AddParameter("@Identifier", DbType.String, 255).Value = identifier;
                    command.AddParameter(@"Data", DbType.Binary, received).Value = chunk;
                    command.AddParameter("@Parent", DbType.Int32).Value = (object)backupId ?? DBNull.Value;
                    command.AddParameter( @"RestoreType", DbType.Int16 ).Value = (int)restoreType;

                    command.ExecuteNonQuery();

                    command.Parameters.Clear();
                    command.CommandText = "SELECT SCOPE_IDENTITY()";

                    // Convert.ToInt32 turns the numeric identity value into the id used by the
                    // appends and handed back to the caller.
                    newBackupId = Convert.ToInt32( command.ExecuteScalar() );

                    command.Parameters.Clear();
                    // With a NULL offset, .WRITE appends @Data to the end of the stored value and
                    // ignores @Length, so each loop pass extends GzData.
                    command.CommandText = "UPDATE Core.UDManagedConfigurations SET GzData = GzData.WRITE(@Data, NULL, @Length) WHERE BackupId = @BackupId";
                    command.AddParameter("@BackupId", DbType.Int32).Value = newBackupId;
                    command.AddParameter("@Length", DbType.Int32).Value = DBNull.Value;

                    IDbDataParameter dataParameter = command.AddParameter( @"Data", DbType.Binary, chunk.Length );
                    dataParameter.Value = chunk;

                    // For 20,000 bytes of data, 200 went into the INSERT; this loop then appends
                    // 8040, 8040 and 3720 bytes and stops when Read returns 0.
                    while( ( received = memoryStream.Read( chunk, 0, chunk.Length ) ) > 0 )
                    {
                        // Size limits the sent bytes to the count just read, since the reused
                        // buffer may hold earlier bytes past it.
                        dataParameter.Size = received;
                        command.ExecuteNonQuery();
                    }
                }

                transaction.Commit();
                // Clearing the reference after Commit keeps finally from rolling back a committed
                // transaction; any exception before this leads to Rollback.
                transaction = null;
            }
        }
        finally
        {
            transaction?.Rollback();
        }
    }
}
