/*
 * Stores serialized configurations as compressed binary rows in a database and reads them back.
 * Saving compresses a ProtectedBlob or Device in memory. InsertBlob then writes the bytes inside
 * one transaction: a first insert with up to 200 bytes, a row-id query, then appended chunks.
 * Reading goes the other way: WriteDataTo pulls the stored bytes in 200-byte slices into a stream,
 * UnCompressDataTo expands them, and FormatSerializer rebuilds the object. UseXzCompression picks
 * the codec for both directions, so writer and reader must agree.
 */
using System;
using System.Data;
using System.IO;
using BraleNixPlugin;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Windows.Forms;

using Ace.Ats;

using UdPluginApi.Data;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

using ZalvaRel;
using ZalvaRel.Export;
using ZalvaRel.Extensions;
using ZalvaRel.Templates;
using ZalvaRel.Tools;

using BraleNix.PanelManager;

internal sealed partial class BlobStorage
{
    /// <summary>
    /// Stores a configuration under the detail "BraleNixBackupConfig " plus the name, compressed,
    /// and returns the new row id from InsertBlob.
    /// </summary>
    internal static int SaveCompressedSource(IUdFailureLog _log, IDbConnection _conn, String _name, ProtectedBlob _file)
    {
        // Example: name "Main" gives the detail "BraleNixBackupConfig Main", which InsertBlob
        // binds as a string parameter of size 255, so prefix and name share that room.
        var _resourceDetail = "BraleNixBackupConfig " + _name;
        var _transformed = Compress(_log, _file);
        return InsertBlob(_conn, _resourceDetail, _transformed);
    }

    /// <summary>
    /// Same flow as SaveCompressedSource for a Device; the Compress overload chosen by the argument
    /// type decides how the device is serialized.
    /// </summary>
    internal static int SaveCompressedEntry(IUdFailureLog _log, IDbConnection _conn, String _name, Device _file)
    {
        var _resourceDetail = "BraleNixBackupConfig " + _name;
        var _transformed = Compress(_log, _file);
        return InsertBlob(_conn, _resourceDetail, _transformed);
    }

    /// <summary>
    /// Returns the id of the new row. The write commits only when every step ran; otherwise the
    /// finally block rolls back and the exception propagates.
    /// </summary>
    internal static int InsertBlob(IDbConnection _conn, string _resourceDetail, byte[] _transformed)
    {
        // Taken once, in UTC, and stored as the row date.
        var _dbt = DateTime.Now.ToUniversalTime();

        // Declared outside the try so finally can reach it; it stays null if BeginTransaction
        // throws, and the null-conditional rollback handles that case.
        IDbTransaction _trns = null;
        var _done = false;
        var _resourceID = -1;
        try
        {
            _trns = _conn.BeginTransaction();
            using (var _transformedStream = new MemoryStream(_transformed))
            {
                using (IDbCommand _command = _conn.CreateCommand())
                {
                    _command.Transaction = _trns;
                    // The buffer serves both phases: the first read fills at most 200 bytes, and
                    // later reads fill up to all 8040. Example: 10,000 compressed bytes go out as
                    // 200 in the insert, then 8040, then 1760 appended.
                    var _buffer = new Byte[8040];

                    // Stream Meta-Data
                    var _bytesRead = _transformedStream.Read(_buffer, 0, 200);

                    _command.CommandText = SqlResourceTbraleNixBackupConfigInsertSql;
                    _command.AddParameter(SqlResourceTbraleNixBackupConfigInsertDate, DbType.DateTime).Value = _dbt;
                    _command.AddParameter(SqlResourceTbraleNixBackupConfigInsertDetail, DbType.String, 255).Value = _resourceDetail;
                    // The parameter size is the count actually read, so only those leading bytes
                    // of the larger buffer form the first row value.
                    _command.AddParameter(SqlResourceTbraleNixBackupConfigInsertObject, DbType.Binary, _bytesRead).Value = _buffer;

                    _command.ExecuteNonQuery();

                    // Cleared so the row-id query runs without the insert's parameters.
                    _command.Parameters.Clear();

                    // ID
                    _command.CommandText = SqlResourceTbraleNixBackupConfigSelectRowId;
                    // Read on the same command and transaction right after the insert, so it
                    // refers to that row; every append below keys on it.
                    _resourceID = Convert.ToInt32(_command.ExecuteScalar());
                    var _written = _bytesRead;

                    _command.Parameters.Clear();

                    // Stream Data
                    _command.CommandText = SqlResourceDetailAppendInsertSql;
                    _command.AddParameter(SqlResourceDetailKeyId, DbType.Int32).Value = _resourceID;

                    // One parameter is reused for every chunk and only its Size changes. The last,
                    // shorter read therefore sends just its own bytes, not leftovers from the
                    // previous read.
                    var _objectParameter = _command.AddParameter(SqlResourceTbraleNixBackupConfigInsertObject, DbType.Binary, _buffer.Length);
                    _objectParameter.Value = _buffer;

                    while ((_bytesRead = _transformedStream.Read(_buffer, 0, _buffer.Length)) > 0)
                    {
                        _objectParameter.Size = _bytesRead;
                        _command.ExecuteNonQuery();
                        _written += _bytesRead;
                    }

                    // _done is set only after the last append, so finally commits. The return
                    // value is fixed before Commit runs, and if Commit throws the caller gets the
                    // exception instead of the id.
                    _done = true;
                    return _resourceID;
                }
            }
        }
        finally
        {
            if (_done) _trns.Commit();
            else _trns?.Rollback();
        }
    }

