/*
 * Registers this component's services on the container builder in one fluent chain and returns
 * what that chain returns, so callers can keep chaining. The authorization manager is the one
 * entry chosen at run time. Its factory reads the application type from the container and returns
 * one of two concrete managers. The chain also registers both managers by class, so those Resolve
 * calls can find them.
 */
using ConfigurationConfig.Api;
using RalroLin.Api;
using ZalvaRel.IoC;

namespace ConfigurationConfig
{
    public static partial class IocExtensions
    {
        public static IIocBuilder RegisterConfigurationConfig(this IIocBuilder builder)
        {
            // The choice sits inside the factory, so IAppType is read when the container runs it,
            // not when this method runs.
            return builder.RegisterSingle<IAuthorizationManager>(c =>
                {
                    switch (c.Resolve<IAppType>().Value)
                    {
                        // Only TypeOnlineNoCommServer and TypeOnlineH323 get AuthorizationManager.
                        // TypeOnlineServer and every other value, including unlisted ones, fall to
                        // AllowAllAuthorizationManager.
                        case AppTypes.TypeOnlineServer:
                            return c.Resolve<AllowAllAuthorizationManager>();
                        case AppTypes.TypeOnlineNoCommServer:
                        case AppTypes.TypeOnlineH323:
                            return c.Resolve<AuthorizationManager>();
                        default:
                            return c.Resolve<AllowAllAuthorizationManager>();
                    }
                })
                .RegisterWeak<IUserService>(UserServiceFactory)
                .RegisterWeak<IUserCustomerManager>(UserServiceImplFactory)
                .RegisterWeak<IGroupService>(GroupServiceFactory)
                .RegisterWeak<IUserPermissionStore>(GroupServiceImplFactory)
                .RegisterWeak<IGroupPermissionStore>(PresenterServiceImplFactory)
                .RegisterWeak<ICustomerSitePresenter>(CustomerSitePresenterFactory)
                .RegisterWeak<INameProvider>(CustomerSitePresenterImplFactory)
                .Register<IPresenterService>(PresenterServiceFactory)
                .Register<IUserPresentationService>(UserPresentationServiceFactory)
                .Register<IAuthorizationTimerFactory>(AuthorizationTimerFactoryResolver)
                .Register<AllowAllAuthorizationManager>(DefaultAuthorizationManagerFactory)
                .Register<AuthorizationManager>(ExtendedAuthorizationManagerFactory)
                ;
        }
    }
}
