/*
 * Contract for a view that gathers input for one device operation: ConfigureAction or SetAction
 * stores an OperationRequest, ShowOwnerDialog opens the view, and OnButtonClicked raises that
 * request's Action handler.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// View performing an asynchronous device control operation.
/// </summary>
internal interface IAsyncControlView
{
    OperationRequest GetAction();

    void SetAction(OperationRequest request);

    void HandleDataArray(object[] data);

    void ResetFields();

    void CloseView();

    void SetOperationState(int state);

    void ClearState();

    void HandleShortValue(short value);

    void ResetForm();

    void ResetToIdentifier(int identifier);

    /// <summary>
    /// In the user edit form this builds a new OperationRequest from all four values and passes it
    /// to SetAction.
    /// </summary>
    void ConfigureAction(int deviceIdentifier, int deviceType, int commandIdentifier, EventHandler<UdPluginApi.Events.EventUdDevicePerformOperationParameters> action);

    void ShowOwnerDialog(IWin32Window owner);

    void OnButtonClicked(object sender, EventArgs e);

    void HandleIdentifiedValue(int identifier, object value);

    void HandleBinaryPayload(int identifier, object[] data, byte[] payload);

    void HandleObject(object value);
}
