// The method halves of CardUserForm (the user card learning view) that no part holds: written from
// the form's own calls. ZENBEZA's version of the form (035) lacks the same halves (its
// DeviceSettingsStore.Load/Save, MessageCapture, DataCapture). The reader list arrives as message
// kind 2 (reader, port, description for each reader); the reader chosen last on an access
// controller is kept in the settings folder (DeviceMap) and chosen again when the list arrives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.Utilities;
using UdPluginApi.Framework;

sealed internal partial class CardUserForm
{
    /// <summary>
    /// The state of the form: reading (a reader chosen), waiting, or out of use (its learn card
    /// control, LearnCardUserControl, sets it).
    /// </summary>
    internal enum ViewMode { Undefined = 0, Disconnected, Connected }

    /// <summary>
    /// Whether the waiting picture shows.
    /// </summary>
    internal enum ViewVisibility { Hide = 0, Close, View, Show }

    /// <summary>
    /// The reader and its port as the list shows them.
    /// </summary>
    private static string FormatAddress(ATSDevices address, int port)
    {
        return string.Format(CultureInfo.CurrentCulture, "{0} {1}", CultureResources.GetString(address.ToString()), port);
    }

    /// <summary>
    /// Fills the reader list from message kind 2 and chooses the reader kept for this access
    /// controller.
    /// </summary>
    private void SetData(object[] data)
    {
        AccessControllerComboBox.Items.Clear();
        DeviceMap map = _udContext != null ? new DeviceMap(ZalvaRel.IoC.ServiceProviderExtensions.Resolve<IUdEnvironmentInfo>(_udContext), ControlExtensions2.GetDeviceIdentifier(_udContext)) : null;
        for (int i = 1; i + 2 < data.Length; i += 3)
        {
            var entry = new DeviceEntry((ATSDevices)(int)data[i], (int)data[i + 1], (string)data[i + 2]);
            AccessControllerComboBox.Items.Add(entry);
            if (map != null && map.Contains(entry.Address, entry.Port))
            {
                AccessControllerComboBox.SelectedItem = entry;
            }
        }
    }

    /// <summary>
    /// Shows a card the panel learned for the user on the form.
    /// </summary>
    private void ApplyCardData(int userNumber, byte[] cardData)
    {
        if (userNumber != _userNumber)
        {
            return;
        }

        _cardData = cardData;
        CardDataTextBox.Text = cardData == null ? null : CardDataConverter.ToString(CardDataConverter.PresentationFormat, cardData);
    }

    private sealed partial class DeviceEntry
    {
        internal ATSDevices Address { get => _address; set => _address = value; }

        internal int Port { get => _port; set => _port = value; }
    }

    /// <summary>
    /// The reader chosen on each access controller, one line each ("controller;reader;port").
    /// </summary>
    private sealed partial class DeviceMap
    {
        private string FilePath => Path.Combine(information.SettingsLocation, "CardUserForm.DeviceMap.txt");

        private void Load()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }

            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split(';');
                if (parts.Length == 3)
                {
                    dictionary[int.Parse(parts[0], CultureInfo.InvariantCulture)] = new KeyValuePair<ATSDevices, int>((ATSDevices)int.Parse(parts[1], CultureInfo.InvariantCulture), int.Parse(parts[2], CultureInfo.InvariantCulture));
                }
            }
        }

        internal void Update(ATSDevices address, int port)
        {
            dictionary[localManagementDeviceId] = new KeyValuePair<ATSDevices, int>(address, port);
            var lines = new List<string>();
            foreach (KeyValuePair<int, KeyValuePair<ATSDevices, int>> item in dictionary)
            {
                lines.Add(string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}", item.Key, (int)item.Value.Key, item.Value.Value));
            }

            File.WriteAllLines(FilePath, lines);
        }

        internal bool Contains(ATSDevices address, int port)
        {
            KeyValuePair<ATSDevices, int> kept;
            return dictionary.TryGetValue(localManagementDeviceId, out kept) && kept.Key == address && kept.Value == port;
        }
    }
}

/// <summary>
/// The family's question boxes by message number (CardUserForm, ServiceStatusForm): 3 asks whether
/// to close the view. 1 is yes.
/// </summary>
internal static class ATSMessageBox
{
    internal static int Show(IWin32Window owner, int message)
    {
        string key = "ATSMessageBox." + message.ToString(CultureInfo.InvariantCulture);
        DialogResult result = MessageBox.Show(owner, CultureResources.GetString(key), CultureResources.GetString(key + ".Caption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        return result == DialogResult.Yes ? 1 : 0;
    }
}
