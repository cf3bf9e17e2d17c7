using System;
using Ace;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Data;

/// <summary>
/// The other halves of the application-side connection (by device index) and of the updater-side
/// slot (by updater Guid). The application side writes through the slot bound to it; the slot
/// hands received data and errors back to the application side bound to it.
/// </summary>
internal sealed partial class DeviceConnectionManager
{
    private sealed partial class DeviceConnection
    {
        internal Guid? GetUpdaterIdentifier()
        {
            return this.expectedUpdaterIdentifier;
        }

        internal void SetUpdaterIdentifier(Guid? value)
        {
            this.expectedUpdaterIdentifier = value;
        }

        internal Int32 GetDeviceIndex()
        {
            return this.expectedDeviceIndex;
        }

        private Guid? GetExpectedUpdaterIdentifier()
        {
            return this.expectedUpdaterIdentifier;
        }

        internal void Receive(Byte[] buffer, Int32 offset, Int32 count)
        {
            this.channel.Receive(buffer, offset, count);
        }

        internal void Fail(Exception exception)
        {
            this.channel.Fail(exception);
        }

        /// <summary>
        /// Binds this index to the slot that already claims it, if there is one.
        /// </summary>
        private void RegisterDevice()
        {
            foreach (var slot in this.parent.connectionCollection.ValuesByGuid())
            {
                if (slot.GetDeviceIndex() == this.expectedDeviceIndex)
                {
                    this.expectedUpdaterIdentifier = slot.GetUpdaterConnectionId();
                    return;
                }
            }
        }

        private ConnectionSlot GetMyUpdaterConnection()
        {
            if (this.expectedUpdaterIdentifier.HasValue &&
                this.parent.connectionCollection.TryGetByGuid(this.expectedUpdaterIdentifier.Value, out var slot))
            {
                return slot;
            }

            return null;
        }

        private IUdConnection GetUpdaterChannel()
        {
            return this.GetMyUpdaterConnection()?.GetConnection();
        }

        public Object Channel => this.channel;

        public String Parameters => this.parent.GetPluginParameter(this.expectedDeviceIndex)?.ConnectionString;

        public UdConnectionType Type => this.GetUpdaterChannel()?.Type ?? default(UdConnectionType);

        public UdConnectionMode Mode => this.GetUpdaterChannel()?.Mode ?? default(UdConnectionMode);

        public Boolean IsReliable => this.GetUpdaterChannel()?.IsReliable ?? false;

        public Int32 Speed => this.GetUpdaterChannel()?.Speed ?? 0;

        public Int32 Delay => this.GetUpdaterChannel()?.Delay ?? 0;

        public void Disconnect()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            this.parent.connectionCollection.RemoveIndexed(this.expectedDeviceIndex, this);
            this.channel.Dispose();
        }
    }

    private sealed partial class ConnectionSlot
    {
        internal Guid GetUpdaterConnectionId()
        {
            return this.updaterConnectionId;
        }

        internal IUdConnection GetConnection()
        {
            return this.connection;
        }

        internal Int32? GetDeviceIndex()
        {
            return this.expectedIndex;
        }

        internal void SetDeviceIndex(Int32? value)
        {
            this.expectedIndex = value;
        }

        public Int32? GetIndex()
        {
            return this.resultIndex;
        }

        public void SetIndex(Int32? value)
        {
            this.resultIndex = value;
        }

        internal IUdDeviceInfo GetProbeInfo()
        {
            return this.probeInfo;
        }

        public PluginData GetPluginData()
        {
            return this.pluginData;
        }

        public IUdDeviceInfo GetDeviceInfo()
        {
            return this.probeInfo;
        }

        public Guid GetUniqueId()
        {
            return this.updaterConnectionId;
        }

        internal void ReplaceIdentity(Guid connectionId, IUdDeviceInfo info)
        {
            this.updaterConnectionId = connectionId;
            this.probeInfo = info;
        }

        internal void Write(Byte[] buffer, Int32 offset, Int32 count)
        {
            ((ICommunicationChannel)this.connection.Channel).Write(buffer, offset, count);
        }

        /// <summary>
        /// Binds this slot to the application-side connection that already claims its Guid, if
        /// there is one.
        /// </summary>
        private void BuildTransaction()
        {
            foreach (var application in this.parent.connectionCollection.ValuesByIndex())
            {
                if (application.GetUpdaterIdentifier() == this.updaterConnectionId)
                {
                    this.expectedIndex = application.GetDeviceIndex();
                    return;
                }
            }
        }

        private DeviceConnection GetApplicationConnection()
        {
            if (this.expectedIndex.HasValue &&
                this.parent.connectionCollection.TryGetByIndex(this.expectedIndex.Value, out var application))
            {
                return application;
            }

            return null;
        }

        public void OnData(Object sender, CommunicationChannelDataReceivedEventArgs eventArgs)
        {
            this.GetApplicationConnection()?.Receive(eventArgs.Buffer, eventArgs.Offset, eventArgs.Count);
        }

        public void OnError(Object sender, UnhandledExceptionEventArgs eventArgs)
        {
            this.GetApplicationConnection()?.Fail(eventArgs.ExceptionObject as Exception);
        }

        internal void Dispose()
        {
            ((ICommunicationChannel)this.connection.Channel).RemoveListener(this);
        }
    }
}
