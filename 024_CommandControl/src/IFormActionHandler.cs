/*
 * Declares a handler contract that stores a FormActionCommand and offers Handle overloads for a
 * parameter array, a sender and EventArgs pair, or an owner window.
 */
using System;
using System.Windows.Forms;
using UdPluginApi.Events;

/// <summary>
/// Form action handler interface
/// </summary>
internal interface IFormActionHandler
{
  FormActionCommand GetHandler();

  void SetHandler(FormActionCommand command);

  void Handle(object[] parameters);

  void Handle(object sender, EventArgs e);

  void Handle(IWin32Window owner);

  void Perform(int commandIdentifier, int deviceIdentifier, int deviceType, EventHandler<EventUdDevicePerformOperationParameters> action);
}
