/*
 * Holds the plug-in's identity constants: class GUID string, database name suffix, product text
 * and version, which AssemblyInfo also uses as the assembly version.
 */
namespace BraleNixA
{
	static class UdPlugin
	{
		internal const string Class = "DB7F20E8-4F2D-4d7a-8CF0-BD5C780CEF8F";
		internal const string DBSuffix = "_BraleNix";
		internal const string Version = "4.12.1";
		internal const string Product = "BraleNixA(IP) plug-in";
		internal const string Company = "Contoso Alarms";
		internal const string Copyright = "© 2025 Contoso Alarms";
	}
}
