/*
 * Turns one panel message into a flat record. It looks up the message id in a ConfigIndex, reads a
 * timestamp from six integer properties, builds a dotted signature for one message id, and copies
 * each loaded configured property into a dictionary of EventPayload values. Construction stops
 * early when the message is invalid, its id is not indexed or the timestamp cannot be read, which
 * leaves code, timestamp and signature at their defaults. The numbered accessors then scan the
 * payloads to pick out the nth one with positive event parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ace;

internal sealed class DeviceRecord
{
   /// <summary>
   /// Keyed by property name; holds only the properties whose status was Loaded when the record was
   /// built.
   /// </summary>
   private readonly Dictionary<string, EventPayload> events = new Dictionary<string, EventPayload> ();
   private readonly int kind;
   private readonly int version;
   private readonly int code;
   private readonly DateTime timestamp;
   private readonly string signature;

   internal DeviceRecord (ConfigIndex index, IMessage message, int recordVersion, SnapshotKind snapshotKind)
   {
      // Version and kind are stored before any check, so they are set even when construction stops
      // early.
      version = recordVersion;
      kind = (int) snapshotKind;

      if (!message.Valid) return;
      string id = message.Info.Id;
      ConnectionConfig config;
      if (!index.TryGetEntry ( id, out config )) return;

      object value;
      DateTime time;
      if (!TryReadTimestamp ( message, out time )) return;
      code = config.GetOrder ();
      timestamp = time;
      string text;
      // Messages with any other id get an empty signature rather than null.
      signature = TryReadSignature ( message, out text ) ? text : string.Empty;
      // Properties still Loading or Faulted are skipped. An exception while reading or adding one,
      // such as a repeated property name, is swallowed so the remaining items are still copied.
      foreach (ConfigItem item in config.GetItems()) {
         try {
            switch (message.GetPropertyStatus ( item.GetPropertyName (), 0 )) {
               case PropertyStatus.Loaded:
                  value = message.GetProperty ( item.GetPropertyName (), 0, item.GetValueType () );
                  events.Add ( item.GetPropertyName (), new EventPayload ( item.GetKind (), value ) );
                  break;
               case PropertyStatus.Loading: break;
               case PropertyStatus.Faulted: break;
            }
         } catch (Exception) { }
      }
   }

   internal int GetKind ()
   {
      return kind;
   }

   internal int GetVersion ()
   {
      return version;
   }

   internal int GetCode ()
   {
      return code;
   }

   internal DateTime GetTimestamp ()
   {
      return timestamp;
   }

   internal string GetSignature ()
   {
      return signature;
   }

   /// <summary>
   /// The five numbered kind and value accessors are fixed-position wrappers over GetKindAt and
   /// GetValueAt.
   /// </summary>
   internal int GetKindAt1 ()
   {
      return GetKindAt ( 1 );
   }

   internal int GetKindAt2 ()
   {
      return GetKindAt ( 2 );
   }

   internal int GetKindAt3 ()
   {
      return GetKindAt ( 3 );
   }

   internal int GetKindAt4 ()
   {
      return GetKindAt ( 4 );
   }

   internal int GetKindAt5 ()
   {
      return GetKindAt ( 5 );
   }

   internal int GetValueAt1 ()
   {
      return GetValueAt ( 1 );
   }

   internal int GetValueAt2 ()
   {
      return GetValueAt ( 2 );
   }

   internal int GetValueAt3 ()
   {
      return GetValueAt ( 3 );
   }

   internal int GetValueAt4 ()
   {
      return GetValueAt ( 4 );
   }

   internal int GetValueAt5 ()
   {
      return GetValueAt ( 5 );
   }

   /// <summary>
   /// Any failure, whether a missing property, a bad cast or an out-of-range value such as month
   /// 13, returns false with a fixed fallback date as the out value.
   /// </summary>
   private static bool TryReadTimestamp ( IMessage message, out DateTime time )
   {
      bool success;
      try {
         var year = (int) message.GetProperty ( StringTable.tg(-1149627226), 0, typeof ( int ) );
         var month = (int) message.GetProperty ( StringTable.tg(-1149627213), 0, typeof ( int ) );
         var day = (int) message.GetProperty ( StringTable.tg(-1149627249), 0, typeof ( int ) );
         var hours = (int) message.GetProperty ( StringTable.tg(-1149627239), 0, typeof ( int ) );
         var minutes = (int) message.GetProperty ( StringTable.tg(-1149627246), 0, typeof ( int ) );
         var seconds = (int) message.GetProperty ( StringTable.tg(-1149627167), 0, typeof ( int ) );
         time = new DateTime ( year, month, day, hours, minutes, seconds );
         success = true;
      } catch (Exception) {
         time = new DateTime ( 1900, 1, 1, 0, 0, 0 );
         success = false;
      }

      return success;
   }

   /// <summary>
   /// Appends a prefix and the major number, then up to 13 dotted parts, stopping at the first part
   /// still Loading. For example, major 105 with only parts 1 and 2 loaded, holding 2 and 7, gives
   /// the prefix followed by 105.2.7.
   /// </summary>
   private static bool TryReadSignature ( IMessage message, out string text )
   {
      if (message.Info.Id != StringTable.tg(-1149629425)) {
         text = string.Empty;
         return false;
      }

      var builder = new StringBuilder ();
      int part, extraPart;
      bool extended;
      var major = (int) message.GetProperty ( StringTable.tg(-1149629071), 0, typeof ( int ) );
      builder.Append ( StringTable.tg(-1149629753) ).Append ( major );
      string partName;
      for (part = 1; part <= 13; part++) {
         partName = string.Format ( StringTable.tg(-1149629730), part );
         if (message.GetPropertyStatus ( partName, 0 ) == PropertyStatus.Loading) break;
         builder.Append ( '.' ).Append ( (int) message.GetProperty ( partName, 0, typeof ( int ) ) );
      }

      extended = major > 104;
      string extraName;
      int extraValue;
      var suffix = new StringBuilder ();
      // Up to three more parts are appended in the same way. extended becomes true when major
      // exceeds 104 or any of these extra values is non-zero.
      for (extraPart = 14; extraPart <= 16; extraPart++) {
         extraName = string.Format ( StringTable.tg(-1149629730), extraPart );
         if (message.GetPropertyStatus ( extraName, 0 ) == PropertyStatus.Loading) break;
         extraValue = (int) message.GetProperty ( extraName, 0, typeof ( int ) );
         extended |= extraValue != 0;
         builder.Append ( '.' ).Append ( extraValue );
      }

      if (extended) builder.Append ( suffix.ToString () );
      text = builder.ToString ();
      return true;
   }

   /// <summary>
   /// Counts position down over payloads whose event parameters are positive, in the dictionary's
   /// enumeration order, and the payload that brings it to zero supplies its data. With parameters
   /// 0, 3 and 5, position 2 returns the third payload's data. Returns 0 when there are too few
   /// qualifying payloads.
   /// </summary>
   private int GetKindAt ( int position )
   {
      foreach (var payload in events.Values) {
         payload.GetEventParams();
         if ((int) payload.GetEventParams() > 0) position--;
         if (position == 0) return (int) payload.GetData();
      }

      return 0;
   }

   /// <summary>
   /// Uses the same selection as GetKindAt but returns the chosen payload's event parameters
   /// instead of its data.
   /// </summary>
   private int GetValueAt ( int position )
   {
      foreach (var payload in events.Values) {
         if ((int) payload.GetEventParams() > 0) position--;
         if (position == 0) return (int) payload.GetEventParams();
      }

      return 0;
   }
}
