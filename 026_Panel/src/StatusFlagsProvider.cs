/*
 * Defines a status request for the panel request base: the message type, reply id, sequence
 * property and display name it reports, and how a reply becomes named boolean flags. ReadFlags
 * reads a state code and a mode code at index 1 and raises at most one flag from each. It also
 * copies one flag straight from a boolean property. CopyFlags, registered as the result-ready
 * callback, runs a further StatusRequest against the requested address and merges its flags into
 * the caller's dictionary.
 */
using System;
using System.Collections.Generic;

using Ace;

sealed class StatusFlagsProvider : PanelRequestBase
{
    internal StatusFlagsProvider()
    {
        AddResultReady(new ProgressCallback(CopyFlags));
    }

    internal override string GetSequenceProperty()
    {
        return StringResolver.ResolveString(-296950423);
    }

    internal override MessageKind GetMessageKind()
    {
        return MessageKind.Status;
    }

    internal override string GetMessageType()
    {
        return StringResolver.ResolveString(-296958625);
    }

    internal override string GetDisplayName()
    {
        return ResourceStrings.GetLocalizedText45();
    }

    internal override string GetReplyId()
    {
        return StringResolver.ResolveString(-296958811);
    }

    internal void CopyFlags(ref Dictionary<string, bool> flags, Action<int, string> progress, Action<Exception> failed)
    {
        foreach (KeyValuePair<string, bool> flag in new StatusRequest().Request(GetRequestedAddress(), GetConnection(), progress, failed))
        {
            // The indexer overwrites flags that are already present instead of throwing as Add
            // would.
            flags[flag.Key] = flag.Value;
        }
    }

    internal override Dictionary<string, bool> ReadFlags(IMessage message)
    {
        Dictionary<string, bool> flags = new Dictionary<string, bool>();

        // State codes 1 to 5 and 7 each map to their own flag. Code 6, or any other code, leaves
        // all six false; for example, state 3 sets only the third flag.
        int state = (int)message.GetProperty(StringResolver.ResolveString(-296958840), 1, typeof(int));
        flags.Add(StringResolver.ResolveString(-296958828), state == 1);
        flags.Add(StringResolver.ResolveString(-296958734), state == 2);
        flags.Add(StringResolver.ResolveString(-296958768), state == 3);
        flags.Add(StringResolver.ResolveString(-296958962), state == 4);
        flags.Add(StringResolver.ResolveString(-296958873), state == 5);
        flags.Add(StringResolver.ResolveString(-296958881), state == 7);

        // Mode codes 0 to 4 each map to one flag, so mode 5 or above leaves all five false.
        int mode = (int)message.GetProperty(StringResolver.ResolveString(-296958022), 1, typeof(int));
        flags.Add(StringResolver.ResolveString(-296958074), mode == 0);
        flags.Add(StringResolver.ResolveString(-296957975), mode == 1);
        flags.Add(StringResolver.ResolveString(-296958005), mode == 2);
        flags.Add(StringResolver.ResolveString(-296958165), mode == 3);
        flags.Add(StringResolver.ResolveString(-296958199), mode == 4);

        flags.Add(StringResolver.ResolveString(-296958103), (bool)message.GetProperty(StringResolver.ResolveString(-296958130), 1, typeof(bool)));
        return flags;
    }

    internal override void RegisterProperties()
    {
        // Maps each key to the message property it is read from. The second pair names the state
        // property read in ReadFlags, and the third ties the last flag added there to its boolean
        // source.
        propertyNames.Add(StringResolver.ResolveString(-296958117), StringResolver.ResolveString(-296950389));
        propertyNames.Add(StringResolver.ResolveString(-296958301), StringResolver.ResolveString(-296958840));
        propertyNames.Add(StringResolver.ResolveString(-296958103), StringResolver.ResolveString(-296958130));
    }
} // StatusFlagsProvider
