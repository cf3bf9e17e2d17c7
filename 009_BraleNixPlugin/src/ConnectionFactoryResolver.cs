using System;
using System.Collections.Generic;
using BraleNix.ConfigurationControl;
using UdPluginApi.Framework;

/// <summary>
/// The Anonymization Factory Provider.
/// </summary>
internal sealed class ConnectionFactoryResolver
{
    /// <summary>
    /// The database connection factory.
    /// </summary>
    private readonly IUdDbConnectionFactory dbConnectionFactory;

    /// <summary>
    /// The table of anonymization functions.
    /// </summary>
    private readonly IDictionary<Guid, Func<IUdDbConnectionFactory, string, DatabaseTaskBase>> anonymizationFunctions =
        new Dictionary<Guid, Func<IUdDbConnectionFactory, string, DatabaseTaskBase>>
        {
            { new Guid("70f7da58-188d-464b-8f7e-ebe18166b600"), (dbProvider, pluginName) => new PanelTypeTemplateAnonymization(
                dbProvider,
                pluginName) },
            { new Guid("948c846f-b528-4106-80df-9eeb822ed8e2"), (dbProvider, pluginName) => new ActivityTypeTemplateAnonymization(
                dbProvider,
                pluginName) },
            { new Guid("fc968063-351c-4e68-b892-86548ca5b482"), (dbProvider, pluginName) => new PtrxTemplateAnonymization(
                dbProvider,
                pluginName) },
            { new Guid("c60f339b-c00e-4a27-a71f-08dd3bd86243"), (dbProvider, pluginName) => new ProgramTemplateAnonymization(
                dbProvider,
                pluginName) },
        };

    /// <summary>
    /// Initializes a new instance of the <see cref="ConnectionFactoryResolver"/> class.
    /// </summary>
    /// <param name="dbConnectionFactory">The database connection factory.</param>
    internal ConnectionFactoryResolver(IUdDbConnectionFactory dbConnectionFactory)
    {
        this.dbConnectionFactory = dbConnectionFactory;
    }

    /// <summary>
    /// The Create Anonymization.
    /// </summary>
    /// <param name="dataType">The Data type.</param>
    /// <param name="pluginName">The Plugin Name.</param>
    /// <returns>The Data Anonymization.</returns>
    internal DatabaseTaskBase CreateConnection(Guid dataType, string pluginName)
    {
        // An unknown data type gives null rather than an exception, so callers must check the
        // result.
        return this.anonymizationFunctions.TryGetValue(dataType, out var function)
            ? function(this.dbConnectionFactory, pluginName)
            : null;
    }
}
