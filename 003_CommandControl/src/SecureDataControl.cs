/*
 * Reads and writes secure card data on the local access controller in one of two views.
 * AccessCardReader uses the basic data set. AccessCardData uses the extended 49 calls, which add
 * facility code, pulse width and format. Entering the AccessCard state starts a background read
 * whose results go out through RaiseRefresh. A Confirm service action starts a background write.
 * Each operation reports its progress through RaiseStateChanged.
 */
using System;
using System.Threading;
using UdPluginApi.Utilities;
using UdPluginApi.Events;
using ZalvaRel;
using UdPluginApi.Data;
using BraleNix.Utilities;
using BraleNix.CommandControl;

sealed internal class SecureDataControl : ControlViewBase<IControlConfigureSecureData, ControlStatus, ServiceActions, OperationState>
{
    /// <summary>
    /// Set to 0 before any read, 1 while one runs and 2 after it ends. Nothing in this class sets
    /// it back to 0, so each instance reads at most once and overlapping triggers are dropped.
    /// </summary>
    private int busy;

    internal SecureDataControl(IUdFailureLog failureLog, IActiveSystemControl system, int id, ControlStatus view, EventHandler<EventUdDeviceLog> actionExecuted, EventHandler<EventUdDeviceControlViewChangedParameters> viewChanged)
        : base(failureLog, system, id, view, new int[] { }, viewChanged, actionExecuted, null, ControlFlags.Undefined)
    {
        this.DeviceType = ATSDevices.AccessControllerLocal;
    }
    /// <summary>
    /// Confirm params follow the read order: the bytes, block7, block6 and the two counters, then,
    /// for AccessCardData, facility code, pulse width, format2 and format. Other actions and other
    /// views are ignored.
    /// </summary>
    protected internal override void ExecuteServiceAction(ServiceActions action, params object[] @params)
    {
        if (action == ServiceActions.Confirm)
        {
            if (this.View == ControlStatus.AccessCardReader)
                ZalvaRel.Utilities.FireAndForget(this.Name, nameof(SecureDataControl) + "#1", state => SetData((byte[])@params[0], (bool)@params[1], (bool)@params[2], (int)@params[3], (int)@params[4]), null);
            else if (this.View == ControlStatus.AccessCardData)
                ZalvaRel.Utilities.FireAndForget(this.Name, nameof(SecureDataControl) + "#2", state => SetData((byte[])@params[0], (bool)@params[1], (bool)@params[2], (int)@params[3], (int)@params[4], (int)@params[5], (int)@params[6], (bool)@params[7], (int)@params[8]), null);
        }
    }
    protected internal override void OnControlStateEnter(ControlState requestIdentifier)
    {
        if (requestIdentifier == ControlState.AccessCard)
        {
            if (this.View == ControlStatus.AccessCardReader)
                ZalvaRel.Utilities.FireAndForget(this.Name, nameof(SecureDataControl) + "#3", ReadCardData, null);
            else if (this.View == ControlStatus.AccessCardData)
                ZalvaRel.Utilities.FireAndForget(this.Name, nameof(SecureDataControl) + "#4", ReadCardData49, null);
        }
    }
    private void ReadCardData(object state)
    {
        // Only the caller that moves busy from 0 to 1 reads; any other caller returns at once.
        if (Interlocked.CompareExchange(ref this.busy, 1, 0) == 0)
        {
            this.RaiseStateChanged(OperationState.Occupied);

            byte[] userBytes;
            bool block7, block6;
            int incorrectLengthCounter, oldLengthCounter;
            ((IControlSecureData)this.Control()).GetData(out userBytes, out block7, out block6, out incorrectLengthCounter, out oldLengthCounter);
            // Code 1 marks read results; the values keep the GetData output order.
            this.RaiseRefresh(new object[] { 1, userBytes, block7, block6, incorrectLengthCounter, oldLengthCounter });

            Interlocked.CompareExchange(ref this.busy, 2, 1);
            this.RaiseStateChanged(OperationState.Connected);
        }
    }
    private void ReadCardData49(object state)
    {
        if (Interlocked.CompareExchange(ref this.busy, 1, 0) == 0)
        {
            this.RaiseStateChanged(OperationState.Occupied);

            byte[] userBytes;
            bool block7, block6;
            int incorrectLengthCounter, oldLengthCounter, facilityCode, pulseWidth;
            bool format2;
            int format;
            ((IControlSecureData)this.Control()).GetData49(out userBytes, out block7, out block6, out incorrectLengthCounter, out oldLengthCounter, out facilityCode, out pulseWidth, out format2, out format);
            // Same code 1 payload, extended with the four GetData49 values in output order.
            this.RaiseRefresh(new object[] { 1, userBytes, block7, block6, incorrectLengthCounter, oldLengthCounter, facilityCode, pulseWidth, format2, format });

            Interlocked.CompareExchange(ref this.busy, 2, 1);
            this.RaiseStateChanged(OperationState.Connected);
        }
    }
    /// <summary>
    /// Reports Saving, then Occupied on success, or sends code 2 with the exception message on
    /// failure. In every case the strategy check runs and the view is asked to close.
    /// </summary>
    private void SetData(byte[] userBytes, bool block7, bool block6, int incorrectLengthCounter, int oldLengthCounter)
    {
        this.RaiseStateChanged(OperationState.Saving);
        try
        {
            ((IControlSecureData)this.Control()).SetData(userBytes, block7, block6, incorrectLengthCounter, oldLengthCounter);
            this.RaiseStateChanged(OperationState.Occupied);
        }
        catch (Exception e) 
        {
            this.RaiseRefresh(new object[] { 2, e.Message });
        }
        finally
        {
            this.CheckStrategy();
            this.OnChangeViewRequested(ControlViewAction.Close);
        }
    }
    /// <summary>
    /// Same flow as the basic overload, writing the extended field set through SetData49.
    /// </summary>
    private void SetData(byte[] userBytes, bool block7, bool block6, int incorrectLengthCounter, int oldLengthCounter, int facilityCode, int pulseWidth, bool format2, int format)
    {
        this.RaiseStateChanged(OperationState.Saving);
        try
        {
            ((IControlSecureData)this.Control()).SetData49(userBytes, block7, block6, incorrectLengthCounter, oldLengthCounter, facilityCode, pulseWidth, format2, format);
            this.RaiseStateChanged(OperationState.Occupied);
        }
        catch (Exception e)
        {
            this.RaiseRefresh(new object[] { 2, e.Message });
        }
        finally
        {
            this.CheckStrategy();
            this.OnChangeViewRequested(ControlViewAction.Close);
        }
    }
}
