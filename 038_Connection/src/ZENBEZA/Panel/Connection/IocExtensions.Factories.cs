// The factories half of RegisterPanelConnection's delegate cache (IocExtensions.cs holds the registrations), written
// from the registrations and the services' callers, as 040's ZENBEZAPanelPlugin.Factories.cs is: the family's message
// factories (MessageFactoryProvider), the reply-rule sessions (ProtocolRuleSet), the batch timeouts, the panel controls (ControlResolver)
// the key exchange's challenge, and the synchronisation definitions and group values the record synchronizer reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Ace;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZalvaRel.IoC;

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

            internal IEntryLookup CreateEntryLookup() => new DefinitionLookup();

            internal INamedIndexLookup CreateNamedIndexLookup() => new GroupIndexLookup();

            internal IIndexedValues CreateIndexedValues(IServiceProvider serviceProvider) => new GroupValues(serviceProvider.Resolve<INamedIndexLookup>());
        }
    }

    /// <summary>
    /// The synchronisation definitions by file name (PanelModelData's definitions, family data
    /// files), each read once.
    /// </summary>
    internal sealed class DefinitionLookup : IEntryLookup
    {
        private readonly Dictionary<string, ConfigDocument> documents = new Dictionary<string, ConfigDocument>(StringComparer.OrdinalIgnoreCase);

        ConfigDocument IEntryLookup.FindEntry(string name)
        {
            lock (documents)
            {
                ConfigDocument document;
                if (!documents.TryGetValue(name, out document))
                {
                    using (var stream = new LoaderStream(name))
                    {
                        document = ConfigDocument.ReadFrom(stream);
                    }
                    documents.Add(name, document);
                }
                return document;
            }
        }
    }

    /// <summary>
    /// The synchronisation groups by the name of the property that carries a group's value in the
    /// panel's reply (the group's value-tree message): the groups of the synchronisation definition,
    /// which PanelModelData names alike for every model.
    /// </summary>
    internal sealed class GroupIndexLookup : INamedIndexLookup
    {
        private IDictionary<string, int> groups;

        IEnumerable<string> INamedIndexLookup.GetKeys()
        {
            return GetGroups().Keys;
        }

        bool INamedIndexLookup.TryGetIndex(string key, out int index)
        {
            return GetGroups().TryGetValue(key, out index);
        }

        private IDictionary<string, int> GetGroups()
        {
            if (groups == null)
            {
                ConfigDocument document;
                using (var stream = new LoaderStream("Synchronization.xml"))
                {
                    document = ConfigDocument.ReadFrom(stream);
                }
                var byName = new Dictionary<string, int>(StringComparer.Ordinal);
                foreach (ConfigGroup group in document.GetGroups())
                {
                    byName[group.GetTitle()] = group.GetIndex();
                }
                groups = byName;
            }
            return groups;
        }
    }

    /// <summary>
    /// The groups' values as the panel reported them (PanelPropertySync), kept by group index.
    /// </summary>
    internal sealed class GroupValues : IIndexedValues
    {
        private readonly INamedIndexLookup lookup;
        private readonly SortedDictionary<int, int> values = new SortedDictionary<int, int>();

        internal GroupValues(INamedIndexLookup lookup)
        {
            this.lookup = lookup;
        }

        int IIndexedValues.GetMinimum() => values.Count == 0 ? 0 : values.Keys.First();

        int IIndexedValues.GetMaximum() => values.Count == 0 ? 0 : values.Keys.Last();

        int IIndexedValues.GetCount() => values.Count;

        void IIndexedValues.SetValue(string name, int value)
        {
            int index;
            if (lookup.TryGetIndex(name, out index))
            {
                values[index] = value;
            }
        }

        bool IIndexedValues.TryGetValue(int index, out int value)
        {
            return values.TryGetValue(index, out value);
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
