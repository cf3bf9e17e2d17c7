/*
 * Shows devices in a property grid, one row per device, where each row holds access records drawn
 * from slot data, and turns the rows back into slot data. LoadDevices must run first, because it
 * builds the PropBag that BuildDeviceMap reads from the grid; before that, BuildDeviceMap returns
 * an empty map. The flag set through SetUpdatesSuspended becomes each row's ReadOnly attribute, so
 * it must be set before LoadDevices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Design;
using ZENBEZA.Config;
using ZalvaRel.Configuration;

sealed partial class DeviceSelectionForm2 : Form
{
    #region Fields
    readonly IDictionary<int, UIDeviceData> mDict1;
    /// <summary>
    /// Access records are looked up by the Low and High keys of each slot, and a key absent from
    /// this dictionary makes LoadDevices throw.
    /// </summary>
    readonly IDictionary<int, AccessRecord> mDict2;
    readonly PropBag mPropbag;
    bool mbIsDirty;
    #endregion

    #region Public Methord
    internal DeviceSelectionForm2(IDictionary<int, UIDeviceData> devices,
        IDictionary<int, AccessRecord> accessRecords,
        PropBag propBag)
    {
        mDict1 = devices;
        mDict2 = accessRecords;
        mPropbag = propBag;

        SetUpdatesSuspended(false);
        InitializeComponent();
    }
    internal bool GetUpdatesSuspended()
    {
        return mbIsDirty;
    }

    internal void SetUpdatesSuspended(bool flag)
    {
        mbIsDirty = flag;
    }

    internal void LoadDevices(IDictionary<int, SlotValues> slots)
    {
        var bag = new PropBag(null, mPropbag.PanelID, new GetTextDelegate(CultureResources.GetString), mPropbag.TypeEditor) { DBCommand = mPropbag.DBCommand };
        // Rows follow device Index order. Each row's Id is the device Id, which BuildDeviceMap
        // parses back as the slot Index.
        foreach (var devices in mDict1.Select(d => d.Value).OrderBy(d => d.Index))
        {
            var sliceData = new TPropertyData
            {
                Caption = devices.ToString(),
                Type = "DeviceSelect",
                DropDownEditor = "DeviceSelect",
                Id = devices.Id.ToString(),
                Ord = devices.Index
            };
            sliceData.AddAttribute("ReadOnly", GetUpdatesSuspended().ToString());
            var propertySpec = new PropertySpec(sliceData, CultureResources.GetString);

            var slicePair = new DeviceDataCollection();
            // Every slot whose Index equals the device Id adds its Low record and then its High
            // record, so two matching slots can put four entries in one row.
            foreach (var slot in slots.Values.Where(d => d.Index == devices.Id))
            {
                {
                    if (slot.Low.HasValue)
                    {
                        var ralleniaDevice = mDict2[slot.Low.Value];
                        slicePair.Add(new UIDeviceData(ralleniaDevice.Id, ralleniaDevice.Index, ralleniaDevice.DCType));
                    }
                }

                {
                    if (slot.High.HasValue)
                    {
                        var ralleniaDevice = mDict2[slot.High.Value];
                        slicePair.Add(new UIDeviceData(ralleniaDevice.Id, ralleniaDevice.Index, ralleniaDevice.DCType));
                    }
                }
            }

            propertySpec.Value = slicePair;
            bag.PropertySpecList.Add(propertySpec);
        }

        mPropertyGrid.SelectedObject = bag;
    }

    internal IDictionary<int, SlotValues> BuildDeviceMap()
    {
        Dictionary<int, SlotValues> dictionarys = new Dictionary<int, SlotValues>();
        PropBag dbSliceSettingUi = mPropertyGrid.SelectedObject as PropBag;
        if (dbSliceSettingUi != null)
        {
            foreach (PropertySpec propertySpec in dbSliceSettingUi.PropertySpecList)
            {
                DeviceDataCollection tmp = propertySpec.Value as DeviceDataCollection;
                if (tmp != null)
                {
                    // Only the first two entries are kept, as Low and High. A row holding records
                    // with Ids 10 and 11 gives SlotValues(device Id, 10, 11), and a row with one
                    // entry leaves High null.
                    var regDevice = new SlotValues(int.Parse(propertySpec.Id), null, null);
                    if (tmp.Count > 0)
                    {
                        regDevice.Low = tmp[0].Id;
                    }

                    if (tmp.Count > 1)
                    {
                        regDevice.High = tmp[1].Id;
                    }

                    // Rows with no entries are left out, so a device without records has no key in
                    // the result.
                    if (regDevice.Low.HasValue || regDevice.High.HasValue)
                    {
                        dictionarys.Add(regDevice.Index, regDevice);
                    }
                }
            }
        }

        return dictionarys;
    }
    #endregion

    #region Overridden Methods

    protected override void Dispose(bool isDisposing)
    {
        if (isDisposing)
        {
            components?.Dispose();
        }

        base.Dispose(isDisposing);
    }
    #endregion

}
