/*
 * Offers small shared helpers: a help-file locator and extension methods that build ADO.NET
 * command parameters and Windows Forms grid columns. Each AddParameter overload asks the command
 * for a new parameter, fills in the name, DbType and optionally size or value, attaches it to the
 * command's Parameters collection and returns it for further setup. AddColumn appends a bound text
 * column to a DataGridView and reports where it landed.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZalvaRel;

namespace Classic.Utilities
{

    public static class Extensions
    {
        /// <summary>
        /// Built once when the class is first touched and shared by every caller; HelpFilePath only
        /// reads its Location.
        /// </summary>
        private static readonly UdHelp _help = new UdHelp("\\AtsTool.chm");

        public static string HelpFilePath
        {
            get
            {
                return _help.Location;
            }
        }

        /// <summary>
        /// Add parameter to command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="name">Parameter name</param>
        /// <param name="type">Parameter type</param>
        /// <returns>new IDbDataParameter</returns>
        public static IDbDataParameter AddParameter(this IDbCommand command, string name, DbType type)
        {
            // The command creates the parameter, so it has the provider's own parameter type;
            // adding it before returning lets the caller set Value afterwards, as this overload
            // leaves Value unset.
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = type;
            command.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Add parameter to command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="name">Parameter name</param>
        /// <param name="type">Parameter type</param>
        /// <param name="size">parameter size/width</param>
        /// <returns>new IDbDataParameter</returns>
        public static IDbDataParameter AddParameter(this IDbCommand command, string name, DbType type, int size)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = type;
            parameter.Size = size;
            command.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Add parameter to command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="name">Parameter name</param>
        /// <param name="type">Parameter type</param>
        /// <param name="value">Parameter value</param>
        /// <returns></returns>
        public static IDbDataParameter AddParameter(this IDbCommand command, string name, DbType type, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = type;
            // The value is assigned as passed, so a null stays null rather than becoming
            // DBNull.Value.
            parameter.Value = value;
            command.Parameters.Add(parameter);
            return parameter;
        }

        public static int AddColumn(this DataGridView grid, string columnName, Type dataType, string dataFieldName, bool visible)
        {


            // Always a text-box column; dataType only sets ValueType, and DataPropertyName binds
            // the column to that field when the grid has a data source.
            DataGridViewColumn textColumn = new DataGridViewTextBoxColumn();
            textColumn.HeaderText = columnName;
            textColumn.ValueType = dataType;
            textColumn.DataPropertyName = dataFieldName;
            textColumn.Visible = visible;
            grid.Columns.Add(textColumn);
            // IndexOf finds the column just added, so the result is its position in grid.Columns.
            return grid.Columns.IndexOf(textColumn);
        }
    }

}
