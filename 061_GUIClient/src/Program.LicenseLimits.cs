using System;
using LicensingModels;
using RalroLin.Api;
using UdPluginApi.Framework;
using ZalvaRel.IoC;

namespace GUIClient
{
    static partial class Program
    {
        /// <summary>
        /// The licence limits of this downloader type: the application type when it is a number,
        /// otherwise the downloader type the database names.
        /// </summary>
        static IModelLimits ResolveLicenseLimits(IServiceProvider sp)
        {
            if (!int.TryParse(sp.Resolve<IAppType>().Value, out var downloaderType))
            {
                downloaderType = sp.Resolve<IApplicationEnvironmentInfo>().DownloaderTypeDB;
            }

            return Licensing.GetModelLimits(sp.Resolve<IUdDbConnectionFactory>().CreateConnection, downloaderType);
        }
    }
}
