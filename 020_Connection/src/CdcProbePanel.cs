/*
 * Adapts probe settings to a panel object and a session. GetAtsPanel builds a subnetwork-addressed
 * AtsCDCPanel for the configured address and applies XOR encryption only when a key is set.
 * CreateSession wraps a channel in a forwarder that carries the same settings.
 */
using Ace;
using Ace.Ats;
using SYTELOR.Panel.Connection.Probe;

internal sealed class CdcProbePanel : ProbePanel
{
   internal CdcProbePanel ( IProbeSettings settings ) : base ( settings )
   {
   }

   internal override AtsCDCPanel GetAtsPanel ()
   {
      var panel = new AtsCDCPanel ( ClassicAddressingMode.Subnetwork, GetSettings ().Address );
      var key = GetSettings ().EncryptionKey;
      if (key != null) panel.SetEncryptionKey ( CipherType.XOR, key );
      return panel;
   }

   /// <summary>
   /// The reconnect flag does not affect the result; each call returns a new ProbeReconnectSession.
   /// </summary>
   internal ChannelForwarder CreateSession ( ICommunicationChannel channel, bool reconnect )
   {
      return new ProbeReconnectSession ( channel, GetSettings () );
   }

   private sealed class ProbeReconnectSession : ChannelForwarder
   {
      private readonly IProbeSettings settings;

      internal ProbeReconnectSession ( ICommunicationChannel channel, IProbeSettings probeSettings ) : base ( channel, probeSettings )
      {
         settings = probeSettings;
      }
   }
}