    /// <summary>
    /// Fetch the stored bytes, decompress, deserialize. Each stream is rewound after being written
    /// because writing leaves the position at its end.
    /// </summary>
    internal static Device ReadEntry(IUdFailureLog _log, IDbConnection _conn, int _resourceID)
    {
        using (var _uncompressed = new MemoryStream())
        {
            using (var _compressed = new MemoryStream())
            {
                WriteDataTo(_conn, _resourceID, _compressed);
                _compressed.Seek(0, SeekOrigin.Begin);
                UnCompressDataTo(_log, _compressed, _uncompressed);
            }
            _uncompressed.Seek(0, SeekOrigin.Begin);
            return FormatSerializer.LoadDeviceStream(_log, _uncompressed);
        }
    }

    /// <summary>
    /// Same steps as ReadEntry, but deserializes with FormatSerializer.LoadStream into a
    /// ProtectedBlob.
    /// </summary>
    internal static ProtectedBlob ReadSource(IUdFailureLog _log, IDbConnection _conn, int _resourceID)
    {
        using (var _uncompressed = new MemoryStream())
        {
            using (var _compressed = new MemoryStream())
            {
                WriteDataTo(_conn, _resourceID, _compressed);
                _compressed.Seek(0, SeekOrigin.Begin);
                UnCompressDataTo(_log, _compressed, _uncompressed);
            }
            _uncompressed.Seek(0, SeekOrigin.Begin);
            return FormatSerializer.LoadStream(_log, _uncompressed);
        }
    }

    /// <summary>
    /// Returns the stored bytes still compressed, exactly as InsertBlob wrote them.
    /// </summary>
    internal static Byte[] ReadBlobBytes(IDbConnection _conn, int _resourceID)
    {
        using (var _uncompressed = new MemoryStream())
        using (var _compressed = new MemoryStream())
        {
            WriteDataTo(_conn, _resourceID, _compressed);
            _compressed.Seek(0, SeekOrigin.Begin);
            return _compressed.ToArray();
        }
    }

