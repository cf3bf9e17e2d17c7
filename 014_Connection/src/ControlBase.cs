// The base of the session's panel controls (LearnCardControl.cs: LearnCardControl,
// TestCallControl; MonitorPanelControl's fields), which no part holds: written from their calls,
// on the command and control session (ControlRegistry) that creates them. The message and property
// names they read from PropertyIds, ClasseIds and Identifiers are in no part either: written here,
// each its own name in the connection's "Ats:" form (a real driver file may differ).
using System;
using System.Collections;
using System.Collections.Generic;
using Ace;
using Ace.Ats;
using EvteTix.Panel.Connection;
using EvteTix.Utilities;

/// <summary>
/// A panel control of the command and control session: it talks to the panel through the session's
/// connection with its own request message and takes the panel events meant for it.
/// </summary>
internal abstract class ControlBase : IControlGeneric
{
    private readonly ControlRegistry session;
    private readonly int[] subscribedPanelIds;
    private readonly string requestName;
    private bool disposed;

    protected ControlBase(ControlRegistry session, int[] subscribedPanelIds, string requestName)
    {
        this.session = session;
        this.subscribedPanelIds = subscribedPanelIds;
        this.requestName = requestName;

        session.AddControl(this);
    }

    public event Action ConnectionLost;

    protected PanelConnection GetConnection()
    {
        return session.GetConnection();
    }

    /// <summary>
    /// A message of the panel's driver. A message required by the control (the newer protocol's)
    /// that the driver lacks is refused as not supported, so the caller can fall back to an older one.
    /// </summary>
    protected IMessage CreateMessage(string id, bool required)
    {
        try
        {
            return GetConnection().CreateMessage(id);
        }
        catch (Exception exception) when (required)
        {
            throw new NotSupportedException(id, exception);
        }
    }

    /// <summary>
    /// Sends a request; with wait, returns the panel's reply, otherwise the request goes without
    /// waiting and null is returned.
    /// </summary>
    protected IMessage SendMessage(IMessage request, bool wait)
    {
        IAsyncResult result = GetConnection().BeginSendRequest(request, null);

        return wait ? GetConnection().EndSendRequest(result) : null;
    }

    /// <summary>
    /// Sends the requests in order; the replies come back in the same order.
    /// </summary>
    protected IMessage[] SendMessages(params IMessage[] requests)
    {
        IAsyncResult[] results = new IAsyncResult[requests.Length];
        IMessage[] replies = new IMessage[requests.Length];

        for (int i = 0; i < requests.Length; i++)
        {
            results[i] = GetConnection().BeginSendRequest(requests[i], null);
        }

        for (int i = 0; i < requests.Length; i++)
        {
            replies[i] = GetConnection().EndSendRequest(results[i]);
        }

        return replies;
    }

    /// <summary>
    /// Sends the control's request with one property set and returns the reply.
    /// </summary>
    protected IMessage CreateAndSendMessage(string property, int value)
    {
        IMessage request = CreateMessage(requestName, false);

        request.SetProperty(property, 0, value);

        return SendMessage(request, true);
    }

    /// <summary>
    /// The valid objects of a device type (bit i for object i + 1); null when the panel has none.
    /// </summary>
    protected BitArray GetAvailableNames(ATSDevices deviceType)
    {
        return session.GetDeviceBits(deviceType);
    }

    /// <summary>
    /// The name of a device's object (number one-based).
    /// </summary>
    protected string GetAvailableNames(ATSDevices deviceType, int number)
    {
        return session.ReadDeviceName(deviceType, number);
    }

    /// <summary>
    /// One value of the control's state: the control's request goes without arguments and the
    /// reply's property is returned.
    /// </summary>
    protected object GetAvailableNames(string property)
    {
        IMessage reply = SendMessage(CreateMessage(requestName, false), true);

        return reply.GetPropertyStatus(property, 0) == PropertyStatus.Ok ? reply.GetProperty(property, 0, typeof(int)) : null;
    }

