/*
 * Declares a control form contract: setup from command and device identifiers with an operation
 * handler, holding its AsyncControlFormAction, adding rows, running the action and showing.
 */
using System;
using System.Windows.Forms;
using SYTELOR.CommandControl;

using UdPluginApi.Events;

internal interface IControlForm
{
    AsyncControlFormAction GetFormAction();

    void SetFormAction(AsyncControlFormAction formAction);

    void AddObject(object[] data);

    void RunAction(object sender, EventArgs e);

    void Show(IWin32Window owner);

    void Setup(int cmdIdentifier, int devType, int devIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action);
}
