/*
 * Wraps a loaded plugin instance together with its type, communication type, probe family,
 * identifier and context. It acts as a service provider by forwarding requests to the instance
 * when the instance implements IServiceProvider, and returns null otherwise. ToString and Close
 * also act on the wrapped instance.
 */
using System;
using UdPluginApi;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;

namespace RalroLin.Api
{
    public sealed class PluginData : IServiceProvider
    {
        /// <summary>
        /// Not exposed directly; it is reached only through GetService, ToString and Close.
        /// </summary>
        private readonly object instance;
        private readonly Guid type;
        private readonly UdCommunicationType communicationType;
        private readonly Guid probeFamily;
        private readonly int identifier;
        private readonly string context;

        public PluginData(object instance, Guid type, UdCommunicationType communicationType, Guid probeFamily, int identifier, string context)
        {
            this.instance = instance;
            this.type = type;
            this.identifier = identifier;
            this.context = context;
            this.communicationType = communicationType;
            this.probeFamily = probeFamily;
        }

        public Guid PluginType => type;
        public int PluginIdentifier => identifier;
        public string PluginContext => context;
        public UdCommunicationType CommunicationType => communicationType;
        public Guid ProbeFamily => probeFamily;

        public override string ToString()
        {
            // Resolves IUdPluginInfo through this object's own GetService and uses its display
            // name.
            if (!ServiceProviderExtensions.TryResolve(this, out IUdPluginInfo displayInformation))
            {
                // Fallback is the runtime type name of the wrapped instance.
                return instance.GetType().ToString();
            }
            return displayInformation.GetDisplayName();
        }

        public void Close()
        {
            // No-op for instances that are not disposable, and the reference is kept after
            // disposal.
            if (this.instance is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            // Forwarding means that a plugin exposes services only if its instance is itself an
            // IServiceProvider.
            if (instance is IServiceProvider provider)
            {
                return provider.GetService(serviceType);
            }
            return null;
        }
    }
}
