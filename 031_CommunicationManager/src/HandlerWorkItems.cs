using System;
using System.Threading;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Plugin;

// The work the request handlers queue on the thread pool.

internal sealed partial class CcOperationReceiver
{
    private sealed partial class CcOperationContext
    {
        internal void Execute(object state)
        {
            try
            {
                ((IUdCommandAndControl)Result.GetDeviceEvents()).PerformOperation(Operation, Channel, Items, Flags, Payload);
            }
            catch (Exception e)
            {
                if (Owner._failureLog.LogOn)
                {
                    Owner._failureLog.Write(e.ToString());
                }
            }
        }
    }
}

internal sealed partial class CommandControlStarter
{
    private sealed partial class StartState
    {
        internal void Start(object state)
        {
            try
            {
                ((IUdCommandAndControl)handle.GetDeviceEvents()).StartCommandAndControl();
            }
            catch (Exception e)
            {
                if (owner.failureLog.LogOn)
                {
                    owner.failureLog.Write(e.ToString());
                }
            }
        }
    }
}

internal sealed partial class ReconnectHandler
{
    private sealed partial class ReconnectState
    {
        internal void Reconnect(object state)
        {
            try
            {
                ((IUdCommandAndControl)handle.GetDeviceEvents()).ReconnectCommandAndControl(clientName);
            }
            catch (Exception e)
            {
                if (owner.failureLog.LogOn)
                {
                    owner.failureLog.Write(e.ToString());
                }
            }
        }
    }
}

internal sealed partial class CommandExecutor
{
    private sealed partial class WorkItemState
    {
        /// <summary>
        /// commandId is the requesting client, arg1 the device and arg2 the command.
        /// </summary>
        internal void Run(object state)
        {
            try
            {
                ConnectionHandle device;
                completion.TrySetResult(owner.devices.TryGetDevice(arg1, out device) && device.GetDevice().ExecuteCommand(arg2, args));
            }
            catch (Exception e)
            {
                completion.TrySetException(e);
            }
        }
    }
}

internal sealed partial class StateChangeHandler
{
    private sealed partial class StateChangeContext
    {
        internal void Run(object unused)
        {
            try
            {
                ((IUdCommandAndControl)device.GetDeviceEvents()).RequestDeviceFlags(state);
            }
            catch (Exception e)
            {
                if (owner.ufLog.LogOn)
                {
                    owner.ufLog.Write(e.ToString());
                }
            }
        }
    }
}

internal sealed partial class ConnectionReadyHandler
{
    private sealed partial class ConnectionReadyContext
    {
        internal void Run(object state)
        {
            try
            {
                ((IUdCommandAndControl)device.GetDeviceEvents()).StopCommandAndControl();
            }
            catch (Exception e)
            {
                if (owner.ufLog.LogOn)
                {
                    owner.ufLog.Write(e.ToString());
                }
            }
        }
    }
}

internal sealed partial class FullUploadHandler
{
    private sealed partial class FullUploadContext
    {
        internal void Run(object state)
        {
            try
            {
                device.GetDevice().ExecuteFullUpload();
            }
            catch (Exception e)
            {
                if (owner.ufLog.LogOn)
                {
                    owner.ufLog.Write(e.ToString());
                }
            }
        }
    }
}

internal sealed partial class DeviceEventRouter
{
    private sealed partial class FlagsChangedContext
    {
        internal void Forward(object state)
        {
            ((IClientSession)state).GetCallbacks().Notify(Args);
        }
    }

    private sealed partial class TimeChangedContext
    {
        internal void Forward(object state)
        {
            ((IClientSession)state).GetCallbacks().Notify(Args);
        }
    }

    private sealed partial class LiveLogContext
    {
        internal void Forward(object state)
        {
            ((IClientSession)state).GetCallbacks().Notify(Args);
        }
    }

    private sealed partial class ControlViewContext
    {
        internal void Forward(object state)
        {
            ((IClientSession)state).GetCallbacks().Notify(Args);
        }
    }

    private sealed partial class ControlProgressContext
    {
        internal void Forward(object state)
        {
            ((IClientSession)state).GetCallbacks().Notify(Args);
        }
    }

    private sealed partial class ConnectionStateContext
    {
        internal void Forward(object state)
        {
            ((IClientSession)state).GetCallbacks().Notify(Args);
        }
    }

    private sealed partial class ProgressContext
    {
        internal void ForwardToDevice(object state)
        {
            ((IClientSession)state).GetCallbacks().Notify(Args);
        }

        internal void ForwardToClient(object state)
        {
            ((IClientSession)state).GetCallbacks().Notify(Args);
        }
    }
}

internal sealed partial class DeviceNotificationSender
{
    private sealed partial class FilterCache
    {
        /// <summary>
        /// Device information goes to the clients that show panels: configurators and monitors.
        /// </summary>
        internal bool Matches(IClientSession client)
        {
            return client.ClientKind() != ClientType.Scheduler;
        }
    }
}

internal sealed partial class DeviceArrivalHandler
{
    private sealed partial class ClientPredicateCache
    {
        /// <summary>
        /// The fallback is the first active configurator.
        /// </summary>
        internal bool IsFallbackClient(IClientSession client)
        {
            return client.ClientKind() == ClientType.ConfiguratorActive;
        }
    }

    private sealed partial class DispatchContext
    {
        /// <summary>
        /// The requesting client gets the arrival; without one, every client does.
        /// </summary>
        internal void NotifyArrival()
        {
            if (Owner.clientRegistry.TryGetClient(DeviceInfo.RequestingClientIdentifier, out IClientSession requester))
            {
                requester.GetCallbacks().OnDeviceArrived(DeviceInfo);
                return;
            }
            foreach (IClientSession client in Owner.clientRegistry.GetClients())
            {
                client.GetCallbacks().OnDeviceArrived(DeviceInfo);
            }
        }

        /// <summary>
        /// A discovered device goes back to the client that asked for the discovery.
        /// </summary>
        internal void NotifyDiscovery()
        {
            if (Owner.clientRegistry.TryGetClient(DeviceInfo.RequestingClientIdentifier, out IClientSession requester))
            {
                requester.GetCallbacks().OnDeviceArrived(DeviceInfo);
            }
        }
    }
}

internal sealed partial class DeviceDiscoveryHandler
{
    private sealed partial class DiscoveryState
    {
        /// <summary>
        /// A discovered connection that closes is released like any other device connection.
        /// </summary>
        internal void OnConnectionClosed(object sender, EventArgs e)
        {
            PluginRepositoryExtensions.TryGetPluginIdByGuid(Owner._connectionFactory, DeviceGuid, out int deviceIdentifier);
            Owner._connectionReleaser.ReportProgressFor(deviceIdentifier, DeviceGuid);
        }
    }
}

internal sealed partial class DeviceAccessVerifier
{
    private sealed partial class VerificationContext
    {
        internal void Run(object state)
        {
            owner.ConnectNewDevice(clientId, deviceInfo, action, session);
        }
    }
}

internal sealed partial class AccountCodeVerifier
{
    private sealed partial class VerificationContext
    {
        /// <summary>
        /// When the verified connection closes, the device it was registered for is released.
        /// </summary>
        internal void OnConnectionClosed(object sender, EventArgs e)
        {
            service.connectionReleaser.ReportProgressFor(deviceIdentifier, deviceSystemIdentifier);
        }
    }
}
