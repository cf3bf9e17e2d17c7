using System;
using System.Data;
using System.Text;
using System.Threading.Tasks;

namespace DbBackup
{
    /// <summary>Class for inserting bulk data into a table.</summary>
    internal class BulkInsert : IDisposable
    {
        /// <summary>Maximum number of rows per statement.</summary>
        private const int MaxRowCount = 1000;
        /// <summary>Maximum number of parameters that can be specified in one statement.</summary>
        private const int MaxParameters = 2100 - 10;
        /// <summary>Test mode if <c>true</c>.</summary>
        private readonly bool dry;
        /// <summary>Command.</summary>
        private readonly IDbCommand command;
        /// <summary>Number of columns.</summary>
        private readonly int columnCount;
        /// <summary>Command header string.</summary>
        private readonly string commandHeader;
        /// <summary>Maximum number of rows per statement.</summary>
        private readonly int maxRows;
        /// <summary>Command parameters.</summary>
        private readonly IDbDataParameter[,] parameters;
        /// <summary>Actual number of rows when preparing.</summary>
        private int lastRowCount;
        /// <summary>Number of rows.</summary>
        private int rowCount;

        /// <summary>Constructor.</summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="dry">Test mode without execution if true.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="columnNames">Column name string.</param>
        /// <param name="paramTypes">Parameter types.</param>
        /// <param name="paramSizes">Parameter sizes.</param>
        internal BulkInsert(IDbTransaction transaction, bool dry, string tableName,
            string[] columnNames, DbType[] paramTypes, int[] paramSizes)
        {
            this.command = transaction.Connection.CreateCommand();
            this.command.Transaction = transaction;
            this.dry = dry;
            this.columnCount = columnNames.Length;
            this.commandHeader = "INSERT INTO " + tableName + " (" + string.Join(",", columnNames) + ") VALUES";
            // Caps rows so rows times columns stays within the parameter budget. For example, 7
            // columns allow 2090/7 = 298 rows.
            this.maxRows = Math.Min(MaxRowCount, MaxParameters / columnCount);
            // All parameters are created once and reused for every batch; only their values
            // change.
            this.parameters = new IDbDataParameter[maxRows, columnCount];
            var index = 0;
            for (var row = 0; row < maxRows; row++)
            {
                for (var col = 0; col < columnCount; col++)
                {
                    IDbDataParameter parameter;
                    parameters[row, col] = parameter = command.CreateParameter();
                    parameter.ParameterName = string.Format("@P{0}", index++);
                    parameter.DbType = paramTypes[col];
                    parameter.Size = paramSizes[col];
                    parameter.Value = DBNull.Value;
                }
            }
        }

        /// <summary>Insert asynchronously.</summary>
        /// <param name="values">Insert data.</param>
        internal async Task Run(object[] values)
        {
            for (var col = 0; col < columnCount; col++)
            {
                // values must have at least columnCount entries, in the same order as columnNames.
                parameters[rowCount, col].Value = values[col];
            }
            rowCount++;
            if (rowCount == maxRows)
            {
                await Flush();
            }
        }

        /// <summary>Executes the SQL statement.</summary>
        internal async Task Flush()
        {
            if (rowCount <= 0)
            {
                return;
            }

            // Rebuilds and re-prepares the SQL only when the row count differs from the last
            // batch; full batches reuse the prepared command.
            if (lastRowCount != rowCount)
            {
                command.Parameters.Clear();
                var sql = new StringBuilder(commandHeader);
                for (var row = 0; row < rowCount; row++)
                {
                    if (row > 0)
                    {
                        sql.Append(',');
                    }
                    sql.Append('(');
                    for (var col = 0; col < columnCount; col++)
                    {
                        if (col > 0)
                        {
                            sql.Append(',');
                        }
                        var parameter = parameters[row, col];
                        sql.Append(parameter.ParameterName);
                        command.Parameters.Add(parameter);
                    }
                    sql.Append(')');
                }
                command.CommandText = sql.ToString();
                command.Prepare();
                lastRowCount = rowCount;
            }
            if (!dry)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        // Execution errors are passed on, so the caller is told when a batch
                        // fails to insert.
                        return command.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                });
            }
            // rowCount is reset even when dry is true, so a dry run walks through the same
            // batching without writing.
            rowCount = 0;
        }

        /// <summary>Resource disposal.</summary>
        void IDisposable.Dispose()
        {
            command.Dispose();
        }
    }
}
