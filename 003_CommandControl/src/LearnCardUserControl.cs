// The learn card control of the card user view (CardUserForm, which the router opens for AsyncControl
// command 8), which no family holds: written from the view's calls and the panel's learn card control
// (006 LearnCardControl). It tells the view the user (message kind 1) and the card readers the panel names
// (kind 2), passes on each card a reader reads (kind 3), a card the panel learned (kind 4) and a learning
// error (kind 5). The view's OK (Activate, with the card) learns the card for the user; choosing a reader
// (Forced) shows the view waiting for its card, choosing none (Confirm) stops the waiting.
using System;
using System.Collections.Generic;
using BraleNix.CommandControl;
using BraleNix.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class LearnCardUserControl : ControlViewBase<IControlLearnCard, LearnCardCommand, CardUserForm.ViewMode, CardUserForm.ViewVisibility>
{
    /// <summary>
    /// The readers' device types: the RAS and the doors (the ones the panel's learn card control lists).
    /// </summary>
    private static readonly ATSDevices[] Readers = { ATSDevices.RasDev, ATSDevices.DoorDev };

    private readonly int _user;

    internal LearnCardUserControl(IUdFailureLog failureLog, IActiveSystemControl activeSystem, int deviceId, int[] users,
        EventHandler<EventUdDeviceLog> deviceLog, EventHandler<EventUdDeviceControlViewChangedParameters> viewChanged)
        : base(failureLog, activeSystem, deviceId, LearnCardCommand.LearnCard, users, viewChanged, deviceLog, null, ControlFlags.System)
    {
        DeviceType = ATSDevices.AsyncControl;
        _user = users[0];
    }

    protected override void AttachListeners(IControlLearnCard control)
    {
        control.OnNewCard += OnNewCard;
        control.OnLearnCard += OnLearnCard;
        control.OnLearnError += OnLearnError;
    }

    protected override void DetachListeners(IControlLearnCard control)
    {
        control.OnNewCard -= OnNewCard;
        control.OnLearnCard -= OnLearnCard;
        control.OnLearnError -= OnLearnError;
    }

    /// <summary>
    /// The panel's control is open: the view gets the user and the readers and can read a card.
    /// </summary>
    protected internal override void OnControlStateEnter(ControlState state)
    {
        InvokeController(ShowUserAndReaders);
    }

    protected internal override void ExecuteServiceAction(ServiceActions action, object[] arguments)
    {
        switch (action)
        {
            case ServiceActions.Activate:
                InvokeController(() => GetController().LearnCardForUser(_user, (byte[])arguments[0]));
                break;
            case ServiceActions.Forced:
                RaiseStateChanged(CardUserForm.ViewVisibility.Show);
                break;
            case ServiceActions.Confirm:
                RaiseStateChanged(CardUserForm.ViewVisibility.Close);
                break;
        }
    }

    private void ShowUserAndReaders()
    {
        RaiseRefresh(new object[] { 1, _user, GetController().GetUserName(_user) });
        var readers = new List<object> { 2 };
        foreach (ATSDevices reader in Readers)
        {
            foreach (KeyValuePair<int, string> device in GetController().GetAvailableDevices((int)reader) ?? new KeyValuePair<int, string>[0])
            {
                readers.AddRange(new object[] { (int)reader, device.Key, device.Value });
            }
        }

        RaiseRefresh(readers.ToArray());
        RaiseCountChanged(CardUserForm.ViewMode.Connected);
    }

    private bool OnNewCard(int deviceType, int deviceId, byte[] cardData)
    {
        RaiseRefresh(new object[] { 3, deviceType, deviceId, cardData });
        return true;
    }

    private void OnLearnCard(int user, byte[] cardData)
    {
        RaiseRefresh(new object[] { 4, user, cardData });
    }

    private void OnLearnError(Exception error)
    {
        RaiseRefresh(new object[] { 5, error.Message });
    }
}
