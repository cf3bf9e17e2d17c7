using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZENBEZA.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZENBEZA.Config;

internal sealed partial class ValueSelectDialog : Form
{
    private readonly IUdFailureLog _failureLog;
    private readonly int _deviceId;
    private readonly Func<int> _retrieveDurationTime;
    private Func<int, string> _retrieveDeviceName;
    private bool _changed;
    private bool _loaded;
    private int _tickCount;

    /// <summary>
    /// numDuration's range is 1 to maxLifts after this; a maxLifts below 1 or below the current
    /// value makes the assignment throw.
    /// </summary>
    internal ValueSelectDialog(IUdFailureLog failureLog, IEnumerable<IdName> lifts, int deviceId, int maxLifts,
        Func<int> retrieveDurationTime, Func<int, string> retrieveDeviceName)
    {
        _failureLog = failureLog;
        _deviceId = deviceId;
        _retrieveDurationTime = retrieveDurationTime;
        _retrieveDeviceName = retrieveDeviceName;

        InitializeComponent();

        numDuration.Maximum = maxLifts;

        if (lifts != null)
        {
            cbLifts.Items.AddRange(lifts.Select(liftResource => _NewItemData(liftResource)).ToArray());
        }

        // UpdateDeviceName runs before _loaded is set, so the timer cannot start a lookup until
        // construction finishes.
        UpdateControls();
        UpdateDeviceName();

        _loaded = true;
    }

    internal int GetValue()
    {
        return Convert.ToInt32(numDuration.Value);
    }

    internal void SetValue(int duration)
    {
        numDuration.Value = duration;
        UpdateDeviceName();
    }

    internal DeviceKind GetSelectedKind()
    {
        // With nothing selected the kind is 0, which lands in UpdateControls' default case unless
        // 0 is one of the listed kinds.
        if (cbLifts.SelectedIndex < 0)
        {
            return 0;
        }
        return (DeviceKind)(cbLifts.SelectedItem as ItemData).index;
    }

    internal void SetSelectedKind(DeviceKind liftId)
    {
        ItemData selectedItem = null;

        foreach (ItemData item in cbLifts.Items)
        {
            // If no item matches, SelectedItem becomes null and the selection is cleared.
            if (item.index == (int) liftId)
            {
                selectedItem = item;
                break;
            }
        }

        cbLifts.SelectedItem = selectedItem;
    }

    private static ItemData _NewItemData(IdName idName)
    {
        return new ItemData(idName.Name, idName.Id, true);
    }

    /// <summary>
    /// Clears the name and restarts the debounce; the timer fires the lookup once 800 ms pass
    /// without another change.
    /// </summary>
    private void UpdateDeviceName()
    {
        textBox1.Text = string.Empty;
        _tickCount = Environment.TickCount;
        _changed = true;
    }

    private void RefreshDeviceName(int deviceId, int tickCount)
    {
        try
        {
            // The lookup runs on a thread-pool thread and may be slow.
            var name = _retrieveDeviceName(deviceId);

            // A newer edit changed _tickCount while the lookup ran, so this stale result is dropped.
            if (_tickCount != tickCount)
            {
                return;
            }

            UiExtensions.InvokeSafely(this, _failureLog, () => textBox1.Text = name);
        }
        catch (Exception exception)
        {
            if (_failureLog.LogOn)
            {
                _failureLog.Write(@"frmConfigurationForm - RefreshDeviceName " + exception);
            }
        }
        finally
        {
            _loaded = true;
        }
    }

    private void _Timer1_Tick(object sender, EventArgs e)
    {
        // Environment.TickCount wraps about every 24.9 days; the int subtraction still yields the
        // elapsed time across a wrap.
        var definedDurationTime = Environment.TickCount - _tickCount;

        if (!_loaded || !_changed || definedDurationTime < 800)
        {
            return;
        }

        _changed = false;
        // _loaded is cleared here while the lookup runs and set again when it finishes, so lookups
        // do not overlap.
        _loaded = false;
        var ticks = _tickCount;
        var deviceId = GetValue();

        System.Threading.ThreadPool.QueueUserWorkItem(o => RefreshDeviceName(deviceId, ticks));
    }

    private void UpdateControls()
    {
        var type = GetSelectedKind();

        switch (type)
        {
            case DeviceKind.ElevatorInsideBtnIndicating:
            case DeviceKind.DisabledElevatorInsideClosedBtnIndicating:
            case DeviceKind.DisabledAllElevatorBtnIndicating:
            case DeviceKind.ElevatorOutsideBtnIndicating:
            case DeviceKind.DisabledElevatorOutsideBtnIndicating:
                // These kinds accept values up to 1000 only, e.g. 1001 disables OK.
                buttonOk.Enabled = GetValue() <= 1000;
                break;
            case DeviceKind.Off:
            case DeviceKind.DisabledElevatorInsideAll:
            case DeviceKind.DisabledPanel1InsideAll:
                buttonOk.Enabled = true;
                break;
            default:
                buttonOk.Enabled = false;
                break;
        }
    }

    private void _NumDuration_ValueChanged(object sender, EventArgs e)
    {
        UpdateControls();
        UpdateDeviceName();
    }

    private void _CbLifts_SelectionChangeCommitted(object sender, EventArgs e)
    {
        UpdateControls();
    }

    private void _BtnGetCurrentDevice_Click(object sender, EventArgs e)
    {
        try
        {
            // Values outside the spinner range are ignored rather than clamped.
            var deviceIdentifier = _retrieveDurationTime();

            if (deviceIdentifier >= numDuration.Minimum && deviceIdentifier <= numDuration.Maximum)
            {
                numDuration.Value = deviceIdentifier;
                UpdateDeviceName();
            }
        }
        catch (Exception exception)
        {
            if (_failureLog.LogOn)
            {
                _failureLog.Write(@"frmConfigurationForm - btnGetCurrentDevice_Click " + exception);
            }
        }
    }
}
