// The other half of BlobStorage, which the tree lacks: its SQL and parameter names and the XZ
// argument it decompresses with (as ZalvaRel's UdFiles: "-d"). Written from the constants' names: one
// row per stored file in TbraleNixBackupConfig (date, detail, data; 051's 1.0.sql creates it), appended in
// chunks and read back by length and substring.
internal sealed partial class BlobStorage
{
    private const string TYPE_CLASS = "-d";

    private const string SqlResourceTbraleNixBackupConfigInsertDate = "@CreationDate";
    private const string SqlResourceTbraleNixBackupConfigInsertDetail = "@Detail";
    private const string SqlResourceTbraleNixBackupConfigInsertObject = "@Data";
    private const string SqlResourceDetailKeyId = "@Id";
    private const string SqlResourceTbraleNixBackupConfigSelectChunkStart = "@Start";
    private const string SqlResourceTbraleNixBackupConfigSelectChunkSize = "@Size";

    private const string SqlResourceTbraleNixBackupConfigInsertSql =
        "INSERT INTO [TbraleNixBackupConfig] ([CreationDate], [Detail], [Data]) VALUES (@CreationDate, @Detail, @Data)";
    private const string SqlResourceTbraleNixBackupConfigSelectRowId = "SELECT CAST(SCOPE_IDENTITY() AS int)";
    private const string SqlResourceDetailAppendInsertSql = "UPDATE [TbraleNixBackupConfig] SET [Data].WRITE(@Data, NULL, 0) WHERE [Id] = @Id";
    private const string SqlResourceTbraleNixBackupConfigSelectLengthSql =
        "SELECT CAST(DATALENGTH([Data]) AS bigint) FROM [TbraleNixBackupConfig] WHERE [Id] = @Id";
    private const string SqlResourceTbraleNixBackupConfigSelectChunkObjectSql =
        "SELECT SUBSTRING([Data], @Start, @Size) FROM [TbraleNixBackupConfig] WHERE [Id] = @Id";
    private const string SqlResourceTbraleNixBackupConfigDeleteAllSql = "DELETE FROM [TbraleNixBackupConfig] WHERE [Id] = @Id";
}
