/*
 * Registers the panel manager with an IoC builder: a template provider built around the
 * container's value translator, and a template manager that resolves the failure log and that same
 * provider.
 */
using SYTELOR.Config;
using SYTELOR.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace SYTELOR.PanelManager
{
   /// <summary>Ioc extensions class</summary>
   public static class IocExtensions
   {
      #region Methods
      /// <summary>Register panel manager using the specified builder</summary>
      /// <param name="builder">The builder</param>
      /// <returns>ZalvaRel.IoC.IIocBuilder</returns>
      public static IIocBuilder RegisterPanelManager(this IIocBuilder builder)
      {
         // The translator is fetched through GetService with a cast, while the failure log and
         // provider go through Resolve.
         return builder.RegisterWeak<IUdDeviceTemplateProvider>(p => new TemplateProvider((IValueTranslator)p.GetService(typeof(IValueTranslator))))
                       .RegisterWeak(p => new UdDeviceTemplateManager(p.Resolve<IUdFailureLog>(), p.Resolve<IUdDeviceTemplateProvider>()));
      }
      #endregion
   }
}
