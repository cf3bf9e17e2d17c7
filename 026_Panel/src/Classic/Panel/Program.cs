/*
 * Drives panel-unit transfers across all configured units or a caller-selected set. The
 * constructor reads two XML resources: one builds XmlSection entries keyed by unit name, and the
 * other builds UnitDeviceTransfer objects shared with every section through the execution context.
 * Each run opens the classic connection, then for each unit resets the context's devices and
 * iterator, reports progress and hands the context to the section, which either saves identifiers
 * or saves rows. Progress cancellation is turned into a warning, a finish call and a plain
 * Exception. Selected runs split pending iterators into known units and units with no section.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Classic.Config;
using Classic.Panel.Connection;
using Classic.Utilities;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;

namespace Classic.Panel
{
	public class Program
	{
		/// <summary>
		/// Keyed by section name; this dictionary decides which pending unit names count as known.
		/// </summary>
		internal Dictionary<string, XmlSection> DeviceEntries;

		internal Dictionary<string, IUnitDevice> UnitDevices;

		/// <summary>
		/// Both documents are read with the same node selector. A duplicate unit name in either one
		/// makes Dictionary.Add throw, so construction fails.
		/// </summary>
		public Program()
		{
			this.DeviceEntries = new Dictionary<string, XmlSection>();
			this.UnitDevices = new Dictionary<string, IUnitDevice>();
			XmlDocument sectionDocument = new XmlDocument();
			sectionDocument.Load(new LoaderStream(StringResolver.ResolveString(-296965671)));
			foreach (XmlNode unit in sectionDocument.SelectNodes(StringResolver.ResolveString(-296965874)))
			{
				XmlSection section = new XmlSection(unit);
				this.DeviceEntries.Add(section.Name(), section);
			}
			XmlDocument transferDocument = new XmlDocument();
			transferDocument.Load(new LoaderStream(StringResolver.ResolveString(-296965887)));
			foreach (XmlNode transferUnit in transferDocument.SelectNodes(StringResolver.ResolveString(-296965874)))
			{
				UnitDeviceTransfer device = new UnitDeviceTransfer(transferUnit);
				this.UnitDevices.Add(device.Name(), device);
			}
		}

		internal void UpdateAllDevices(ExecutionContext info)
		{
			float count = (float)this.DeviceEntries.Count;
			int unitNumber = 1;
			info.GetClassicConnection().OpenConnectionSilently();
			foreach (XmlSection item in this.DeviceEntries.Values)
			{
				// The percentage is for units finished before this one. Example: with 4 sections,
				// units 1 to 4 report 0, 25, 50 and 75 before the final 100.
				this.ProgressReport(info.GetProgressIndicator(), (int)(((float)(unitNumber - 1) / count * 100f)), ResourceStrings.GetLocalizedText40() + this.LocalizeUnitID(item.Name()));
				info.SetDevices(this.UnitDevices);
				info.SetIterator(null);
				info.SetCompletedIterators(null);
				item.SaveIdentifiers(info);
				unitNumber++;
			}
			this.ProgressReport(info.GetProgressIndicator(), 100, null);
			// After every unit is saved, the firmware version is refreshed through the host
			// connection.
			info.GetClassicConnection().UpdateFirmwareVersion(info.GetConnection());
		}

		internal void UpdateSelectedDevices(ExecutionContext info)
		{
			KeyValuePair<XmlSection, IntegerIterator>[] knownUnits = this.SelectKnownUnits(info.GetPendingIterators());
			// Pending units with no section are stored as completed iterators before any work
			// starts, even when no known unit remains.
			info.SetCompletedIterators(this.ExcludeAlien(info.GetPendingIterators()));
			if (knownUnits.Length != 0)
			{
				info.GetClassicConnection().OpenConnectionSilently();
				for (int i = 0; i < knownUnits.Length; i++)
				{
					KeyValuePair<XmlSection, IntegerIterator> keyValuePair = knownUnits[i];
					XmlSection key = keyValuePair.Key;
					info.SetIterator(keyValuePair.Value);
					info.SetDevices(this.UnitDevices);
					info.GetProgressIndicator().Progress(0, ResourceStrings.GetLocalizedText40() + this.LocalizeUnitID(key.Name()));
					key.SaveIdentifiers(info);
				}
				this.ProgressReport(info.GetProgressIndicator(), 100, null);
			}
		}

		internal void DownloadAllDevices(ExecutionContext info)
		{
			float count = (float)this.DeviceEntries.Count;
			int unitNumber = 1;
			info.GetClassicConnection().OpenConnectionSilently();
			foreach (XmlSection item in this.DeviceEntries.Values)
			{
				// Unlike the update loop, this counts the current unit, so 4 sections report 25,
				// 50, 75 and 100.
				this.ProgressReport(info.GetProgressIndicator(), (int)((float)unitNumber / count * 100f), ResourceStrings.GetLocalizedText24() + this.LocalizeUnitID(item.Name()));
				info.SetDevices(this.UnitDevices);
				info.SetIterator(null);
				item.SaveRows(info);
				unitNumber++;
			}
			this.ProgressReport(info.GetProgressIndicator(), 100, null);
		}

		/// <summary>
		/// Protected units are skipped, and no closing 100 percent report is made.
		/// </summary>
		internal void DownloadAllDevicesSafely(ExecutionContext info)
		{
			float count = (float)this.DeviceEntries.Count;
			int unitNumber = 1;
			info.GetClassicConnection().OpenConnectionSilently();
			foreach (XmlSection item in this.DeviceEntries.Values)
			{
				// Skipped units do not advance unitNumber, so the percentage counts only the units
				// actually processed.
				if (!Program.IsProtectedUnit(item.Name()))
				{
					try
					{
						info.GetProgressIndicator().Progress((int)((float)(unitNumber - 1) / count * 100f), ResourceStrings.GetLocalizedText24() + this.LocalizeUnitID(item.Name()));
					}
					catch (OperationCanceledException)
					{
						info.GetProgressIndicator().Warn(string.Empty, new Exception(ResourceStrings.GetLocalizedText32()));
						info.GetProgressIndicator().Finish();
						throw new Exception(ResourceStrings.GetLocalizedText32());
					}
					info.SetDevices(this.UnitDevices);
					info.SetIterator(null);
					item.SaveRows(info);
					unitNumber++;
				}
			}
		}

		/// <summary>
		/// When filterAlien is true and any selected unit is protected, only a warning is issued
		/// and nothing is saved, though the completed iterators are already set.
		/// </summary>
		internal void UpdateSelectedDevicesChecked(ExecutionContext info, bool filterAlien)
		{
			KeyValuePair<XmlSection, IntegerIterator>[] knownUnits = this.SelectKnownUnits(info.GetPendingIterators());
			info.SetCompletedIterators(this.ExcludeAlien(info.GetPendingIterators()));
			if (knownUnits.Length == 0)
			{
				return;
			}
			if (filterAlien)
			{
				for (int i = 0; i < knownUnits.Length; i++)
				{
					KeyValuePair<XmlSection, IntegerIterator> keyValuePair = knownUnits[i];
					if (Program.IsProtectedUnit(keyValuePair.Key.Name()))
					{
						info.GetProgressIndicator().Warn(null, new Exception(ResourceStrings.GetLocalizedText05()));
						return;
					}
				}
			}
			info.GetClassicConnection().OpenConnectionSilently();
			for (int i = 0; i < knownUnits.Length; i++)
			{
				KeyValuePair<XmlSection, IntegerIterator> keyValuePair = knownUnits[i];
				XmlSection key = keyValuePair.Key;
				info.SetIterator(keyValuePair.Value);
				info.SetDevices(this.UnitDevices);
				info.GetProgressIndicator().Progress(0, ResourceStrings.GetLocalizedText24() + this.LocalizeUnitID(key.Name()));
				key.SaveRows(info);
			}
			this.ProgressReport(info.GetProgressIndicator(), 100, null);
		}

		/// <summary>
		/// Opens the connection, brackets the whole recording pass with two progress messages, and
		/// leaves all the work to StatusRecorder.RecordAll.
		/// </summary>
		internal void RunMaintenance(ExecutionContext info)
		{
			info.GetClassicConnection().OpenConnectionSilently();
			info.GetProgressIndicator().Progress(0, ResourceStrings.GetLocalizedText41());
			StatusRecorder recorder = new StatusRecorder(info.GetClassicConnection(), info.GetPollInterval(), info.GetConnection(), info.GetProgressIndicator());
			recorder.RecordAll();
			info.GetProgressIndicator().Progress(0, ResourceStrings.GetLocalizedText42());
		}

		/// <summary>
		/// Looks up the upper-cased unit id plus a fixed suffix in the culture resources, and falls
		/// back to the raw id when the result is null or empty.
		/// </summary>
		private string LocalizeUnitID(string unit_id)
		{
			string @string = CultureResources.GetString(unit_id.ToUpper() + StringResolver.ResolveString(-296957049));
			if (string.IsNullOrEmpty(@string))
			{
				return unit_id;
			}
			return @string;
		}

		private static bool IsProtectedUnit(string unit_id)
		{
			// Enum.Parse throws for a name that is not an ATSDevices member, so every unit name
			// reaching here must match one.
			ATSDevices aTSDevices = (ATSDevices)Enum.Parse(typeof(ATSDevices), unit_id);
			switch (aTSDevices)
			{
			case ATSDevices.AreaData:
			case ATSDevices.ZoneData:
			case ATSDevices.ClassicUnlockPassword:
				return true;
			default:
				switch (aTSDevices)
				{
				case ATSDevices.CommonData2:
				case ATSDevices.CommonData3:
					return true;
				default:
					return false;
				}
			}
		}

		/// <summary>
		/// Translates the indicator's cancellation into a warning, a finish call and a generic
		/// Exception that aborts the calling loop.
		/// </summary>
		private void ProgressReport(IUdProgressIndicator prog, int value, string text)
		{
			try
			{
				prog.Progress(value, text);
			}
			catch (OperationCanceledException)
			{
				prog.Warn(string.Empty, new Exception(ResourceStrings.GetLocalizedText32()));
				prog.Finish();
				throw new Exception(ResourceStrings.GetLocalizedText32());
			}
		}

		/// <summary>
		/// Keeps the pending entries whose name has a section, pairs each with that section and
		/// keeps input order. ExcludeAlien returns the complement.
		/// </summary>
		private KeyValuePair<XmlSection, IntegerIterator>[] SelectKnownUnits(KeyValuePair<string, IntegerIterator>[] source)
		{
			List<KeyValuePair<XmlSection, IntegerIterator>> list = new List<KeyValuePair<XmlSection, IntegerIterator>>();
			for (int i = 0; i < source.Length; i++)
			{
				KeyValuePair<string, IntegerIterator> keyValuePair = source[i];
				XmlSection value;
				if (this.DeviceEntries.TryGetValue(keyValuePair.Key, out value))
				{
					list.Add(new KeyValuePair<XmlSection, IntegerIterator>(value, keyValuePair.Value));
				}
			}
			return list.ToArray();
		}

		private KeyValuePair<string, IntegerIterator>[] ExcludeAlien(KeyValuePair<string, IntegerIterator>[] source)
		{
			List<KeyValuePair<string, IntegerIterator>> list = new List<KeyValuePair<string, IntegerIterator>>();
			for (int i = 0; i < source.Length; i++)
			{
				KeyValuePair<string, IntegerIterator> keyValuePair = source[i];
				XmlSection value;
				if (!this.DeviceEntries.TryGetValue(keyValuePair.Key, out value))
				{
					list.Add(new KeyValuePair<string, IntegerIterator>(keyValuePair.Key, keyValuePair.Value));
				}
			}
			return list.ToArray();
		}
	}
}
