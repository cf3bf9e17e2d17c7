// The panel-side controls' base and the link they send through, which no part holds (EvteTix 014's root
// PanelConnection.cs shows the same controls on a ControlBase of readable names: CreateMessage,
// SendMessage, CreateAndSendMessage, GetAvailableNames, IsOperable, State). Written from their callers,
// ControlMessageProxy and TestingPanelControl, under the names they call; ControlRegistry.BeginControl
// creates the controls on its ControlPort. A control's state is the panel's answer to the control's own
// request for its devices: the properties Index and State are named by this file, as the family's other
// requests name theirs (Ats:QueryDeviceStatus); the family's message driver file names them (a real panel
// may differ).
using System;
using System.Collections.Generic;
using Ace;
using IXRIREL.Panel.Connection;
using IXRIREL.Utilities;

/// <summary>
/// The command and control session's link for its panel controls: their requests go over the
/// panel connection, and closing the session tells each open control its connection is lost.
/// </summary>
internal sealed class ControlPort
{
    private readonly PanelConnection connection;
    private readonly List<ControlBase> controls = new List<ControlBase>();

    internal ControlPort(PanelConnection connection)
    {
        this.connection = connection;
    }

    internal IMessage CreateMessage(string name)
    {
        return connection.CreateMessage(name);
    }

    /// <summary>
    /// Sends the request and waits for the panel's reply.
    /// </summary>
    internal IMessage Send(IMessage request)
    {
        return connection.EndSendRequest(connection.BeginSendRequest(request, null));
    }

    internal void Attach(ControlBase control)
    {
        lock (controls)
        {
            controls.Add(control);
        }
    }

    internal void Detach(ControlBase control)
    {
        lock (controls)
        {
            controls.Remove(control);
        }
    }

    /// <summary>
    /// The session ended: every control still open is told its connection is lost.
    /// </summary>
    internal void Close()
    {
        ControlBase[] open;
        lock (controls)
        {
            open = controls.ToArray();
            controls.Clear();
        }

        foreach (ControlBase control in open)
        {
            control.OnConnectionLost();
        }
    }
}

/// <summary>
/// A panel control: the control's request (its name) carries the devices it was opened for; its
/// state is the panel's answer to that request.
/// </summary>
internal abstract class ControlBase : IControlGeneric
{
    private readonly ControlPort port;
    private readonly int[] indices;
    private readonly string controlName;
    private bool disposed;

    public event Action ConnectionLost;

    protected ControlBase(ControlPort port, int[] indices, string controlName)
    {
        this.port = port;
        this.indices = (int[])indices.Clone();
        this.controlName = controlName;
        port.Attach(this);
    }

    /// <summary>
    /// A request of the given name.
    /// </summary>
    protected IMessage CreateRequest(string name)
    {
        return port.CreateMessage(name);
    }

    /// <summary>
    /// Sends the request; the panel's reply when it is wanted, else null.
    /// </summary>
    protected IMessage Send(IMessage request, bool reply)
    {
        IMessage response = port.Send(request);
        return reply ? response : null;
    }

    /// <summary>
    /// The control's request with one value set, sent; the panel's reply.
    /// </summary>
    protected IMessage SendValue(string property, int value)
    {
        IMessage request = CreateRequest(controlName);
        request.SetProperty(property, 0, value);
        return Send(request, true);
    }

    /// <summary>
    /// One value of the panel's answer to the control's request.
    /// </summary>
    protected object ReadValue(string property)
    {
        return Send(CreateRequest(controlName), true).GetProperty(property, 0, typeof(int));
    }

    /// <summary>
    /// Whether the panel answered the request.
    /// </summary>
    internal static bool IsAnswered(IMessage response)
    {
        return response != null;
    }

    /// <summary>
    /// A state the panel gave, as a number.
    /// </summary>
    internal static short ToStateNumber(object value)
    {
        return Convert.ToInt16(value);
    }

    /// <summary>
    /// The control's state: the panel's answer to the control's request for the devices it was
    /// opened for.
    /// </summary>
    ControlState IControlGeneric.Status()
    {
        IMessage request = CreateRequest(controlName);
        for (int index = 0; index < indices.Length; index++)
        {
            request.SetProperty("Index", index, indices[index]);
        }

        return (ControlState)ToStateNumber(Send(request, true).GetProperty("State", 0, typeof(int)));
    }

    /// <summary>
    /// The link has no request for a device's name, so there is none: callers show the device
    /// by its number.
    /// </summary>
    string IControlGeneric.GetObjectName(ATSDevices deviceType, int index)
    {
        return null;
    }

    internal void OnConnectionLost()
    {
        ConnectionLost?.Invoke();
    }

    void IDisposable.Dispose()
    {
        if (!disposed)
        {
            disposed = true;
            port.Detach(this);
        }
    }
}
