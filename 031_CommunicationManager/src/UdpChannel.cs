/*
 * Lets callers subscribe to a channel's disposal without locks. AddClosed and RemoveClosed change
 * a shared delegate field with compare-and-swap retries, and Dispose runs the registered handlers
 * on the thread pool after the base disposal.
 */
using Ace.Communication;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;

internal sealed class UdpChannel : UdpCommunicationChannel
{ 
    private EventHandler m_onDispose;

    protected override void Dispose(bool bDisposing)
    {
        base.Dispose(bDisposing);

        // The handler list is copied first, so later changes don't alter this notification.
        var proc = m_onDispose;

        if (proc != null)
            ThreadPool.QueueUserWorkItem((st) => { proc(this, new EventArgs()); });
    }

    internal void AddClosed(EventHandler proc)
    {
        EventHandler m_toInst = m_onDispose, toCmp;

        do
        {
            toCmp = m_toInst;
            EventHandler toNew = (EventHandler)Delegate.Combine(toCmp, proc);
            // The swap succeeds only if no other thread changed the field; otherwise the loop
            // retries with the newer value.
            m_toInst = Interlocked.CompareExchange(ref m_onDispose, toNew, toCmp);
        }
        while (m_toInst != toCmp);
    }

    internal void RemoveClosed(EventHandler proc)
    {
        EventHandler m_toInst = m_onDispose, toCmp;

        do
        {
            toCmp = m_toInst;
            // Removing a handler that was never added leaves the list unchanged.
            EventHandler toNew = (EventHandler)Delegate.Remove(toCmp, proc);
            m_toInst = Interlocked.CompareExchange(ref m_onDispose, toNew, toCmp);
        }
        while (m_toInst != toCmp);
    }
}
