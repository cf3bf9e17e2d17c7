/*
 * Small contracts for a session that exposes a port and timeout and runs asynchronously, a factory
 * building such a session from a record sequence, a text source, and a message filter tested
 * against a loader context.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Ace;
using SYTELOR.Panel.Connection.Log.Message;
using ZalvaRel.Configuration;

internal interface IPanelSession
{
    int GetPort();
    int GetTimeout();
    Task RunAsync();
}
internal interface ISessionFactory
{
    IPanelSession CreateSession(RecordSequence reader);
}
internal interface ILabelProvider
{
    string GetText();
}
internal interface IMessageFilter
{
    bool IsMatch(ILoaderContext context, IMessage message);
}
