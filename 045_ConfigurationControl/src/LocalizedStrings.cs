using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class LocalizedStrings
{
    private static ResourceManager resourceManager;

    private static CultureInfo resourceCulture;

    internal LocalizedStrings()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new ResourceManager("<!!REMOVED!!>", typeof(LocalizedStrings).Assembly);
        }
        return resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static Bitmap GetBitmapResource1()
    {
        return (Bitmap)GetResourceManager().GetObject("ControllerListWarning", resourceCulture);
    }

    internal static Bitmap GetBitmapResource2()
    {
        return (Bitmap)GetResourceManager().GetObject("controller", resourceCulture);
    }

    internal static string GetStringResource1()
    {
        return GetResourceManager().GetString("delete.plugin_configs", resourceCulture);
    }

    internal static string GetStringResource2()
    {
        return GetResourceManager().GetString("can_not_display", resourceCulture);
    }

    internal static string GetStringResource3()
    {
        return GetResourceManager().GetString("bit_wire_Integer", resourceCulture);
    }

    internal static string GetStringResource4()
    {
        return GetResourceManager().GetString("bit_wire_Boolean", resourceCulture);
    }

    internal static string GetStringResource5()
    {
        return GetResourceManager().GetString("Data.TableName", resourceCulture);
    }

    internal static string GetStringResource6()
    {
        return GetResourceManager().GetString("Data.TableName.CNoiseBladeCriteriaNames", resourceCulture);
    }

    internal static Bitmap GetBitmapResource3()
    {
        return (Bitmap)GetResourceManager().GetObject("data_table", resourceCulture);
    }

    internal static string GetStringResource7()
    {
        return GetResourceManager().GetString("DataType", resourceCulture);
    }

    internal static string GetStringResource8()
    {
        return GetResourceManager().GetString("NoDataTypeFound", resourceCulture);
    }

    internal static string GetStringResource9()
    {
        return GetResourceManager().GetString("PartFilterListWarning", resourceCulture);
    }

    internal static string GetStringResource10()
    {
        return GetResourceManager().GetString("PartListWarning", resourceCulture);
    }

    internal static string GetStringResource11()
    {
        return GetResourceManager().GetString("Warning.title", resourceCulture);
    }

    internal static string GetStringResource12()
    {
        return GetResourceManager().GetString("AddServiceCondition", resourceCulture);
    }

    internal static Bitmap GetBitmapResource4()
    {
        return (Bitmap)GetResourceManager().GetObject("AddThreshold", resourceCulture);
    }

    internal static string GetStringResource13()
    {
        return GetResourceManager().GetString("CNoise_Crit_L", resourceCulture);
    }

    internal static string GetStringResource14()
    {
        return GetResourceManager().GetString("CNoise_Crit_R", resourceCulture);
    }

    internal static string GetStringResource15()
    {
        return GetResourceManager().GetString("CNoise_Name", resourceCulture);
    }

    internal static string GetStringResource16()
    {
        return GetResourceManager().GetString("CNoiseCriteria.Text", resourceCulture);
    }

    internal static string GetStringResource17()
    {
        return GetResourceManager().GetString("CNoiseCriteriaGridConfig.Text", resourceCulture);
    }

    internal static string GetStringResource18()
    {
        return GetResourceManager().GetString("CNoiseDurationGridConfig.Text", resourceCulture);
    }

    internal static string GetStringResource19()
    {
        return GetResourceManager().GetString("DeleteCNoiseCriterial.dlg", resourceCulture);
    }

    internal static string GetStringResource20()
    {
        return GetResourceManager().GetString("DeleteCNoiseDuration.dlg", resourceCulture);
    }

    internal static string GetStringResource21()
    {
        return GetResourceManager().GetString("DurationThres_MS", resourceCulture);
    }

    internal static Bitmap GetBitmapResource5()
    {
        return (Bitmap)GetResourceManager().GetObject("IXRIREL_O", resourceCulture);
    }

    internal static Bitmap GetBitmapResource6()
    {
        return (Bitmap)GetResourceManager().GetObject("product", resourceCulture);
    }

    internal static Bitmap GetBitmapResource7()
    {
        return (Bitmap)GetResourceManager().GetObject("SystemVariableDataSource", resourceCulture);
    }

    internal static string GetStringResource22()
    {
        return GetResourceManager().GetString("FilterThresholdName", resourceCulture);
    }

    internal static string GetStringResource23()
    {
        return GetResourceManager().GetString("FilterThresholdNotSet", resourceCulture);
    }

    internal static string GetStringResource24()
    {
        return GetResourceManager().GetString("FilterThresholdValid", resourceCulture);
    }

    internal static string GetStringResource25()
    {
        return GetResourceManager().GetString("FilterThresholdInValid", resourceCulture);
    }

    internal static string GetStringResource26()
    {
        return GetResourceManager().GetString("FilterThresholdValue", resourceCulture);
    }
}
