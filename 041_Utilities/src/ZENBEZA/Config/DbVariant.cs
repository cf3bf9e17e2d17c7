namespace ZENBEZA.Config
{
    /// <summary>
    /// Marks appended to a firmware subvariant ("fw|IF...") for panels in extended mode or with
    /// OSDP support.
    /// </summary>
    public static class DbVariant
    {
        public const string ExtendedMode = "X";
        public const string OsdpSupport = "O";
    }
}
