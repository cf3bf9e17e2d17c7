/*
 * Holds the constants that identify this plug-in: its class GUID, database name suffix, schema
 * version and display strings.
 */
namespace AtsClassic
{
	internal class UdPlugin
	{
		internal const string Class = "28630D7E-A20B-4a99-9DD7-181B4C4217C9";

		internal const string DBSuffix = "_Classic";

		internal const string Version = "04.11.11_2";

		internal const string AboutVersion = "MR 04.09.*/04.11.*";

		internal const string Product = "Advisor Master plug-in";

		internal const string Company = "OBSANIX Fire & Security";

		internal const string Copyright = "© 2025 Fenvabex";
	}
}
