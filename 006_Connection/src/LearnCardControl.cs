/*
 * Panel control for card learning. It lists card-related devices that are enabled and named, looks
 * up user names, and asks the panel to learn a card for a user. It prefers a V2 message pair and
 * falls back to a V1 pair when V2 messages cannot be created. Card-learned events from the panel
 * arrive through HandleMessage and reach OnNewCard subscribers. A reply saying the card is already
 * registered reaches OnLearnCard, and failures reach OnLearnError before being rethrown.
 */
using Ace;
using BraleNix.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using UdPluginApi.Utilities;
using UdPluginApi.Controls;

internal sealed class LearnCardControl : PanelControlBase, IControlLearnCard, IControlGeneric, IPanelControl, IDisposable
{
    /// <summary>
    /// CardUserDevices and CardReaderDevices are the only device types GetAvailableDevices answers.
    /// CardUserDevices is also the type reported for a card event that takes the alternative branch
    /// in TryParseNewCardEventMessage.
    /// </summary>
    private const ATSDevices CardUserDevices = (ATSDevices)9;

    private const ATSDevices CardReaderDevices = (ATSDevices)36;

    /// <summary>
    /// Device type used only to look up user names.
    /// </summary>
    private const ATSDevices UserNameDevices = (ATSDevices)16;

    private ControlLearnCard_NewCardDelegate newCardHandler;

    private ControlLearnCard_LearnCardDelegate learnCardHandler;

    private Action<Exception> learnErrorHandler;

    /// <summary>
    /// Each accessor uses a lock-free compare-and-swap loop. When another thread changes the
    /// handler between the read and the swap, CompareExchange returns the newer value and the
    /// combine is retried on it, so no concurrent subscription is lost.
    /// </summary>
    public event ControlLearnCard_NewCardDelegate OnNewCard
    {
        add
        {
            ControlLearnCard_NewCardDelegate current = newCardHandler;
            ControlLearnCard_NewCardDelegate expected;
            do
            {
                expected = current;
                ControlLearnCard_NewCardDelegate updated = (ControlLearnCard_NewCardDelegate)Delegate.Combine(expected, value);
                current = Interlocked.CompareExchange(ref newCardHandler, updated, expected);
            }
            while (current != expected);
        }
        remove
        {
            ControlLearnCard_NewCardDelegate current = newCardHandler;
            ControlLearnCard_NewCardDelegate expected;
            do
            {
                expected = current;
                ControlLearnCard_NewCardDelegate updated = (ControlLearnCard_NewCardDelegate)Delegate.Remove(expected, value);
                current = Interlocked.CompareExchange(ref newCardHandler, updated, expected);
            }
            while (current != expected);
        }
    }

    /// <summary>
    /// Same compare-and-swap pattern as OnNewCard.
    /// </summary>
    public event ControlLearnCard_LearnCardDelegate OnLearnCard
    {
        add
        {
            ControlLearnCard_LearnCardDelegate current = learnCardHandler;
            ControlLearnCard_LearnCardDelegate expected;
            do
            {
                expected = current;
                ControlLearnCard_LearnCardDelegate updated = (ControlLearnCard_LearnCardDelegate)Delegate.Combine(expected, value);
                current = Interlocked.CompareExchange(ref learnCardHandler, updated, expected);
            }
            while (current != expected);
        }
        remove
        {
            ControlLearnCard_LearnCardDelegate current = learnCardHandler;
            ControlLearnCard_LearnCardDelegate expected;
            do
            {
                expected = current;
                ControlLearnCard_LearnCardDelegate updated = (ControlLearnCard_LearnCardDelegate)Delegate.Remove(expected, value);
                current = Interlocked.CompareExchange(ref learnCardHandler, updated, expected);
            }
            while (current != expected);
        }
    }

