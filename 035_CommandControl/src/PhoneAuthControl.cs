/*
 * Sets a phone number and PIN for one client through the base control's GetControl(), in immediate
 * mode. The constructor sends the initial column state, without MoCCAvailable for client numbers
 * above 1000. A Start action carries the values in args, and each non-empty one is applied on its
 * own. Failures are logged, not thrown, so the operation is completed and Execute reported.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;
using UdPluginApi.Data;
using ZalvaRel;

internal sealed class PhoneAuthControl :
    GenericControlBase<IControlUser, DeviceKind, ColumnState, ControlSettings>
{
    /// <summary>
    /// Passed to every SetPhoneNumber and SetPin call.
    /// </summary>
    private readonly int clientNumber;

    internal PhoneAuthControl(UdPluginApi.Utilities.IUdFailureLog log, IActiveSystemControl activeSystemControl, int deviceId,
                              int[] systemIds, EventHandler<UdPluginApi.Events.EventUdDeviceLog> onEventDeviceLog,
                              EventHandler<UdPluginApi.Events.EventUdDeviceControlViewChangedParameters> onDeviceControlViewChanged,
                              int uniqueClientNumber, ColumnState mainInfo) :
        base(log,
             activeSystemControl,
             deviceId,
             DeviceKind.TestCallUser,
             systemIds,
             onDeviceControlViewChanged,
             onEventDeviceLog,
             null,
             ControlMode.Immediate)
    {
        Device = ZENBEZADevices.User;
        this.clientNumber = uniqueClientNumber;

        // Example: 1001 clears the MoCCAvailable flag from mainInfo; 1000 keeps it.
        if (uniqueClientNumber > 1000)
        {
            mainInfo &= ~ColumnState.MoCCAvailable;
        }

        SendViewAction(mainInfo);
    }

    protected internal override void HandleServiceAction(ServiceActions serviceAction, params object[] args)
    {
        if (serviceAction == ServiceActions.Start)
        {
            // Start needs at least three arguments; the first is not read here.
            string phoneNumber = (string) args[1];
            string pin = (string) args[2];

            OnSetControlValues(phoneNumber, pin);
        }

        // Runs for every action, not only Start, after both setters have returned.
        CompleteOperation();

        ReportViewChange(ControlViewAction.Execute);
    }

    private void OnSetControlValues(string phoneNumber, string pin)
    {
        if (!String.IsNullOrEmpty(phoneNumber))
        {
            TrySetPhoneNumber(phoneNumber);
        }

        if (!String.IsNullOrEmpty(pin))
        {
            TrySetPin(pin);
        }
    }

    /// <summary>
    /// A false result logs a warning; an exception goes to the failure log when it is on, then to
    /// the error log, and is not rethrown.
    /// </summary>
    private void TrySetPhoneNumber(string phoneNumber)
    {
        try
        {
            if (!GetControl().SetPhoneNumber(clientNumber, phoneNumber))
            {
                LogWarningFormat("{0}", new object[] { LocalizedStrings.GetResourceText133() });
            }
        }
        catch (Exception ex)
        {
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(String.Format(ResourceDecoder.GetString(1698607764), phoneNumber, clientNumber, ex));
            }
            LogErrorFormat("{0} {1}", new object[] { LocalizedStrings.GetResourceText132(), ex.Message });
        }
    }

    private void TrySetPin(string pin)
    {
        try
        {
            if (!GetControl().SetPin(clientNumber, pin))
            {
                LogWarningFormat("{0}", new object[] { LocalizedStrings.GetResourceText135() });
            }
        }
        catch (Exception ex)
        {
            if (GetFailureLog().LogOn)
            {
                // This entry carries the client number and exception but not the PIN.
                GetFailureLog().Write(String.Format(ResourceDecoder.GetString(1698606396), clientNumber, ex));
            }
            LogErrorFormat("{0} {1}", new object[] { LocalizedStrings.GetResourceText134(), ex.Message });
        }
    }
}
