// The factories half of RegisterPanelConnection's delegate cache (IocExtensions.cs holds the registrations), written
// from the registrations and the services' callers, as 040's ZENBEZAPanelPlugin.Factories.cs is: the family's message
// factories (MessageFactoryProvider), the reply-rule sessions (ProtocolRuleSet), the batch timeouts, the panel controls (ControlResolver)
// and the key exchange's challenge.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;
using Ace;
using ZENBEZA.Config;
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
    /// Opens the reply-rule session of a panel model (PanelConnection's accept): the model's rule
    /// document (PanelModelData's RpcCheck definition, a family data file) read by ProtocolRuleSet,
    /// checked at the panel's protocol version.
    /// </summary>
    internal sealed class ProtocolSessionFactory : ISessionFactory
    {
        IProtocolSession ISessionFactory.OpenSession(string name, ProtocolVersion version)
        {
            using (var stream = new LoaderStream(name))
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true }))
            {
                return new ProtocolRuleSession(new ProtocolRuleSet(reader), version);
            }
        }
    }

    /// <summary>
    /// The rule set at one protocol version: a reply is accepted when the rules list it for the
    /// request with equal details; a request the rules don't know is not checked.
    /// </summary>
    internal sealed class ProtocolRuleSession : IProtocolSession
    {
        private readonly IMessageReader rules;
        private readonly ProtocolVersion version;

        internal ProtocolRuleSession(IMessageReader rules, ProtocolVersion version)
        {
            this.rules = rules;
            this.version = version;
        }

        MessageComparison IProtocolSession.Compare(IMessage request, IMessage response)
        {
            switch (rules.CompareMessages(request, response, version))
            {
                case MessageComparison.RightResponseNotMember:
                    return MessageComparison.Unexpected;
                case MessageComparison.NonEqualDetail:
                    return MessageComparison.Different;
                default:
                    return MessageComparison.Equal;
            }
        }

        IEnumerable<string> IProtocolSession.GetExpectedValues(IMessage request)
        {
            return rules.ListValues(request, version);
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
