/*
 * Holds WinForms helpers: a shared help object for the utilities help file, exposed through its
 * location, and an extension that adds a bound text-box column to a DataGridView.
 */
using SYTELOR.Utilities.Api;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using ZalvaRel;

namespace SYTELOR.Utilities
{
    public static class Extensions
    {
        #region Private Static Fields

        private static readonly UdHelp _help = new UdHelp("SYTELOR.Utils.chm");

        #endregion Private Static Fields

        #region Public Static Properties

        public static string HelpFilePath
        {
            get
            {
                return (_help.Location);
            }
        }

        #endregion Public Static Properties


        #region Public Static Methods

        /// <summary>
        /// Returns the index that Columns.Add gives the new column. dataFieldName binds the column
        /// to that member of the data source, while columnName is only the header text.
        /// </summary>
        public static int AddColumn(
            this DataGridView grid,
            string columnName,
            Type dataType,
            string dataFieldName,
            bool visible)
        {
            return grid.Columns.Add(
                new DataGridViewTextBoxColumn
                        {
                            HeaderText = columnName,
                            ValueType = dataType,
                            DataPropertyName = dataFieldName,
                            Visible = visible
                        });
        }


        #endregion Public Static Methods
    }
}
