using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CommunicationManager;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Utilities;

/// <summary>
/// The clients registered with the service, by client identifier.
/// </summary>
internal sealed class ClientTable : ClientRegistry
{
    private readonly ConcurrentDictionary<int, IClientSession> clients = new ConcurrentDictionary<int, IClientSession>();

    IEnumerable<IClientSession> ClientRegistry.GetClients()
    {
        return clients.Values.ToList();
    }

    int ClientRegistry.Count()
    {
        return clients.Count;
    }

    bool ClientRegistry.ContainsClient(int clientIdentifier)
    {
        return clients.ContainsKey(clientIdentifier);
    }

    bool ClientRegistry.TryGetClient(int clientIdentifier, out IClientSession client)
    {
        return clients.TryGetValue(clientIdentifier, out client);
    }

    void ClientRegistry.AddClient(int clientIdentifier, IClientSession client)
    {
        clients.TryAdd(clientIdentifier, client);
    }

    void ClientRegistry.ReplaceClient(int clientIdentifier, IClientSession client)
    {
        clients[clientIdentifier] = client;
    }

    bool ClientRegistry.RemoveClient(int clientIdentifier)
    {
        return clients.TryRemove(clientIdentifier, out _);
    }

    bool ClientRegistry.IsRegistered(int clientIdentifier)
    {
        return clients.ContainsKey(clientIdentifier);
    }

    bool ClientRegistry.IsRegistered(int clientIdentifier, ClientType clientType)
    {
        if (!clients.TryGetValue(clientIdentifier, out IClientSession client))
        {
            return false;
        }
        client.SetClientKind(clientType);
        return true;
    }

    bool ClientRegistry.IsSchedulerAvailable()
    {
        return clients.Values.Any(client => client.ClientKind() == ClientType.Scheduler);
    }

    bool ClientRegistry.HasPendingClients()
    {
        return clients.Values.Any(client => !string.IsNullOrEmpty(client.ConnectionString()));
    }
}

/// <summary>
/// Creates the session of a registering client around its WCF callback channel.
/// </summary>
internal sealed class ClientFactory : IClientFactory
{
    private readonly IUdFailureLog failureLog;
    private readonly IApplicationSession applicationSession;

    internal ClientFactory(IUdFailureLog failureLog, IApplicationSession applicationSession)
    {
        this.failureLog = failureLog;
        this.applicationSession = applicationSession;
    }

    IClientSession IClientFactory.RegisterClient(int clientIdentifier, IPanelConnectionCallback callback, ClientType clientType)
    {
        return new ClientSession(clientIdentifier, new DeviceEventForwarder(failureLog, applicationSession.SessionIdentifier, clientIdentifier, callback), clientType);
    }
}

/// <summary>
/// The devices a client has selected, each with the access it was given.
/// </summary>
internal sealed class DefaultAccessPolicy : IDeviceAccessList
{
    private readonly ConcurrentDictionary<int, AccessType> devices = new ConcurrentDictionary<int, AccessType>();

    IEnumerable<int> IDeviceAccessList.GetDeviceIds()
    {
        return devices.Keys.ToList();
    }

    /// <summary>
    /// Full access also grants read access; None asks only whether the device is held.
    /// </summary>
    bool IDeviceAccessList.HasAccess(int deviceIdentifier, AccessType accessType)
    {
        if (!devices.TryGetValue(deviceIdentifier, out AccessType held))
        {
            return false;
        }
        return accessType == AccessType.None || held == accessType || held == AccessType.FullAccess;
    }

    bool IDeviceAccessList.HasDevice(int deviceIdentifier)
    {
        return devices.ContainsKey(deviceIdentifier);
    }

    bool IDeviceAccessList.AddCurrentTenantAccess(int deviceIdentifier, AccessType accessType)
    {
        bool changed = !devices.TryGetValue(deviceIdentifier, out AccessType held) || held != accessType;
        devices[deviceIdentifier] = accessType;
        return changed;
    }

    void IDeviceAccessList.Clear()
    {
        devices.Clear();
    }

    bool IDeviceAccessList.Revoke(int deviceIdentifier)
    {
        return devices.TryRemove(deviceIdentifier, out _);
    }
}
