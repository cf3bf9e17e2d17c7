/*
 * Writes a phone number and a PIN for one phone index through the user controller when started. A
 * failed or throwing call is reported as an event, and the control is then marked complete. The
 * constructor fixes the index and publishes the column filter, dropping the phone-number column
 * for indexes above MaxPhoneIndex.
 */
using System;
using BraleNix.CommandControl;
using BraleNix.Utilities;
using BraleNix.Config;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class PhoneAndPinControl : ControlViewBase<IControlUser, ItemIndex, ColumnFilter, PhoneViewState>
{
    private const int MaxPhoneIndex = 1000;

    private readonly int _phoneIndex;

    internal PhoneAndPinControl(IUdFailureLog failureLog, IActiveSystemControl activeSystem, int theCommandIndex, int[] isUpRelatedSystems, EventHandler<EventUdDeviceLog> deviceLogDelegate, EventHandler<EventUdDeviceControlViewChangedParameters> viewDataDelegate,
        int phoneIndex, ColumnFilter userOption)
        : base(failureLog, activeSystem, theCommandIndex, ItemIndex.PhoneNumber, isUpRelatedSystems, viewDataDelegate, deviceLogDelegate, null, ControlFlags.System)
    {
        UpNotify = ATSDevices.PHONE;
        this._phoneIndex = phoneIndex;
        // Example: index 1001 removes PhoneNumber from the filter, while index 1000 keeps it.
        if (phoneIndex > MaxPhoneIndex)
        {
            userOption &= ~ColumnFilter.PhoneNumber;
        }
        RaiseCountChanged(userOption);
    }

    protected internal override void ExecuteServiceAction(ServiceActions serviceAction, params object[] args)
    {
        if (serviceAction == ServiceActions.Start)
        {
            // args[1] is taken as the number and args[2] as the PIN. args[0] is not read.
            OnSetPhone((string)args[1], (string)args[2]);
        }

        // Complete and the Completed notification follow every service action, not only Start.
        Complete();
        NotifyView(ControlViewAction.Completed);
    }

    /// <summary>
    /// Its view is the user edit view, which the router keys by the asynchronous control's command 6.
    /// </summary>
    protected internal override int ViewCommand => 6;

    #region Private methods

    private void OnSetPhone(string phoneNumber, string pin)
    {
        // Null or empty values are skipped, so either field can be updated on its own. The number
        // is always set before the PIN.
        if (!string.IsNullOrEmpty(phoneNumber))
        {
            OnSetPhoneNumber(phoneNumber);
        }
        if (!string.IsNullOrEmpty(pin))
        {
            OnSetPin(pin);
        }
    }

    private void OnSetPhoneNumber(string phoneNumber)
    {
        try
        {
            if (!GetController().SetPhoneNumber(_phoneIndex, phoneNumber))
            {
                EventFail(ConfigValues.PhoneNumberNotSet());
            }
        }
        catch (Exception ex)
        {
            // The detailed log line with the exception is written only while logging is on. The
            // error event gets just the exception message.
            if (GetLog().LogOn)
            {
                GetLog().Write(string.Format(ResourceStrings.Get(366790758), phoneNumber, _phoneIndex, ex));
            }

            EventError(ConfigValues.PhoneNumberError(), ex.Message);
        }
    }

    private void OnSetPin(string pin)
    {
        try
        {
            if (!GetController().SetPin(_phoneIndex, pin))
            {
                EventFail(ConfigValues.PinNotSet());
            }
        }
        catch (Exception ex)
        {
            if (GetLog().LogOn)
            {
                // Unlike the phone-number log line, this one leaves out the PIN text.
                GetLog().Write(string.Format(ResourceStrings.Get(366791162), _phoneIndex, ex));
            }

            EventError(ConfigValues.PinError(), ex.Message);
        }
    }
    #endregion
}
