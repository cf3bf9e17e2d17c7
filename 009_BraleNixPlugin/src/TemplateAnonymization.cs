// The data anonymization of the plug-in's four template tables (051 Scripts/1.0.sql), written from ConnectionFactoryResolver,
// which hands them out by GUID through QueryActivator: each clears who made the named plug-in's templates.
using System.Data;
using Newtonsoft.Json;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

/// <summary>
/// Clears the creator of the panel type templates of one plug-in; answers the number of templates cleared as JSON.
/// </summary>
internal sealed class PanelTypeTemplateAnonymization : DatabaseTaskBase
{
    private readonly string pluginName;

    internal PanelTypeTemplateAnonymization(IUdDbConnectionFactory factory, string pluginName) :
        base(factory)
    {
        this.pluginName = pluginName;
    }

    internal override string Execute()
    {
        using (var command = this.rx().CreateCommand())
        {
            command.CommandText = "UPDATE [PANEL_TYPE_TEMPLATES] SET [CREATED_BY] = NULL WHERE [PLUGIN_NAME] = @pluginName AND [CREATED_BY] IS NOT NULL";
            command.AddParameter("@pluginName", DbType.String).Value = this.pluginName;
            return JsonConvert.SerializeObject(command.ExecuteNonQuery());
        }
    }
}

/// <summary>
/// Clears the creator of the activity type templates of one plug-in; answers the number of templates cleared as JSON.
/// </summary>
internal sealed class ActivityTypeTemplateAnonymization : DatabaseTaskBase
{
    private readonly string pluginName;

    internal ActivityTypeTemplateAnonymization(IUdDbConnectionFactory factory, string pluginName) :
        base(factory)
    {
        this.pluginName = pluginName;
    }

    internal override string Execute()
    {
        using (var command = this.rx().CreateCommand())
        {
            command.CommandText = "UPDATE [ACTIVITY_TYPE_TEMPLATES] SET [CREATED_BY] = NULL WHERE [PLUGIN_NAME] = @pluginName AND [CREATED_BY] IS NOT NULL";
            command.AddParameter("@pluginName", DbType.String).Value = this.pluginName;
            return JsonConvert.SerializeObject(command.ExecuteNonQuery());
        }
    }
}

/// <summary>
/// Clears the creator of the PTRX templates of one plug-in; answers the number of templates cleared as JSON.
/// </summary>
internal sealed class PtrxTemplateAnonymization : DatabaseTaskBase
{
    private readonly string pluginName;

    internal PtrxTemplateAnonymization(IUdDbConnectionFactory factory, string pluginName) :
        base(factory)
    {
        this.pluginName = pluginName;
    }

    internal override string Execute()
    {
        using (var command = this.rx().CreateCommand())
        {
            command.CommandText = "UPDATE [PTRX_TEMPLATES] SET [CREATED_BY] = NULL WHERE [PLUGIN_NAME] = @pluginName AND [CREATED_BY] IS NOT NULL";
            command.AddParameter("@pluginName", DbType.String).Value = this.pluginName;
            return JsonConvert.SerializeObject(command.ExecuteNonQuery());
        }
    }
}

/// <summary>
/// Clears the creator of the program templates of one plug-in; answers the number of templates cleared as JSON.
/// </summary>
internal sealed class ProgramTemplateAnonymization : DatabaseTaskBase
{
    private readonly string pluginName;

    internal ProgramTemplateAnonymization(IUdDbConnectionFactory factory, string pluginName) :
        base(factory)
    {
        this.pluginName = pluginName;
    }

    internal override string Execute()
    {
        using (var command = this.rx().CreateCommand())
        {
            command.CommandText = "UPDATE [PROGRAM_TEMPLATES] SET [CREATED_BY] = NULL WHERE [PLUGIN_NAME] = @pluginName AND [CREATED_BY] IS NOT NULL";
            command.AddParameter("@pluginName", DbType.String).Value = this.pluginName;
            return JsonConvert.SerializeObject(command.ExecuteNonQuery());
        }
    }
}
