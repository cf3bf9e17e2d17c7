using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZENBEZA.CommandControl;
using ZENBEZA.CommandControl.CDC;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZENBEZA.Config;
using UdPluginApi.Framework.Context;
using ZalvaRel.IoC;

internal sealed partial class CdcDevicePanel : Form, IUserEditView
{
    private readonly IUdFailureLog _failureLog;
    private readonly IUdDbConnectionFactory _udDbConnFact;
    private int _deviceIdentifier;
    private Func<IUdContext> _dGetContext;
    private CDCCommandControlView _cdcList;
    private List<CDCDeviceButton> listbutton = new List<CDCDeviceButton>();

    /// <summary>
    /// Both dependencies are stored before InitializeComponent so handlers wired there can log
    /// failures.
    /// </summary>
    internal CdcDevicePanel(IUdFailureLog failureLog, IUdDbConnectionFactory udDbConnFact)
    {
        _failureLog = failureLog;
        _udDbConnFact = udDbConnFact;
        InitializeComponent();
        // The window makes its CDC view over the two services the router hands it, as BraleNix 003's CDC
        // window (CDCDiagnosticsForm) makes its own; the view sends through the window's operation and asks
        // the window's context for permissions. No table in the tree lists the panel's CDC devices (the
        // window's buttons), so the view stands for DGP 0.
        _cdcList = new CDCCommandControlView(failureLog, udDbConnFact, permission => !_dGetContext().TryResolve(out IUdContextAuthorization authorization) || authorization.IsAuthorized(permission), () => _dGetContext(), 0, 0) { Dock = DockStyle.Fill };
        _cdcList.SetContextSettings(this);
        Controls.Add(_cdcList);
    }

    private void CDCCommandControlConfig_Load(object sender, EventArgs e)
    {
        if (_cdcList != null)
        {
            ((IPluginControl) _cdcList).Show(_deviceIdentifier, null);
        }
    }

    private void CDCCommandControlConfig_FormClosing(object sender, FormClosedEventArgs e)
    {
    }

    /// <summary>
    /// Expects objContext as [device id, int type, flattened object[]]; a shorter array or other
    /// types throws on the casts.
    /// </summary>
    void IUserEditView.ReceiveParams(object[] objContext)
    {
        var dev = objContext[0];
        var t = (int) objContext[1];
        var d = CdcDeviceController.UnflattenToDictionary((object[]) objContext[2]);
        _cdcList.UpdateDeviceFlags((int) dev, t, d);
    }

    void IUserEditView.ResetForm()
    {
    }

    void IUserEditView.CloseView()
    {
        UiExtensions.InvokeSafely(this, _failureLog, Close);
    }

    void IUserEditView.SetOperationKind(int nDeviceType)
    {
    }

    void IUserEditView.OnIdle()
    {
    }

    void IUserEditView.ReceiveShort(short value)
    {
    }

    void IUserEditView.RequestReset()
    {
        Action resetAction = ResetView;
        UiExtensions.InvokeSafely(this, _failureLog, resetAction);
    }

    void IUserEditView.ResetFormIndex(int index)
    {
    }

    void IUserEditView.StartOperation(IUdContext udcontext, int deviceId, int deviceType,
        EventHandler<UdPluginApi.Events.EventUdDevicePerformOperationParameters> onPerformOperation)
    {
        // The identifier from the context is stored before SetOperation so the new
        // FormActionRequest carries it.
        _deviceIdentifier = UiExtensions.GetDeviceIdentifier(udcontext);
        (this as IUserEditView).SetOperation(new FormActionRequest
            (_deviceIdentifier, deviceId, deviceType, onPerformOperation));
        // The lambda keeps udcontext alive for as long as the view holds it.
        _dGetContext = (() => udcontext);
        UiExtensions.InvokeSafely(this, _failureLog, () => Show());
    }

    bool IUserEditView.ConfirmWithOwner(IWin32Window owner)
    {
        // ShowDialog blocks until the dialog closes; only then is the context getter cleared to
        // return null.
        UiExtensions.InvokeSafely(this, _failureLog, () =>
        {
            ShowDialog(owner);
            _dGetContext = (() => null);
        });
        // Always returns false, whatever the dialog result.
        return false;
    }

    void IUserEditView.OnOperationClick(object sender, EventArgs e)
    {
        // No operation has been bound yet, or it had no handler; clicking does nothing.
        if (_mControlContext.Action == null)
        {
            return;
        }

        _mControlContext.Action(this,
            new UdPluginApi.Events.EventUdDevicePerformOperationParameters
                (_mControlContext.DeviceIdentifier, _mControlContext.DeviceType, _mControlContext.CommandIdentifier, null, 0));
    }

    void IUserEditView.ReceiveIntObject(int nCommandID, object objCookie)
    {
    }

    void IUserEditView.ReceiveIntArrays(int nCommandID, object[] objParams, byte[] pDoc)
    {
    }

    void IUserEditView.ReceiveObject(object obj)
    {
        if (obj is UdPluginApi.Events.EventUdDeviceControlViewChangedParameters)
        {
            var e = (UdPluginApi.Events.EventUdDeviceControlViewChangedParameters) obj;
            // Only payloads whose third element is itself an object[] carry a version report.
            if (e.ObjectValue is object[] && ((object[]) e.ObjectValue).Length >= 3 &&
                ((object[]) e.ObjectValue)[2] is object[])
            {
                var _msg = (object[]) ((object[]) e.ObjectValue)[2];
                foreach (CDCDeviceButton cbtndev in listbutton)
                {
                    if (cbtndev.Tag != null && cbtndev.Tag is List<int>)
                    {
                        var configdata = (List<int>) cbtndev.Tag;
                        // The message must be [ControlType tag, version string, device number as
                        // text]; it is matched against the second int of each button's Tag list.
                        if (_msg[0] is string && _msg.Length >= 3
                                              && _msg[0].Equals(ResourceDecoder.GetString(1698622630)) && _msg[2].Equals(configdata[1].ToString()))
                        {
                            // Every button whose configured number matches is updated, so
                            // duplicates all get the same version.
                            cbtndev.DeviceVersion = (string)_msg[1];
                        }
                    }
                }
            }
        }
    }

    private void ResetView()
    {
    }

    #region IUserEditView Members

    /// <summary>
    /// Null until StartOperation or SetOperation runs; OnOperationClick reads it without a null
    /// check.
    /// </summary>
    FormActionRequest _mControlContext;

    FormActionRequest IUserEditView.GetOperation()
    {
        return _mControlContext;
    }

    void IUserEditView.SetOperation(FormActionRequest value)
    {
        _mControlContext = value;
        _cdcList.operationSource = value;
    }

    #endregion
}
