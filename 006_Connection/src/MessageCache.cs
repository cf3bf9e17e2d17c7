// Joined from EvteTix 014 (MessageCache.cs) into the BraleNix family.
using System;
using System.Collections.Generic;
using Ace;
using Ace.Ats;
using BraleNix.Panel.Connection;

/// <summary>
/// Keeps panel replies by message id and key so that standby requests can be answered from the
/// cache.
/// </summary>
internal sealed class MessageCache
{
    private readonly PanelConnection panel;
    private readonly Dictionary<string, IDictionary<string, IMessage>> cache = new Dictionary<string, IDictionary<string, IMessage>>(StringComparer.Ordinal);
    private readonly Action<Exception> failureHandler;
    private string lastId;
    private int count;

    internal MessageCache(PanelConnection panel, Action<Exception> failureHandler)
    {
        this.panel = panel;
        this.failureHandler = failureHandler;
    }

    internal int GetTimeout()
    {
        return 3000;
    }

    internal int GetWindow()
    {
        // The window grows by 10 per stored message, up to 2990 since count stops at 299.
        return count * 10;
    }

    internal static bool IsEmpty(MessageCache connect)
    {
        return connect == null || connect.cache.Count == 0;
    }

    internal void Store(IMessage message)
    {
        lock (cache)
        {
            int next = count + 1;
            // Count never goes above 299, so the window stays bounded.
            if (next < 300)
            {
                count = next;
            }

            foreach (IMessage m in AdvancedControlPanel.Split(message))
            {
                try
                {
                    MessageKeyCache keys = panel.GetResponseHandler();
                    var id = m.Info.Id;

                    // After a message that names a follow-up id, later parts that keys.IsFollowUp accepts
                    // are stored under that id until one does not match.
                    if (lastId != null)
                    {
                        if (keys.IsFollowUp(lastId, m))
                        {
                            id = lastId;
                        }
                        else
                        {
                            lastId = null;
                        }
                    }

                    IDictionary<string, IMessage> d;
                    if (!cache.TryGetValue(id, out d))
                    {
                        d = new Dictionary<string, IMessage>(StringComparer.Ordinal);
                        cache.Add(id, d);
                    }

                    string q = keys.GetFunctionKey(m);
                    if (q != null)
                    {
                        // Dictionary.Add throws on a duplicate key; the catch below reports it and
                        // the loop goes on with the next part.
                        d.Add(q, m);

                        string n = keys.GetFollowUpId(m);
                        if (n != null)
                        {
                            lastId = n;
                        }
                    }
                }
                catch (Exception exception)
                {
                    failureHandler(exception);
                }
            }
        }
    }

    internal IMessage Find(IMessage message)
    {
        string id = message.Info.Id;

        // Control messages are answered from cached "ControlStatus" and "Query" blocks instead of
        // the key lookup.
        if (id == "AtsControlMessage")
        {
            return Reply("ControlStatus", (int)message.GetProperty("FunctionQ", 0, typeof(int)));
        }
        else if (id == "AtsControlQMessage")
        {
            return Reply("Query", (int)message.GetProperty("FunctionQ", 0, typeof(int)));
        }

        MessageKeyCache keys = panel.GetResponseHandler();
        if (keys == null)
        {
            return null;
        }

        foreach (string m in keys.GetKeys(message))
        {
            IDictionary<string, IMessage> dict;
            IMessage s;
            if (cache.TryGetValue(m, out dict) && dict.TryGetValue(keys.GetFunctionKey(message), out s))
            {
                return s;
            }
        }
        return null;
    }

    private IMessage Reply(string code, int q)
    {
        IDictionary<string, IMessage> messages;
        if (!cache.TryGetValue(code, out messages))
        {
            return null;
        }

        int c;
        // Searches downward from q for the nearest cached block that starts at or below q.
        for (c = q; c >= 0; c--)
        {
            IMessage m;
            if (messages.TryGetValue(MessageKeyCache.FunctionKey(c), out m))
            {
                int i = (int)m.GetProperty("FunctionQ", 0, typeof(int));
                int n = i + m.Count - 1;
                // The nearest block ends before q, so q is not cached and the search stops.
                if (q > n)
                {
                    break;
                }

                // Property index is q - i + 1; for a block starting at 10, q = 12 reads index 3.
                var d = m.GetProperty("OpaqueData", q - i + 1, typeof(int));
                IMessage t = panel.CreateMessage("ControlResponse");
                t.SetProperty("ControlStatus", 0, d);
                return t;
            }
        }
        return null;
    }
}
