using System.Text;
using Ace;
using Ace.Ats;
using SYTELOR.Panel.Connection.Probe;

/// <summary>
/// The single requests of the probe: each sends the message named after the value it reads and
/// takes that property from the reply.
/// </summary>
internal static class PanelCommon
{
   // The probe waits as a direct link does: 5000 ms with three retries.
   private const int Timeout = 5000;
   private const int Retries = 3;

   private static IMessage Request ( IMessageFactory factory, AtsCDCPanel panel, string id )
   {
      return panel.EndSend ( panel.BeginSend ( factory.CreateMessage ( id ), Timeout, Retries, null, null ) );
   }

   private static object ReadProperty ( IMessageFactory factory, AtsCDCPanel panel, string id, System.Type type )
   {
      IMessage response = Request ( factory, panel, id );
      return response != null && response.GetPropertyStatus ( id, 0 ) == PropertyStatus.Ok ? response.GetProperty ( id, 0, type ) : null;
   }

   /// <summary>
   /// The serial numbers of every unit the reply lists, one after the other.
   /// </summary>
   internal static string ReadDevicesSerialNumbers ( IMessageFactory factory, AtsCDCPanel panel )
   {
      IMessage response = Request ( factory, panel, PropertyId.UNIT_SERIAL_NUMBER );
      var serials = new StringBuilder ();
      for (int index = 0; response != null && index < response.Count; index++)
         if (response.GetPropertyStatus ( PropertyId.UNIT_SERIAL_NUMBER, index ) == PropertyStatus.Ok)
            serials.Append ( (string) response.GetProperty ( PropertyId.UNIT_SERIAL_NUMBER, index, typeof ( string ) ) );
      return serials.ToString ();
   }

   /// <summary>
   /// The node type as a digit character, '\0' when the panel does not give it.
   /// </summary>
   internal static char ReadDeviceType ( IMessageFactory factory, AtsCDCPanel panel )
   {
      object type = ReadProperty ( factory, panel, PropertyId.CURRENT_NODE_TYPE, typeof ( int ) );
      return type == null ? '\0' : (char) (48 + (int) type);
   }

   /// <summary>
   /// The derived key encrypts the link from here on; the serial number is then read through it.
   /// </summary>
   internal static string LoadPanelSerialNumber ( IMessageFactory factory, AtsCDCPanel panel, System.Collections.Generic.KeyValuePair<byte[], byte[]> probeData )
   {
      if (probeData.Key != null) panel.SetEncryptionKey ( CipherType.XOR, probeData.Key );
      return (string) ReadProperty ( factory, panel, PropertyId.UNIT_SERIAL_NUMBER, typeof ( string ) );
   }

   internal static char ReadControllerMode ( IMessageFactory factory, AtsCDCPanel panel )
   {
      object mode = ReadProperty ( factory, panel, PropertyId.FACTORY_CONTROLLER_MODE, typeof ( int ) );
      return mode == null ? '\0' : (char) (48 + (int) mode);
   }

   internal static string ReadControllerPassword ( IMessageFactory factory, AtsCDCPanel panel )
   {
      return (string) ReadProperty ( factory, panel, PropertyId.FACTORY_CONTROLLER_PASSWORD, typeof ( string ) );
   }

   /// <summary>
   /// The version reply, which also carries the serial number and the node type.
   /// </summary>
   internal static IMessage ReadDeviceVersion ( IMessageFactory factory, AtsCDCPanel panel )
   {
      return Request ( factory, panel, PropertyId.VersionName );
   }
}
