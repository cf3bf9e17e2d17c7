// The factories half of RegisterPanelConnection's delegate cache (IocExtensions.cs holds the registrations), written
// from the registrations and the services' callers, as 040's ZENBEZAPanelPlugin.Factories.cs is: the family's message
// factories (MessageFactoryProvider), the reply-rule sessions, the batch timeouts, the panel controls (ControlResolver)
// and the key exchange's challenge.
using System;
using System.Security.Cryptography;
using Ace;
using ZENBEZA.Utilities;

namespace ZENBEZA.Panel.Connection
{
    public static partial class IocExtensions
    {
        private sealed partial class IocDelegateCache
        {
            internal IMessageFactoryProvider CreateMessageFactoryProvider(IServiceProvider serviceProvider) => new MessageFactoryProvider();

            internal ISessionFactory CreateSessionFactory() => new ProtocolSessionFactory();

            internal IMessageStatusReader CreateMessageStatusReader() => new BatchTimeoutReader();

            internal IControlFactory CreateControlFactory() => new ControlResolver();

            internal IPayloadProcessor CreatePayloadProcessor() => new ChallengeGenerator();
        }
    }

    /// <summary>
    /// Opens the reply-rule session of a panel model (PanelConnection's accept). The rules are read
    /// by ProtocolRuleSet from the model's definition by hidden element names, and neither the
    /// definition nor the rule set's session half is in the tree.
    /// </summary>
    internal sealed class ProtocolSessionFactory : ISessionFactory
    {
        IProtocolSession ISessionFactory.OpenSession(string name, ProtocolVersion version)
        {
            throw new NotSupportedException("The reply rules '" + name + "' are in no part of the tree.");
        }
    }

    /// <summary>
    /// The time a request may take inside a panel batch (MessageBatchResult): none beyond the
    /// batch's own.
    /// </summary>
    internal sealed class BatchTimeoutReader : IMessageStatusReader
    {
        int IMessageStatusReader.GetMessageStatus(IMessage message)
        {
            return 0;
        }
    }

    /// <summary>
    /// Fills the key exchange's challenge with random bytes.
    /// </summary>
    internal sealed class ChallengeGenerator : IPayloadProcessor
    {
        void IPayloadProcessor.ProcessPayload(byte[] payload)
        {
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(payload);
            }
        }
    }
}