    /// <summary>
    /// Same compare-and-swap pattern as OnNewCard. Subscribers are told of failures in
    /// LearnCardForUser that were not already reported as an existing registration.
    /// </summary>
    public event Action<Exception> OnLearnError
    {
        add
        {
            Action<Exception> current = learnErrorHandler;
            Action<Exception> expected;
            do
            {
                expected = current;
                Action<Exception> updated = (Action<Exception>)Delegate.Combine(expected, value);
                current = Interlocked.CompareExchange(ref learnErrorHandler, updated, expected);
            }
            while (current != expected);
        }
        remove
        {
            Action<Exception> current = learnErrorHandler;
            Action<Exception> expected;
            do
            {
                expected = current;
                Action<Exception> updated = (Action<Exception>)Delegate.Remove(expected, value);
                current = Interlocked.CompareExchange(ref learnErrorHandler, updated, expected);
            }
            while (current != expected);
        }
    }

    private LearnCardControl(PanelStatusSync panel, int[] capabilities)
        : base(panel, capabilities, "rr.controlLearnCard.name")
    {
    }

    /// <summary>
    /// Returns null for any device type other than the two card types. Returns an empty array when
    /// the enabled-state bits cannot be read.
    /// </summary>
    KeyValuePair<int, string>[] IControlLearnCard.GetAvailableDevices(int deviceType)
    {
        ATSDevices devices = (ATSDevices)deviceType;
        if (devices == CardUserDevices || devices == CardReaderDevices)
        {
            BitArray devicesEnabledState = GetDevicesEnabledState(devices);
            if (devicesEnabledState == null)
            {
                return new KeyValuePair<int, string>[0];
            }

            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            for (int index = 0; index < devicesEnabledState.Length; index++)
            {
                if (devicesEnabledState[index])
                {
                    // Device ids are one-based: bit 0 of the state corresponds to device 1.
                    int num = index + 1;
                    string value = GetDeviceName(devices, num);
                    // Enabled devices with a null or empty name are left out of the result.
                    if (!string.IsNullOrEmpty(value))
                    {
                        list.Add(new KeyValuePair<int, string>(num, value));
                    }
                }
            }

            return list.ToArray();
        }

        return null;
    }

    string IControlLearnCard.GetUserName(int userId)
    {
        return GetDeviceName(UserNameDevices, userId);
    }

