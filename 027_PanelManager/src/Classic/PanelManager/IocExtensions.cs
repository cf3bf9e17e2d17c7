using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace Classic.PanelManager
{
  public static class IocExtensions
  {
    public static IIocBuilder RegisterPanelManager(this IIocBuilder builder)
    {
      // The provider is resolved as IUdTemplateProvider and cast, so it must also implement
      // IUdDeviceTemplateProvider or resolution throws.
      return builder.RegisterWeak(p => (IUdDeviceTemplateProvider)p.GetRequiredService<IUdTemplateProvider>()).
        RegisterWeak<UdDeviceTemplateManager>();
    }
  }
}
