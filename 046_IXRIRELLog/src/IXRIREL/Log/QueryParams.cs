namespace IXRIREL.Log
{
    /// <summary>
    /// Where the text form of a card number is kept for one card type: the table and its key column
    /// (rows also carry [TextCardNumber] and [PanelId_FK]).
    /// </summary>
    internal sealed class QueryParams
    {
        private readonly string tableName;
        private readonly string columnName;

        internal QueryParams(string tableName, string columnName)
        {
            this.tableName = tableName;
            this.columnName = columnName;
        }

        public string GetTableName()
        {
            return tableName;
        }

        public string GetColumnName()
        {
            return columnName;
        }
    }
}
