/*
 * Stores a byte array across two tables and reads it back. The first 200 bytes go into a Revision
 * row along with the total length, and the rest go into RevisionData rows of up to 8040 bytes,
 * each keyed by revision Id and byte offset. SaveBlob writes all rows in one transaction and
 * returns the new revision Id. LoadBlob rebuilds the array by reading the head, then each chunk in
 * offset order, until the total length is reached.
 */
using System;
using System.Data;
using System.IO;
using ZalvaRel.Extensions;

internal sealed class BlobStorage
{
	internal static int SaveBlob(IDbConnection connection, string comment, byte[] data)
	{
		DateTime now = DateTime.Now.ToUniversalTime();
		IDbTransaction transaction = null;
		bool succeeded = false;
		int revisionId = -1;

		try
		{
			transaction = connection.BeginTransaction();

			using (MemoryStream stream = new MemoryStream(data))
			{
				using (IDbCommand command = connection.CreateCommand())
				{
					int offset;
					command.Transaction = transaction;
					byte[] buffer = new byte[8040];
					// The head holds at most 200 bytes: fewer when data is shorter, and none for
					// an empty array.
					int read = stream.Read(buffer, 0, 200);

					command.CommandText = "INSERT INTO Revision ([Modified], [Comment], [Data], [TotalSize]) VALUES (?, ?, ?, ?)";
					command.AddParameter("Modified", DbType.DateTime).Value = now;
					command.AddParameter("Comment", DbType.String, 255).Value = comment;
					// The value is the whole 8040-byte buffer, with the count actually read passed
					// as the parameter size.
					command.AddParameter("Data", DbType.Binary, read).Value = buffer;
					command.AddParameter("TotalSize", DbType.Int32).Value = data.Length;
					command.ExecuteNonQuery();

					command.Parameters.Clear();
					command.CommandText = "SELECT SCOPE_IDENTITY()";
					// Must follow the insert on the same connection and transaction to get the Id
					// that insert just generated.
					revisionId = Convert.ToInt32(command.ExecuteScalar());
					offset = read;
					command.Parameters.Clear();
					command.CommandText = "INSERT INTO RevisionData ([RevisionId], [Offset], [Data]) VALUES (?, ?, ?)";
					command.AddParameter("Id", DbType.Int32).Value = revisionId;
					IDbDataParameter offsetParameter = command.AddParameter("Offset", DbType.Int32);

					IDbDataParameter dataParameter = command.AddParameter("Data", DbType.Binary, buffer.Length);

					dataParameter.Value = buffer;

					// One command is reused, changing only the size and offset for each row. For
					// example, 20000 bytes give the 200-byte head and rows at offsets 200, 8240
					// and 16280, the last holding 3720 bytes.
					while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						dataParameter.Size = read;
						offsetParameter.Value = offset;
						command.ExecuteNonQuery();
						offset += read;
					}
				}

				succeeded = true;
			}
		}
		finally
		{
			// The flag is set only after every insert has run, so any exception causes a rollback
			// and still propagates. If BeginTransaction itself failed, there is nothing to roll
			// back.
			if (succeeded)
			{
				transaction.Commit();
			}
			else if (transaction != null)
			{
				transaction.Rollback();
			}
		}

		return revisionId;
	}

	internal static byte[] LoadBlob(IDbConnection connection, int revisionId)
	{
		using (MemoryStream unused = new MemoryStream())
		{
			using (MemoryStream stream = new MemoryStream())
			{
				ReadBlob(connection, revisionId, stream);
				stream.Seek(0, SeekOrigin.Begin);

				return stream.ToArray();
			}
		}
	}

	/// <summary>
	/// Deletes only the Revision row with that Id, outside any transaction.
	/// </summary>
	internal static void DeleteBlob(IDbConnection connection, int revisionId)
	{
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "DELETE Revision WHERE Id = ?";
			command.AddParameter("Id", DbType.Int32).Value = revisionId;
			command.ExecuteNonQuery();
		}
	}

	private static void ReadBlob(IDbConnection connection, int revisionId, Stream output)
	{
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = "SELECT TotalSize FROM Revision WHERE Id = ?";
			command.AddParameter("Id", DbType.Int32).Value = revisionId;

			// TotalSize is the int column SaveBlob writes with the data's length.
			long totalSize = Convert.ToInt64(command.ExecuteScalar());

			// Reuses the Id parameter bound for the TotalSize query.
			command.CommandText = "SELECT [Data] FROM Revision WHERE Id = ?";
			byte[] head = (byte[])command.ExecuteScalar();
			output.Write(head, 0, head.Length);

			command.Parameters.Clear();
			command.CommandText = "SELECT [Data] FROM RevisionData WHERE RevisionId = ? AND [Offset] >= ? AND [Offset] < ? + ? ORDER BY [Offset]";
			command.AddParameter("Id", DbType.Int32).Value = revisionId;

			IDbDataParameter offsetParameter = command.AddParameter("Offset", DbType.Int32);
			IDbDataParameter offsetEndParameter = command.AddParameter("OffsetEnd", DbType.Int32);
			IDbDataParameter lengthParameter = command.AddParameter("Length", DbType.Int32);

			// Each pass asks for the row whose Offset lies in [offset, offset + length), with
			// length at most 200. That window matches the row SaveBlob started at that offset, and
			// offset then advances by that row's size until totalSize is reached.
			for (int offset = head.Length; offset < totalSize; )
			{
				offsetParameter.Value = offset;
				offsetEndParameter.Value = offset;

				int length = Math.Min((int)totalSize - offset, 200);

				lengthParameter.Value = length;

				// If no row falls in the window, ExecuteScalar gives null and reading chunk.Length
				// throws.
				byte[] chunk = (byte[])command.ExecuteScalar();

				offset += chunk.Length;
				output.Write(chunk, 0, chunk.Length);
			}

			output.Flush();
		}
	}
}
