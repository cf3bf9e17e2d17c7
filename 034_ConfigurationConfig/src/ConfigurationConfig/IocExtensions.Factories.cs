using System;
using ConfigurationConfig.Api;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

namespace ConfigurationConfig
{
    public static partial class IocExtensions
    {
        private static IUserService UserServiceFactory(IServiceProvider c)
        {
            return new UserRepository(c.Resolve<IUdDbConnectionFactory>(), c.Resolve<IUdEnvironmentInfo>(), c.Resolve<IUdFailureLog>(),
                                      c.Resolve<IUserCustomerManager>(), c.Resolve<IGroupService>(), c.Resolve<IUserPermissionStore>(),
                                      c.Resolve<IGroupPermissionStore>());
        }

        private static IUserCustomerManager UserServiceImplFactory(IServiceProvider c)
        {
            return new UserCustomerRepository(c.Resolve<IUdDbConnectionFactory>());
        }

        private static IGroupService GroupServiceFactory(IServiceProvider c)
        {
            return new GroupService(c.Resolve<IUdDbConnectionFactory>(), c.Resolve<IUdFailureLog>());
        }

        private static IUserPermissionStore GroupServiceImplFactory(IServiceProvider c)
        {
            return new UserPermissionRepository(c.Resolve<IUdDbConnectionFactory>());
        }

        private static IGroupPermissionStore PresenterServiceImplFactory(IServiceProvider c)
        {
            return new GroupPermissionStore(c.Resolve<IUdDbConnectionFactory>(), c.Resolve<IUdFailureLog>(), c.Resolve<IUserCustomerManager>(),
                                            c.Resolve<IGroupService>());
        }

        private static ICustomerSitePresenter CustomerSitePresenterFactory(IServiceProvider c)
        {
            return new CustomerSitePresenter(c.Resolve<IUdDbConnectionFactory>(), c.Resolve<IUdFailureLog>(), c.Resolve<INameProvider>());
        }

        private static INameProvider CustomerSitePresenterImplFactory(IServiceProvider c)
        {
            return new HelpFileProvider();
        }

        private static IPresenterService PresenterServiceFactory(IServiceProvider c)
        {
            return new PluginPresenter(c.Resolve<ICustomerSitePresenter>(), c.Resolve<IUdDbConnectionFactory>(), c.Resolve<IUdFailureLog>(),
                                       c.Resolve<IUserService>(), c.Resolve<IUserCustomerManager>(), c.Resolve<IGroupService>(),
                                       c.Resolve<IUserPermissionStore>(), c.Resolve<IGroupPermissionStore>());
        }

        private static IUserPresentationService UserPresentationServiceFactory(IServiceProvider c)
        {
            return new UserPresentationService(c.Resolve<IUdDbConnectionFactory>(), c.Resolve<IUdEnvironmentInfo>(), c.Resolve<IUserService>(),
                                               c.Resolve<IUserCustomerManager>(), c.Resolve<IGroupService>(), c.Resolve<IGroupPermissionStore>());
        }

        private static IAuthorizationTimerFactory AuthorizationTimerFactoryResolver(IServiceProvider c)
        {
            return new AuthorizationTimerFactory(c.Resolve<IUserService>());
        }

        private static AllowAllAuthorizationManager DefaultAuthorizationManagerFactory(IServiceProvider c)
        {
            return new AllowAllAuthorizationManager();
        }

        private static AuthorizationManager ExtendedAuthorizationManagerFactory(IServiceProvider c)
        {
            return new AuthorizationManager(c.Resolve<IUdDbConnectionFactory>(), c.Resolve<IUdEnvironmentInfo>(), c.Resolve<IUdFailureLog>(),
                                            c.Resolve<ISettingsLocations>(), c.Resolve<IUserService>(), c.Resolve<IUserCustomerManager>());
        }
    }
}
