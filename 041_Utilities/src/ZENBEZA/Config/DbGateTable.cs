namespace ZENBEZA.Config
{
    /// <summary>
    /// Parameter names of the panel queries.
    /// </summary>
    public static class DbGateTable
    {
        public const string DB_FIELD_ID = "@panelId";
    }
}