    /// <summary>
    /// Deletes by resource id on its own command, outside any transaction of this class.
    /// </summary>
    internal static void DeleteBlob(IDbConnection _conn, int _resourceID)
    {
        using (IDbCommand _command = _conn.CreateCommand())
        {
            _command.CommandText = SqlResourceTbraleNixBackupConfigDeleteAllSql;
            _command.AddParameter(SqlResourceDetailKeyId, DbType.Int32).Value = _resourceID;
            _command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Conditional("DEBUG") drops calls to this method wherever DEBUG is not defined at the call
    /// site.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    private static void TypeClassName(String _ignore, MemoryStream _class) { }

    private static void WriteDataTo(IDbConnection _conn, int _resourceID, Stream _resourceStream)
    {
        using (IDbCommand _command = _conn.CreateCommand())
        {
            // Length
            _command.CommandText = SqlResourceTbraleNixBackupConfigSelectLengthSql;
            _command.AddParameter(SqlResourceDetailKeyId, DbType.Int32).Value = _resourceID;
            // The scalar is unboxed straight to Int64, so the provider must return exactly that
            // type or the cast throws.
            var _resourceLength = (Int64)_command.ExecuteScalar();

            // Data
            _command.Parameters.Clear();
            _command.CommandText = SqlResourceTbraleNixBackupConfigSelectChunkObjectSql;
            _command.AddParameter(SqlResourceDetailKeyId, DbType.Int32).Value = _resourceID;

            var _startParameter = _command.AddParameter(SqlResourceTbraleNixBackupConfigSelectChunkStart, DbType.Int32);
            var _sizeParameter = _command.AddParameter(SqlResourceTbraleNixBackupConfigSelectChunkSize, DbType.Int32);

            Int32 _offset = 0;
            // Reads slices of at most 200 bytes, advancing by what came back. The start is passed
            // as offset + 1, so the chunk query counts from 1. Example: length 450 gives starts 1,
            // 201, 401 with sizes 200, 200, 50.
            while (_offset < _resourceLength)
            {
                _startParameter.Value = _offset + 1;
                var _size = Math.Min((Int32)_resourceLength - _offset, 200);
                _sizeParameter.Value = _size;

                var _buffer = (Byte[])_command.ExecuteScalar();
                _offset += _buffer.Length;
                _resourceStream.Write(_buffer, 0, _buffer.Length);
            }

            _resourceStream.Flush();
        }
    }

    private static Byte[] Compress(IUdFailureLog _log, ProtectedBlob _configuration)
    {
        var _ms = new MemoryStream();
        using (Stream _serial = _configuration.OpenStream())
        {
            if (UseXzCompression())
            {
                new UdXz(_log).Execute(_serial, _ms);
            }
            else
            {
                // leaveOpen true keeps _ms usable after the GZipStream is disposed; that Dispose
                // writes the final compressed bytes before ToArray runs.
                using (GZipStream _gzip = new GZipStream(_ms, CompressionMode.Compress, true))
                {
                    _serial.CopyTo(_gzip);
                }
            }
        }
        _ms.Seek(0, SeekOrigin.Begin);
        return _ms.ToArray();
    }

    private static Byte[] Compress(IUdFailureLog _log, Device _configuration)
    {
        var _ms = new MemoryStream();
        // Unlike the ProtectedBlob overload, the device is first serialized into a MemoryStream
        // and rewound so UdXz can read it; the GZip branch serializes straight into the
        // compressor.
        if (UseXzCompression())
        {
            using (var _serial = new MemoryStream())
            {
                _configuration.SerialCopyTo(_serial);
                _serial.Seek(0, SeekOrigin.Begin);
                new UdXz(_log).Execute(_serial, _ms);
            }
        }
        else
        {
            using (GZipStream _gzip = new GZipStream(_ms, CompressionMode.Compress, true))
            {
                _configuration.SerialCopyTo(_gzip);
            }
        }
        _ms.Seek(0, SeekOrigin.Begin);
        return _ms.ToArray();
    }

    private static void UnCompressDataTo(IUdFailureLog _log, Stream _compressed, Stream _uncmp)
    {
        if (UseXzCompression())
        {
            // Decompression passes TYPE_CLASS to UdXz, which the compression calls do not.
            new UdXz(_log, TYPE_CLASS).Execute(_compressed, _uncmp);
        }
        else
        {
            // leaveOpen true leaves the caller's compressed stream open; the caller disposes it.
            using (GZipStream _gzip = new GZipStream(_compressed, CompressionMode.Decompress, true))
            {
                _gzip.CopyTo(_uncmp);
            }
        }
    }

    /// <summary>
    /// Returns true, so every compress and decompress path here takes the UdXz branch. Changing it
    /// changes both the format of new rows and how existing rows are read.
    /// </summary>
    private static bool UseXzCompression()
    {
        return true;
    }
}
