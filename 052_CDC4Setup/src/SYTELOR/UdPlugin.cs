/*
 * Central constants, imported statically by the setup code for its identity, suffix, product and
 * version values.
 */
namespace SYTELOR
{
    class UdPlugin
    {
        
        internal const string Class   = "A3506B7B-DA76-4DE1-A3A4-DE6AA96318C6";

        internal const string DBSuffix = "_SYTELOR";

        /// <summary>
        /// Must equal the last version case in Install.
        /// </summary>
        internal const string Version = "10.05.0";

        internal const string AboutVersion = "V10.05.*";

        internal const string Product = "SYTELOR plug-in";

        internal const string Company = "Fabrikam Systems";

        internal const string Copyright = "© 2025 Contoso";

    }
}
