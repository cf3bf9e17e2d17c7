/*
 * Builds a fixed table that maps each ATSDevices value to a DeviceInfo whose texts come from
 * StringLookup, and lets callers enumerate it without holding its lock. The constructor fills the
 * backing dictionary once. GetEnumerator later copies it while locking on that same dictionary, so
 * the copy is consistent only with writers that lock on the same object.
 */
#region Using directives

using System.Collections.Generic;
using EvteTix.Panel.Connection;
using EvteTix.Utilities;

#endregion

internal sealed partial class ControlRegistry : ContextBase
{
	private sealed partial class DeviceInfoTable : IDictionary<ATSDevices, DeviceInfo>
	{
		#region Construction

		internal DeviceInfoTable()
		{
			// Dictionary.Add throws ArgumentException on a repeated key, so each device type may
			// appear only once below or construction fails.
			devices = new Dictionary<ATSDevices, DeviceInfo>();

			// Panel, Printer and Modem pass null for the second, fourth and fifth DeviceInfo
			// arguments; only the first and third carry looked-up strings.
			devices.Add( ATSDevices.Panel, new DeviceInfo( StringLookup.Get( 1514100634 ), null, StringLookup.Get( 1514100660 ), null, null ) );
			devices.Add( ATSDevices.Printer, new DeviceInfo( StringLookup.Get( 1514100679 ), null, StringLookup.Get( 1514100688 ), null, null ) );
			devices.Add( ATSDevices.Modem, new DeviceInfo( StringLookup.Get( 1514100706 ), null, StringLookup.Get( 1514100729 ), null, null ) );
			// From here through Camera, every entry supplies all five arguments from StringLookup,
			// each with its own key.
			devices.Add( ATSDevices.Zone, new DeviceInfo( StringLookup.Get( 1514100244 ), StringLookup.Get( 1514100260 ), StringLookup.Get( 1514100278 ), StringLookup.Get( 1514100289 ), StringLookup.Get( 1514100318 ) ) );
			devices.Add( ATSDevices.Area, new DeviceInfo( StringLookup.Get( 1514100341 ), StringLookup.Get( 1514100359 ), StringLookup.Get( 1514100369 ), StringLookup.Get( 1514100396 ), StringLookup.Get( 1514100409 ) ) );
			devices.Add( ATSDevices.In, new DeviceInfo( StringLookup.Get( 1514100432 ), StringLookup.Get( 1514100449 ), StringLookup.Get( 1514100466 ), StringLookup.Get( 1514098956 ), StringLookup.Get( 1514098969 ) ) );
			devices.Add( ATSDevices.Dgp, new DeviceInfo( StringLookup.Get( 1514098999 ), StringLookup.Get( 1514099011 ), StringLookup.Get( 1514099039 ), StringLookup.Get( 1514099060 ), StringLookup.Get( 1514099075 ) ) );
			devices.Add( ATSDevices.Filter, new DeviceInfo( StringLookup.Get( 1514099108 ), StringLookup.Get( 1514099125 ), StringLookup.Get( 1514099142 ), StringLookup.Get( 1514099152 ), StringLookup.Get( 1514099180 ) ) );
			devices.Add( ATSDevices.NumberSpace, new DeviceInfo( StringLookup.Get( 1514099194 ), StringLookup.Get( 1514098708 ), StringLookup.Get( 1514098726 ), StringLookup.Get( 1514098737 ), StringLookup.Get( 1514098766 ) ) );
			devices.Add( ATSDevices.TimeZone, new DeviceInfo( StringLookup.Get( 1514098789 ), StringLookup.Get( 1514098806 ), StringLookup.Get( 1514098823 ), StringLookup.Get( 1514098833 ), StringLookup.Get( 1514098856 ) ) );
			devices.Add( ATSDevices.Holiday, new DeviceInfo( StringLookup.Get( 1514098881 ), StringLookup.Get( 1514098909 ), StringLookup.Get( 1514098921 ), StringLookup.Get( 1514099462 ), StringLookup.Get( 1514099480 ) ) );
			devices.Add( ATSDevices.Output, new DeviceInfo( StringLookup.Get( 1514099516 ), StringLookup.Get( 1514099532 ), StringLookup.Get( 1514099548 ), StringLookup.Get( 1514099565 ), StringLookup.Get( 1514099591 ) ) );
			devices.Add( ATSDevices.MixedAccess, new DeviceInfo( StringLookup.Get( 1514099611 ), StringLookup.Get( 1514099637 ), StringLookup.Get( 1514099655 ), StringLookup.Get( 1514099666 ), StringLookup.Get( 1514099695 ) ) );
			devices.Add( ATSDevices.Door, new DeviceInfo( StringLookup.Get( 1514099206 ), StringLookup.Get( 1514099222 ), StringLookup.Get( 1514099238 ), StringLookup.Get( 1514099255 ), StringLookup.Get( 1514099266 ) ) );
			devices.Add( ATSDevices.DoorGroup, new DeviceInfo( StringLookup.Get( 1514099295 ), StringLookup.Get( 1514099304 ), StringLookup.Get( 1514099321 ), StringLookup.Get( 1514099339 ), StringLookup.Get( 1514099367 ) ) );
			devices.Add( ATSDevices.AlarmGroup, new DeviceInfo( StringLookup.Get( 1514099389 ), StringLookup.Get( 1514099400 ), StringLookup.Get( 1514099419 ), StringLookup.Get( 1514099447 ), StringLookup.Get( 1514102031 ) ) );
			devices.Add( ATSDevices.MenuGroup, new DeviceInfo( StringLookup.Get( 1514102049 ), StringLookup.Get( 1514102072 ), StringLookup.Get( 1514102090 ), StringLookup.Get( 1514102117 ), StringLookup.Get( 1514102142 ) ) );
			devices.Add( ATSDevices.FloorGroup, new DeviceInfo( StringLookup.Get( 1514102161 ), StringLookup.Get( 1514102178 ), StringLookup.Get( 1514102195 ), StringLookup.Get( 1514102221 ), StringLookup.Get( 1514102233 ) ) );
			devices.Add( ATSDevices.AreaGroup, new DeviceInfo( StringLookup.Get( 1514102263 ), StringLookup.Get( 1514101763 ), StringLookup.Get( 1514101791 ), StringLookup.Get( 1514101812 ), StringLookup.Get( 1514101827 ) ) );
			devices.Add( ATSDevices.Lift, new DeviceInfo( StringLookup.Get( 1514101860 ), StringLookup.Get( 1514101876 ), StringLookup.Get( 1514101892 ), StringLookup.Get( 1514101909 ), StringLookup.Get( 1514101935 ) ) );
			devices.Add( ATSDevices.Calendar, new DeviceInfo( StringLookup.Get( 1514101955 ), StringLookup.Get( 1514101977 ), StringLookup.Get( 1514102004 ), StringLookup.Get( 1514102528 ), StringLookup.Get( 1514102558 ) ) );
			devices.Add( ATSDevices.MacroLogic, new DeviceInfo( StringLookup.Get( 1514102582 ), StringLookup.Get( 1514102595 ), StringLookup.Get( 1514102616 ), StringLookup.Get( 1514102646 ), StringLookup.Get( 1514102670 ) ) );
			devices.Add( ATSDevices.Camera, new DeviceInfo( StringLookup.Get( 1514102688 ), StringLookup.Get( 1514102705 ), StringLookup.Get( 1514102722 ), StringLookup.Get( 1514102748 ), StringLookup.Get( 1514102760 ) ) );
			// Event is the other partial entry: only the first and fifth arguments are set, and
			// the middle three are null.
			devices.Add( ATSDevices.Event, new DeviceInfo( StringLookup.Get( 1514102278 ), null, null, null, StringLookup.Get( 1514102290 ) ) );
		}

		#endregion

		#region Enumeration

		/// <summary>
		/// As an iterator, none of this body runs until the first MoveNext, so the snapshot
		/// reflects the table at that moment, not when GetEnumerator was called.
		/// </summary>
		public IEnumerator<KeyValuePair<ATSDevices, DeviceInfo>> GetEnumerator()
		{
			KeyValuePair<ATSDevices, DeviceInfo>[] snapshot;

			// Copying under the lock and yielding afterwards means a caller's loop never holds the
			// lock. Changes made while the caller iterates do not invalidate this enumerator; they
			// simply are not seen.
			lock ( devices )
			{
				// Sized from Count inside the lock so the count and the copy match; with an empty
				// table the loop below yields nothing.
				snapshot = new KeyValuePair<ATSDevices, DeviceInfo>[devices.Count];
				devices.CopyTo( snapshot, 0 );
			}

			for ( int i = 0; i < snapshot.Length; ++i )
				yield return snapshot[i];
		}

		#endregion
	}
}
