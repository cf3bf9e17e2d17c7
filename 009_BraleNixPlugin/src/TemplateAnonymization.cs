// The data anonymization of the plug-in's four template tables (051 Scripts/1.0.sql), written from ConnectionFactoryResolver,
// which hands them out by GUID through QueryActivator: each clears who made the named plug-in's templates.
using System.Data;
using Newtonsoft.Json;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

/// <summary>
/// Clears the creator of one plug-in's templates in a template table; answers the number of templates cleared as JSON.
/// </summary>
internal abstract class TemplateAnonymization : DatabaseTaskBase
{
    private readonly string table;
    private readonly string pluginName;

    protected TemplateAnonymization(IUdDbConnectionFactory factory, string table, string pluginName) :
        base(factory)
    {
        this.table = table;
        this.pluginName = pluginName;
    }

    internal override string Execute()
    {
        using (var command = this.GetConnection().CreateCommand())
        {
            command.CommandText = "UPDATE [" + this.table + "] SET [CREATED_BY] = NULL WHERE [PLUGIN_NAME] = @pluginName AND [CREATED_BY] IS NOT NULL";
            command.AddParameter("@pluginName", DbType.String).Value = this.pluginName;
            return JsonConvert.SerializeObject(command.ExecuteNonQuery());
        }
    }
}

/// <summary>
/// The panel type templates.
/// </summary>
internal sealed class PanelTypeTemplateAnonymization : TemplateAnonymization
{
    internal PanelTypeTemplateAnonymization(IUdDbConnectionFactory factory, string pluginName) :
        base(factory, "PANEL_TYPE_TEMPLATES", pluginName)
    {
    }
}

/// <summary>
/// The activity type templates.
/// </summary>
internal sealed class ActivityTypeTemplateAnonymization : TemplateAnonymization
{
    internal ActivityTypeTemplateAnonymization(IUdDbConnectionFactory factory, string pluginName) :
        base(factory, "ACTIVITY_TYPE_TEMPLATES", pluginName)
    {
    }
}

/// <summary>
/// The PTRX templates.
/// </summary>
internal sealed class PtrxTemplateAnonymization : TemplateAnonymization
{
    internal PtrxTemplateAnonymization(IUdDbConnectionFactory factory, string pluginName) :
        base(factory, "PTRX_TEMPLATES", pluginName)
    {
    }
}

/// <summary>
/// The program templates.
/// </summary>
internal sealed class ProgramTemplateAnonymization : TemplateAnonymization
{
    internal ProgramTemplateAnonymization(IUdDbConnectionFactory factory, string pluginName) :
        base(factory, "PROGRAM_TEMPLATES", pluginName)
    {
    }
}
