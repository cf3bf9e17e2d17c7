using System;
using System.Security.Cryptography.X509Certificates;
using ZalvaRel.Settings;

/// <summary>
/// Exposes the TDA75xx section of ServiceSettings through ConfigSource. Every member reads the live
/// setting on each call, and nothing is cached.
/// </summary>
internal sealed class ServiceSettingsAdapter : ConfigSource
{
   internal ServiceSettingsAdapter( ServiceSettings settings )
   {
      this.service_settings = settings;
   }

   string ConfigSource.Name()
   {
      return service_settings.TDA75xx.Host;
   }

   int ConfigSource.Version()
   {
      return service_settings.TDA75xx.Port;
   }

   string ConfigSource.Certificate()
   {
      return service_settings.TDA75xx.Certificate;
   }

   string ConfigSource.Model()
   {
      return service_settings.TDA75xx.Login;
   }

   string ConfigSource.SerialNumber()
   {
      return service_settings.TDA75xx.Password;
   }

   int ConfigSource.Width()
   {
      return service_settings.TDA75xx.LoginTimeout;
   }

   int ConfigSource.Height()
   {
      return service_settings.TDA75xx.ConnectTimeout;
   }

   int ConfigSource.Depth()
   {
      return service_settings.TDA75xx.QuitTimeout;
   }

   int ConfigSource.Channels()
   {
      return service_settings.TDA75xx.Ping;
   }

   int ConfigSource.Capacity()
   {
      return service_settings.TDA75xx.Pong;
   }

   private readonly ServiceSettings service_settings;
}
