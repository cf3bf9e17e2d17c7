using LicensingModels;
using RalroLin.Api;
using UdPluginApi.Framework;

/// <summary>
/// Exposes the licensed limits on service and user interface instances through the
/// CommServiceLimits interface.
/// </summary>
internal sealed class LicensedDeviceLimits : CommServiceLimits
{
    /// <summary>
    /// Ограничения лицензионной модели.
    /// </summary>
    private readonly IModelLimits _modelLimits;

    /// <summary>
    /// Инициализирует новый экземпляр.
    /// </summary>
    /// <param name="appType">Тип приложения.</param>
    /// <param name="appEnvInfo">Информация об среде исполнения.</param>
    /// <param name="connectionFactory">Фабрика подключений к базе данных.</param>
    internal LicensedDeviceLimits(
        IAppType appType,
        IApplicationEnvironmentInfo appEnvInfo,
        IUdDbConnectionFactory connectionFactory)
    {
        // When the application type value is not an integer, the database downloader type from the
        // environment is used as the model identifier instead.
        if (!int.TryParse(appType.Value, out var retVal))
        {
            retVal = appEnvInfo.DownloaderTypeDB;
        }

        // Limits are read once here; later calls to Width and Height return these cached values
        // and never query the database again.
        _modelLimits = LicensingModels.Licensing.GetModelLimits(connectionFactory.CreateConnection, retVal);
    }

    /// <summary>
    /// Определяет максимально возможное количество экземпляров служб, которые могут быть одновременно запущены.
    /// </summary>
    /// <returns>Maximum number of service instances.</returns>
    int CommServiceLimits.Width()
    {
        return _modelLimits.NumOfServices;
    }

    /// <summary>
    /// Определяет максимально возможное количество экземпляров единого графического пользовательского интерфейса.
    /// </summary>
    /// <returns>Maximum number of UI instances.</returns>
    int CommServiceLimits.Height()
    {
        return _modelLimits.NumOfGUIs;
    }
}
