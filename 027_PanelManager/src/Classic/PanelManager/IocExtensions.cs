using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace Classic.PanelManager
{
  public static class IocExtensions
  {
    public static IIocBuilder RegisterPanelManager(this IIocBuilder builder)
    {
      // The family's template provider, formatting values with the registered translator.
      return builder.RegisterWeak(p => (IUdDeviceTemplateProvider)new TemplateProvider(p.Resolve<Classic.Utilities.IValueTranslator>())).
        RegisterWeak<UdDeviceTemplateManager>();
    }
  }
}
