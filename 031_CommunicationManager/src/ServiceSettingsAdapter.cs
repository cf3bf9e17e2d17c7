/*
 * Exposes the TDA75xx section of ServiceSettings as a ConfigSource. Each interface method reads
 * its value through the wrapped settings on every call rather than copying it at construction.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using ZalvaRel.Settings;

internal sealed class ServiceSettingsAdapter : ConfigSource
{
   internal ServiceSettingsAdapter( ServiceSettings settings )
   {
      this.service_settings = settings;
   }

   /// <summary>
   /// These are explicit interface implementations, reachable only through a ConfigSource
   /// reference.
   /// </summary>
   string ConfigSource.Host()
   {
      return service_settings.TDA75xx.Host;
   }

   int ConfigSource.Port()
   {
      return service_settings.TDA75xx.Port;
   }

   string ConfigSource.Certificate()
   {
      return service_settings.TDA75xx.Certificate;
   }

   string ConfigSource.Login()
   {
      return service_settings.TDA75xx.Login;
   }

   string ConfigSource.Password()
   {
      return service_settings.TDA75xx.Password;
   }

   int ConfigSource.LoginTimeout()
   {
      return service_settings.TDA75xx.LoginTimeout;
   }

   int ConfigSource.ConnectTimeout()
   {
      return service_settings.TDA75xx.ConnectTimeout;
   }

   int ConfigSource.QuitTimeout()
   {
      return service_settings.TDA75xx.QuitTimeout;
   }

   int ConfigSource.Ping()
   {
      return service_settings.TDA75xx.Ping;
   }

   int ConfigSource.Pong()
   {
      return service_settings.TDA75xx.Pong;
   }

   private readonly ServiceSettings service_settings;
}
