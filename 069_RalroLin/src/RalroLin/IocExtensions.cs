using System;

using RalroLin.Api;
using RalroLin.Connection;

using ZalvaRel;
using ZalvaRel.IoC;

namespace RalroLin
{
	public static class IocExtensions
	{
		public static IIocBuilder RegisterAppTools(this IIocBuilder builder, DefaultAppType defaultAppType, SessionType sessionType, Guid component)
		{
			return builder.ApplyBuilderSetting(sessionType.GetString())
                          .Register<IDefaultParameters, DefaultParameters>(x => new DefaultParameters(defaultAppType))
						  .Register<IClientDefaultParameters, ClientDefaultParameters>(x => new ClientDefaultParameters(defaultAppType, x.Resolve<IDefaultParameters>()))
						  .Register<IConfigurationBaseNodeSetting>(x => new TallebexConfigurationBaseNodeSetting(x.Resolve<ApplicationSettingsService>(), defaultAppType.GetString(), component.ToString()));
		}
        internal static IIocBuilder ApplyBuilderSetting(this IIocBuilder builder, string name)
		{            
            /****************************************/
			/******* Pattern Configuration **********/
			/****************************************/
			return builder.Register(provider =>
				 {
					 var settings = provider.Resolve<IConnectionStringsSettings>();
					 return new ApplicationSettingsService(name, settings);
				 });
		}

		internal static IIocBuilder ApplyBuilder(this IIocBuilder builder)
		{
			/********************************************/
			/******* Pattern connectionString ***********/
			/********************************************/
			return builder.Register(provider =>
				 {
					 var appToolsSettingsFile = provider.GetRequiredService<IConnectionStringSettingsFile>();
					 return new FileConfigurator<IConnectionStringsSettings>(appToolsSettingsFile.CompleteFilePath).LoadConfiguration();
				 })
				 /****************************************/
				 /******* Pattern Configuration **********/
				 /****************************************/
				 .Register<ApplicationSettingsService>(provider =>
				 {
					 var settings = provider.Resolve<IConnectionStringsSettings>();
					 return new ApplicationSettingsService(settings);
				 });
		}
	}
}
