// Written from its callers (PanelConnection's reply check, ProtocolRuleSet, Messaging's ISessionFactory
// and IMessageReader): the protocol-rule session and its comparison result exist in no family.
using System.Collections.Generic;
using Ace;

/// <summary>
/// A protocol-rule session (ISessionFactory.OpenSession): checks a panel's reply against the
/// request it answers.
/// </summary>
internal interface IProtocolSession
{
    MessageComparison Compare(IMessage request, IMessage response);

    /// <summary>
    /// The reply message ids the rules accept for the request.
    /// </summary>
    IEnumerable<string> GetExpectedValues(IMessage request);
}

/// <summary>
/// Result of comparing two messages: the session's names (Different, Unexpected) and the rule
/// set's (the rest).
/// </summary>
internal enum MessageComparison
{
    Equal = 0,
    Different = 1,
    Unexpected = 2,
    LeftResponseUnknownMessage = 3,
    RightResponseNotMember = 4,
    NonEqualDetail = 5
}