    /// <summary>
    /// Sends a learn request for the user and reacts only when the reply says a card is already
    /// registered. In that case the existing card data is passed to OnLearnCard subscribers. Any
    /// exception is rethrown after OnLearnError subscribers are told, unless the already-registered
    /// path had been reached first.
    /// </summary>
    void IControlLearnCard.LearnCardForUser(int userId, byte[] registerData)
    {
        IMessage request;
        IMessage result;
        bool handled = false;
        try
        {
            bool isVersion2;
            // Failing to create the V2 messages is taken as the signal that only V1 is available.
            try
            {
                request = CreateMessage("LearnCardForUserV2", true);
                result = CreateMessage("LearnCardForUserV2Result", true);
                isVersion2 = true;
            }
            catch (Exception)
            {
                request = CreateMessage("LearnCardForUser", false);
                result = CreateMessage("LearnCardForUserResult", false);
                isVersion2 = false;
            }

            if (isVersion2)
            {
                request.SetProperty(StringTable.GetString(-305080295), 0, userId);
                request.SetProperty(StringTable.GetString(-305076381), 0, registerData);
                result.SetProperty(StringTable.GetString(-305080295), 0, userId);
                // In V2 the request and the result message are sent one after the other, and only
                // the reply to the second is inspected.
                SendMessage(request, true);
                IMessage reply = SendMessage(result, true);
                if (StringComparer.Ordinal.Equals("LearnCardForUserAlreadyRegisteredResult", reply.Info.Id))
                {
                    byte[] existingCardData = (byte[])reply.GetProperty(StringTable.GetString(-305076381), 0, typeof(byte[]));
                    // handled is set before the subscriber runs, so an exception thrown by the
                    // subscriber is rethrown without being reported to OnLearnError.
                    handled = true;
                    if (learnCardHandler != null)
                    {
                        learnCardHandler(userId, existingCardData);
                    }
                }
            }
            else
            {
                request.SetProperty(StringTable.GetString(-305082095), 0, userId);
                request.SetProperty(StringTable.GetString(-305076381), 0, registerData);
                result.SetProperty(StringTable.GetString(-305082095), 0, userId);
                // In V1 both messages go in one batch. The second reply is examined only when it
                // exists.
                IMessage[] replies = SendMessages(new IMessage[] { request, result });
                if (replies != null && replies.Length >= 2 && replies[1] != null && StringComparer.Ordinal.Equals("LearnCardForUserV1AlreadyRegisteredResult", replies[1].Info.Id))
                {
                    IMessage reply = replies[1];
                    // V1 reports the cardholder id taken from the reply, whereas V2 reports the
                    // requested userId.
                    int cardholderId = (int)reply.GetProperty(StringTable.GetString(-305082095), 0, typeof(int));
                    byte[] existingCardData = (byte[])reply.GetProperty(StringTable.GetString(-305076381), 0, typeof(byte[]));
                    handled = true;
                    if (learnCardHandler != null)
                    {
                        learnCardHandler(cardholderId, existingCardData);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            if (!handled && learnErrorHandler != null)
            {
                learnErrorHandler(ex);
            }

            throw;
        }
    }

    internal static IControlLearnCard Create(PanelStatusSync panel, int[] capabilities)
    {
        return new LearnCardControl(panel, capabilities);
    }

    /// <summary>
    /// A message counts as handled only when it is a learn-card event and a subscriber accepted it.
    /// Anything else is left for other handlers.
    /// </summary>
    protected override bool HandleMessage(IMessage message)
    {
        if (message.Info.Id == "PxLearnCardEvent" && TryParseNewCardEventMessage(message))
        {
            return true;
        }

        return false;
    }

    private bool TryParseNewCardEventMessage(IMessage message)
    {
        // The handler is copied once, so the null check and the final call use the same delegate
        // even if subscriptions change meanwhile.
        ControlLearnCard_NewCardDelegate newCardDelegate = newCardHandler;
        if (newCardDelegate == null)
        {
            // With no subscriber the event is reported as not handled.
            return false;
        }

        // Both properties must report the default status before they are read. Otherwise the
        // message is rejected instead of risking a failed read.
        if (message.GetPropertyStatus(StringTable.GetString(-305076381), 0) != default(PropertyStatus) || message.GetPropertyStatus(StringTable.GetString(-305081771), 0) != default(PropertyStatus))
        {
            return false;
        }

        int num = (int)message.GetProperty(StringTable.GetString(-305081771), 0, typeof(int));
        ATSDevices deviceType = (ATSDevices)(-1);
        int deviceId = 0;
        // For any other value of this property, the device type comes from mapping the message's
        // class id, and the device id is read directly.
        if (num != 117)
        {
            deviceType = EventLogUtils.ClassID2ATSDevices((ClassID)(int)message.GetProperty(StringTable.GetString(-305081756), 0, typeof(int)));
            deviceId = (int)message.GetProperty(StringTable.GetString(-305081741), 0, typeof(int));
        }
        else
        {
            if (message.GetPropertyStatus(StringTable.GetString(-305076311), 0) != default(PropertyStatus) || message.GetPropertyStatus(StringTable.GetString(-305076297), 0) != default(PropertyStatus))
            {
                return false;
            }

            // In this branch the message is accepted only when this property equals 4. The device
            // is then reported as CardUserDevices with the id from the message.
            if ((int)message.GetProperty(StringTable.GetString(-305076311), 0, typeof(int)) != 4)
            {
                return false;
            }

            deviceType = CardUserDevices;
            deviceId = (int)message.GetProperty(StringTable.GetString(-305076297), 0, typeof(int));
        }

        byte[] cardData = (byte[])message.GetProperty(StringTable.GetString(-305076381), 0, typeof(byte[]));
        // An id of zero or below, or a type not defined in ATSDevices, is rejected. This includes
        // the initial -1 if the mapping leaves it unchanged.
        if (deviceId <= 0 || !Enum.IsDefined(typeof(ATSDevices), deviceType))
        {
            return false;
        }

        return newCardDelegate((int)deviceType, deviceId, cardData);
    }
}