    /// <summary>
    /// A state value as the control interfaces give it; none is 0.
    /// </summary>
    protected static short State(object value)
    {
        return value == null ? (short)0 : Convert.ToInt16(value);
    }

    /// <summary>
    /// True when the panel answered the command and its reply does not say it could not run it
    /// (the reply's Operable flag, where the reply carries one).
    /// </summary>
    internal static bool IsOperable(IMessage reply)
    {
        if (reply == null)
        {
            return false;
        }

        return reply.GetPropertyStatus(PropertyIds.Operable, 0) != PropertyStatus.Ok || (bool)reply.GetProperty(PropertyIds.Operable, 0, typeof(bool));
    }

    /// <summary>
    /// A panel event: true when the control took it.
    /// </summary>
    internal bool HandleEvent(IMessage message)
    {
        return !disposed && MatchesCardMessage(message);
    }

    protected virtual bool MatchesCardMessage(IMessage evt)
    {
        return false;
    }

    internal void OnConnectionLost()
    {
        ConnectionLost?.Invoke();
    }

    ControlState IControlGeneric.Status()
    {
        return disposed ? ControlState.Destroyed : ControlState.Created;
    }

    BitArray IControlGeneric.GetValidObjects(ATSDevices deviceType)
    {
        return GetAvailableNames(deviceType);
    }

    string IControlGeneric.GetObjectName(ATSDevices deviceType, int index)
    {
        return GetAvailableNames(deviceType, index);
    }

    void IDisposable.Dispose()
    {
        if (!disposed)
        {
            disposed = true;
            session.RemoveControl(this);
        }
    }
}

/// <summary>
/// The rest of the monitor control (LearnCardControl.cs holds its commands): the connection
/// its commands go through.
/// </summary>
internal sealed partial class MonitorPanelControl
{
    private readonly PanelConnection parent;
}

/// <summary>
/// The panel controls' request messages.
/// </summary>
internal static class ClasseIds
{
    internal const string CommandLearnCardRequest = "Ats:CommandLearnCardRequest";
    internal const string CommandTestCallRequest = "Ats:CommandTestCallRequest";
}

/// <summary>
/// Message and property names of the panel controls.
/// </summary>
internal static class PropertyIds
{
    // Messages.
    internal const string LearnCardRequestIdentity = "Ats:LearnCardRequestIdentity";
    internal const string LearnCardRequestIdentityIn = "Ats:LearnCardRequestIdentityIn";
    internal const string LearnCardIdentityIn = "Ats:LearnCardIdentityIn";
    internal const string StartCommandRequest = "Ats:StartCommandRequest";
    internal const string StopCommandRequest = "Ats:StopCommandRequest";
    internal const string PauseCommandRequest = "Ats:PauseCommandRequest";

    // Properties.
    internal const string LearnCardDevice = "LearnCardDevice";
    internal const string LearnCardDeviceIn = "LearnCardDeviceIn";
    internal const string LearnCardIdentity = "LearnCardIdentity";
    internal const string PanelClassId = "PanelClassId";
    internal const string DeviceClassId = "DeviceClassId";
    internal const string DeviceNum = "DeviceNum";
    internal const string EventSubsysId = "EventSubsysId";
    internal const string UserNum = "UserNum";
    internal const string TestCallRequestDevice = "TestCallRequestDevice";
    internal const string TestCallState = "TestCallState";
    internal const string Operable = "Operable";
}

/// <summary>
/// Ids of the panel's replies to the learn-card requests.
/// </summary>
internal static class Identifiers
{
    internal const string LearnCard = "Ats:LearnCard";
    internal const string LearnCardIn = "Ats:LearnCardIn";
}

/// <summary>
/// Event subsystems of protocol-independent panel events.
/// </summary>
internal enum ProtocolsEvtSubsysId
{
    LearnCardIndependent = 4
}
