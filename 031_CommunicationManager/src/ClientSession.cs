using System;
using ProtoBuf;

using UdPluginApi.Utilities;
using RalroLin.Contract.CommunicationManager;

/// <summary>
/// Per-client session state exposed only through explicit IClientSession members; id and callbacks
/// are fixed, while kind and name can change.
/// </summary>
internal sealed class ClientSession : IClientSession
{
    private readonly int clientId;
    private readonly IDeviceEventSink callbacks;
    private readonly IDeviceAccessList access;
    private ClientType clientKind;
    private string clientName;

    internal ClientSession(int clientId,
            IDeviceEventSink callbacks,
            ClientType clientKind)
    {
        this.clientId = clientId;
        this.callbacks = callbacks;
        // Each session gets its own access policy instance.
        access = new DefaultAccessPolicy();
        this.clientKind = clientKind;
    }

    int IClientSession.ClientId() =>
            clientId;

    ClientType IClientSession.ClientKind() =>
            clientKind;

    /// <summary>
    /// Returns the value given to SetClientName, or null before it is called.
    /// </summary>
    string IClientSession.ConnectionString() =>
            clientName;

    void IClientSession.SetClientName(string value) =>
            clientName = value;

    IDeviceEventSink IClientSession.GetCallbacks() =>
            callbacks;

    IDeviceAccessList IClientSession.GetAccess() =>
            access;

    void IClientSession.SetClientKind(ClientType value) =>
            clientKind = value;
}

/// <summary>
/// Plugin value pointing at one slot of an array; 20 is its type id, which MergeFrom checks again.
/// </summary>
#if OBFUSCATOR_RUNTIME // obfuscator runtime: its base types are not in the tree and nothing in the product uses it
internal sealed class ArrayElement : PluginDeviceBase
{
    private Array elements;
    private long index;

    public ArrayElement() : base(20)
    {
    }

    public Array Elements() =>
            elements;

    public void SetElements(Array value) =>
            elements = value;

    public long Index() =>
            index;

    public void SetIndex(long value) =>
            index = value;

    /// <summary>
    /// Reads and writes go straight to the array, so every element sharing it sees the change; an
    /// index outside its bounds throws.
    /// </summary>
    public override object Value
    {
        get =>
            elements.GetValue(index);
        set =>
            elements.SetValue(value,
                    index);
    }

    public override ValueBase MergeFrom(ValueBase other)
    {
        SetDescriptor(other.GetDescriptor());
        int typeId = other.GetTypeId();

        // Only another array element can be merged; any other type id throws.
        if (typeId == 20)
        {
            var source = (ArrayElement)other;
            SetElements(source.Elements());
            SetIndex(source.Index());
            SetTargetType(source.GetTargetType());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }

        return this;
    }

    public override ValueBase Clone()
    {
        // Copies the array reference, not its contents.
        var copy = new ArrayElement();
        copy.SetElements(elements);
        copy.SetIndex(index);
        copy.SetTargetType(GetTargetType());
        copy.SetDescriptor(GetDescriptor());
        return copy;
    }

    public override bool ContentEquals(PluginDeviceBase other)
    {
        ArrayElement element = (ArrayElement)other;
        // Needs the same index and the same array instance; equal contents in different arrays do
        // not match.
        return Index() == element.Index() && (object)Elements() == element.Elements();
    }
}
#endif
