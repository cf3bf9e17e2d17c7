namespace ZENBEZA.Utilities.CardCalc
{
    /// <summary>
    /// The card-calculator settings names of the assembly's resource table. The table is not in the
    /// tree: each entry gives its number as text.
    /// </summary>
    internal static class Resources
    {
        internal static string addr_0_178 => "#178";
        internal static string addr_0_179 => "#179";
        internal static string addr_0_180 => "#180";
        internal static string addr_0_181 => "#181";
        internal static string addr_0_182 => "#182";
        internal static string addr_0_183 => "#183";
        internal static string addr_0_184 => "#184";
        internal static string addr_0_185 => "#185";
        internal static string addr_0_186 => "#186";
        internal static string addr_0_187 => "#187";
    }
}
