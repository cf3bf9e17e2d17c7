/*
 * Declares messaging contracts: attaching and detaching handlers, reading message status, creating
 * formatters by name, processing payloads, looking up message factories, opening versioned
 * sessions, and reading, writing and comparing message text per protocol version.
 */
using System;
using System.Collections.Generic;
using Ace;
using ZENBEZA.Utilities;

internal interface IHandlerRegistry
{
    Action AttachHandler(Action handler);
    Action DetachHandler(Action handler);
}

internal interface IMessageStatusReader
{
    int GetMessageStatus(IMessage message);
}

internal interface IFormatterFactory
{
    Func<int, string> CreateFormatter(string name);
}

internal interface IPayloadProcessor
{
    void ProcessPayload(byte[] payload);
}

/// <summary>
/// Of these three factories, ProbePanel builds its probe, status and ack messages only from
/// GetMessageFactory.
/// </summary>
internal interface IMessageFactoryProvider
{
    IMessageFactory GetMessageFactory();
    IMessageFactory GetNotifyFactory();
    IMessageFactory GetStatusFactory();
}

internal interface ISessionFactory
{
    IProtocolSession OpenSession(string name, ProtocolVersion version);
}

internal interface IMessageReader
{
    string ReadText(IMessage message, ProtocolVersion version);
    /// <summary>
    /// Writing reports success as a bool, while the read methods return their values directly.
    /// </summary>
    bool TryWriteText(string text, IMessage message, ProtocolVersion version);
    string ReadAlternateText(IMessage message, ProtocolVersion version);
    MessageComparison CompareMessages(IMessage first, IMessage second, ProtocolVersion version);
    IEnumerable<string> ListNames(IMessage message, ProtocolVersion version);
    IEnumerable<string> ListValues(IMessage message, ProtocolVersion version);
}

internal delegate void MessageHandler(IMessage message);
