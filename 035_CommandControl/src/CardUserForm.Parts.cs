// The rest of CardUserForm, written from its callers (the form's own code; BraleNix 003's version lacks
// the same halves): the learn states and preview steps the control sends, the readers list, the saved
// reader of each device (a file in the settings folder whose name is hidden, ResourceDecoder
// 1698606808), and the closures the form applies on its UI thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using ZalvaRel.IoC;
using ZENBEZA.Utilities;

internal sealed partial class CardUserForm
{
	/// <summary>
	/// What the learn control reports (SetOperationKind).
	/// </summary>
	private enum LearnStatus { Card = 0, Pin = 1, Failed = 2 }

	/// <summary>
	/// What the preview shows (ResetFormIndex).
	/// </summary>
	private enum PreviewState { None = 0, Pin = 1, Card = 2, Both = 3 }

	private sealed partial class StateCapture
	{
		internal void Apply()
		{
			Owner.pictureBox.Visible = ShowPicture;
			Owner.deviceComboBox.Enabled = EnableInput;
			Owner.saveButton.Enabled = EnableInput;
		}
	}

	/// <summary>
	/// The readers the control offers: after the message code, one device, number and description
	/// per reader; the reader saved for this device is selected again.
	/// </summary>
	private sealed partial class MessageCapture
	{
		internal void Apply()
		{
			Owner.deviceComboBox.Items.Clear();
			for (int i = 1; i + 2 < Arguments.Length; i += 3)
			{
				Owner.deviceComboBox.Items.Add(new DeviceEntry((ZENBEZADevices)(int)Arguments[i], (int)Arguments[i + 1], (string)Arguments[i + 2]));
			}

			if (Owner.context == null || Owner.request == null)
			{
				return;
			}

			var store = new DeviceSettingsStore(Owner.context.Resolve<UdPluginApi.Framework.IUdEnvironmentInfo>(), Owner.request.DeviceIdentifier);
			foreach (DeviceEntry entry in Owner.deviceComboBox.Items)
			{
				if (store.IsSaved(entry.GetDevice(), entry.GetNumber()))
				{
					Owner.deviceComboBox.SelectedItem = entry;
				}
			}
		}
	}

	/// <summary>
	/// A card stored for a user: shown when it is the user on the form.
	/// </summary>
	private sealed partial class DataCapture
	{
		internal void Apply()
		{
			if (Owner.currentUserNumber != DeviceNumber)
			{
				return;
			}

			Owner.cardData = Data;
			Owner.cardTextBox.Text = Data != null ? CardDataConverter.ToString(Owner.settings.CardPresentationFormat, Data) : null;
		}
	}

	private sealed partial class TextCapture
	{
		internal void Apply() => MessageBox.Show(Owner, Text);
	}

	private sealed partial class DeviceSettingsStore
	{
		/// <summary>
		/// One line per device: the device identifier, the reader's device type and its number.
		/// </summary>
		private void Load()
		{
			if (!File.Exists(filePath))
			{
				return;
			}

			foreach (string line in File.ReadAllLines(filePath))
			{
				string[] fields = line.Split(' ');
				int device, type, number;
				if (fields.Length == 3 && int.TryParse(fields[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out device)
					&& int.TryParse(fields[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out type)
					&& int.TryParse(fields[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				{
					entries[device] = new KeyValuePair<ZENBEZADevices, int>((ZENBEZADevices)type, number);
				}
			}
		}

		internal bool IsSaved(ZENBEZADevices device, int number)
		{
			KeyValuePair<ZENBEZADevices, int> saved;
			return entries.TryGetValue(deviceIdentifier, out saved) && saved.Key == device && saved.Value == number;
		}

		internal void Save(ZENBEZADevices device, int number)
		{
			entries[deviceIdentifier] = new KeyValuePair<ZENBEZADevices, int>(device, number);
			var lines = new List<string>();
			foreach (KeyValuePair<int, KeyValuePair<ZENBEZADevices, int>> entry in entries)
			{
				lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", entry.Key, (int)entry.Value.Key, entry.Value.Value));
			}

			File.WriteAllLines(filePath, lines.ToArray());
		}
	}

	private sealed partial class DeviceEntry
	{
		internal ZENBEZADevices GetDevice() => device;

		private void SetDevice(ZENBEZADevices value) => device = value;

		internal int GetNumber() => number;

		private void SetNumber(int value) => number = value;

		private static string FormatName(ZENBEZADevices device, int number) => string.Format(CultureInfo.CurrentCulture, "{0} {1}", device, number);
	}
}
