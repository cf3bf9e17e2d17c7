using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class Messages
{
    private static ResourceManager resourceManager;

    private static CultureInfo resourceCulture;

    internal Messages()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new ResourceManager(StringLookup.ResolveString(-1350922246),
                                                  typeof(Messages).Assembly);
        }

        return resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static string GetMessage01()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922255), resourceCulture);
    }

    internal static string GetMessage02()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922469), resourceCulture);
    }

    internal static string GetMessage03()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922437), resourceCulture);
    }

    internal static string GetMessage04()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922407), resourceCulture);
    }

    internal static string GetMessage05()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922378), resourceCulture);
    }

    internal static string GetMessage06()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922602), resourceCulture);
    }

    internal static string GetMessage07()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922565), resourceCulture);
    }

    internal static string GetMessage08()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922533), resourceCulture);
    }

    internal static string GetMessage09()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922501), resourceCulture);
    }

    internal static string GetMessage10()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922729), resourceCulture);
    }

    internal static string GetMessage11()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922750), resourceCulture);
    }

    internal static string GetMessage12()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922705), resourceCulture);
    }

    internal static string GetMessage13()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922662), resourceCulture);
    }

    internal static string GetMessage14()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922681), resourceCulture);
    }

    internal static string GetMessage15()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922642), resourceCulture);
    }

    internal static string GetMessage16()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922850), resourceCulture);
    }

    internal static string GetMessage17()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922874), resourceCulture);
    }

    internal static string GetMessage18()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922834), resourceCulture);
    }

    internal static string GetMessage19()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922787), resourceCulture);
    }

    internal static string GetMessage20()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922811), resourceCulture);
    }

    internal static string GetMessage21()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922766), resourceCulture);
    }

    internal static string GetMessage22()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922977), resourceCulture);
    }

    internal static string GetMessage23()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922999), resourceCulture);
    }

    internal static string GetMessage24()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922951), resourceCulture);
    }

    internal static string GetMessage25()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922967), resourceCulture);
    }

    internal static string GetMessage26()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922923), resourceCulture);
    }

    internal static string GetMessage27()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922882), resourceCulture);
    }

    internal static string GetMessage28()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350922895), resourceCulture);
    }

    internal static string GetMessage29()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350923108), resourceCulture);
    }

    internal static string GetMessage30()
    {
        return GetResourceManager().GetString(StringLookup.ResolveString(-1350923127), resourceCulture);
    }

    internal static string MEPAccessUC40
    {
        get { return "UC x40"; }
    }

    internal static string MissingDbConnectionErrorMessage
    {
        get { return "No database connection string is configured."; }
    }

    internal static string NonePluginName()
    {
        return "None";
    }

    internal static string PluginFileHasNoName()
    {
        return "The plugin file {0} has no usable name.";
    }

    internal static string zr()
    {
        return "The plugins found do not match the plugins registered in the database.";
    }
}
