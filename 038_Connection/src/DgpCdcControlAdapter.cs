/*
 * Implements door, lift, floor, RAS and sub-DGP control, plus state and version reads, against one
 * panel connection held by a PanelDeviceCache. A read builds a status message from a factory
 * resolved at construction and sends it to a DGP device through ExecuteWithRetry. It then either
 * turns the reply's boolean properties into a name-to-flag dictionary through one of five static
 * maps, or takes out a version string; any failure yields null. A command first calls
 * SendFloorSelection to get a session oid, sends a request carrying that oid, and releases the
 * session in a finally block. The connection is fetched from the cache again at each step, and no
 * field is written after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Ace;
using Ace.Ats;
using ZENBEZA.Config;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;
using ZalvaRel.IoC;

/// <summary>
/// Every IControlCDC member is implemented explicitly, so callers reach the reads and commands only
/// through the interface. SendFloorSelection and ReleaseSession are internal and can be called on
/// the concrete type.
/// </summary>
internal sealed class DgpCdcControlAdapter : IControlCDC, IPanelControl, IDisposable
{
    #region Constructors

    /// <summary>
    /// Used in place of the private constructor. It returns the adapter typed as IControlCDC, so
    /// the interface is the only view a caller gets of the read and command members.
    /// </summary>
    internal static IControlCDC Create(PanelDeviceCache deviceCache, int[] selectedIndices)
    {
        return new DgpCdcControlAdapter(deviceCache, selectedIndices);
    }

    /// <summary>
    /// The cache must already yield a connection when this runs, because the status factory is
    /// resolved from it here.
    /// </summary>
    private DgpCdcControlAdapter(PanelDeviceCache deviceCache, int[] selectedIndices)
    {
        this.deviceCache = deviceCache;
        // Resolved once through the connection's container and reused for every read. Command and
        // session messages are created by the connection itself instead.
        messageFactory = deviceCache.GetConnection().Resolve<IMessageFactoryProvider>().GetStatusFactory();
        // The same array reference is kept, not a copy, so later changes the caller makes to it
        // show up in every following SendFloorSelection.
        this.selectedIndices = selectedIndices;
    }

    #endregion

    #region Attributes

    /// <summary>
    /// Builds the request messages for ReadState, ReadStateForFloor and ReadVersion only.
    /// </summary>
    private readonly Ace.IMessageFactory messageFactory;

    /// <summary>
    /// The adapter's only route to the connection; it is asked for the connection each time instead
    /// of the connection being stored.
    /// </summary>
    private readonly PanelDeviceCache deviceCache;

    /// <summary>
    /// Flag numbers that SendFloorSelection sets to true after it has cleared flags 1 to 8.
    /// </summary>
    private readonly int[] selectedIndices;

    /// <summary>
    /// The five maps are static, built once when the type is initialised and shared by all
    /// instances. In each map, a key becomes a key of the dictionary ParseFlags returns, and the
    /// value names the boolean reply property read for it. The door map has 38 entries.
    /// </summary>
    private static Dictionary<string, string> doorStateMap = GetReadDoorStateResponseMap();

    /// <summary>
    /// Five entries, used by ReadRASState. Two of its property names also appear as values in the
    /// DGP map.
    /// </summary>
    private static Dictionary<string, string> rasStateMap = GetReadRASStateResponseMap();

    /// <summary>
    /// Eleven entries, shared by ReadDGPState and ReadCDCState.
    /// </summary>
    private static Dictionary<string, string> dgpStateMap = GetReadDGPStateResponseMap();

    /// <summary>
    /// Eight entries, used by ReadLiftState. Every property name it reads is also a value in the
    /// door map, under a different key.
    /// </summary>
    private static Dictionary<string, string> liftStateMap = GetReadLiftStateResponseMap();

    /// <summary>
    /// Two entries, used by ReadFloorState.
    /// </summary>
    private static Dictionary<string, string> floorStateMap = GetReadFloorStateResponseMap();

    #endregion

    #region Read methods

    /// <summary>
    /// Sends the same request, response and index names as ReadLiftState. Only the map differs, so
    /// the two return different key sets from the same kind of reply.
    /// </summary>
    Dictionary<string, bool> IControlCDC.ReadDoorState(int address, int index)
    {
        return ReadState(StringResolver.Lookup(1061051534), StringResolver.Lookup(1061051620), StringResolver.Lookup(1061051610), address, index, doorStateMap);
    }

    /// <summary>
    /// All four version reads send the same request and expect the same response id, so for one
    /// address they ask the panel the same thing. Null means no matching reply or any failure.
    /// </summary>
    string IControlCDC.ReadDoorVersion(int address)
    {
        return ReadVersion(StringResolver.Lookup(1061051599), StringResolver.Lookup(1061051684), address);
    }

    /// <summary>
    /// Passes the same index property name as the DGP and CDC reads, so ReadState also copies the
    /// index into a second property for it.
    /// </summary>
    Dictionary<string, bool> IControlCDC.ReadRASState(int address, int index)
    {
        return ReadState(StringResolver.Lookup(1061051677), StringResolver.Lookup(1061051764), StringResolver.Lookup(1061051755), address, index, rasStateMap);
    }

    string IControlCDC.ReadRASVersion(int address)
    {
        return ReadVersion(StringResolver.Lookup(1061051599), StringResolver.Lookup(1061051684), address);
    }

    /// <summary>
    /// Shares request, response, index name and map with ReadCDCState.
    /// </summary>
    Dictionary<string, bool> IControlCDC.ReadDGPState(int address, int index)
    {
        return ReadState(StringResolver.Lookup(1061051740), StringResolver.Lookup(1061051827), StringResolver.Lookup(1061051755), address, index, dgpStateMap);
    }

    string IControlCDC.ReadDGPVersion(int address)
    {
        return ReadVersion(StringResolver.Lookup(1061051599), StringResolver.Lookup(1061051684), address);
    }

    Dictionary<string, bool> IControlCDC.ReadLiftState(int address, int index)
    {
        return ReadState(StringResolver.Lookup(1061051534), StringResolver.Lookup(1061051620), StringResolver.Lookup(1061051610), address, index, liftStateMap);
    }

    /// <summary>
    /// floorIndex is written as the index, and actionId may go into two further properties, as
    /// ReadStateForFloor decides.
    /// </summary>
    Dictionary<string, bool> IControlCDC.ReadFloorState(int address, byte floorIndex, int actionId)
    {
        return ReadStateForFloor(StringResolver.Lookup(1061051818), StringResolver.Lookup(1061051776), StringResolver.Lookup(1061051877), address, floorIndex, actionId, floorStateMap);
    }

    /// <summary>
    /// Uses the DGP request, response and map with a fixed index of 16.
    /// </summary>
    Dictionary<string, bool> IControlCDC.ReadCDCState(int address, int index)
    {
        return ReadState(StringResolver.Lookup(1061051740), StringResolver.Lookup(1061051827), StringResolver.Lookup(1061051755), address, 16, dgpStateMap);
    }

    string IControlCDC.ReadCDCVersion(int address)
    {
        return ReadVersion(StringResolver.Lookup(1061051599), StringResolver.Lookup(1061051684), address);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Returns a flag dictionary when the reply id equals responseId. It returns null when the id
    /// differs, or when sending, retrying or parsing throws anything, so a caller cannot tell a
    /// timeout from a fault or a wrong reply. panelOid picks the DGP device object the message is
    /// sent to.
    /// </summary>
    private Dictionary<string, bool> ReadState(string requestName, string responseId, string indexProperty, int panelOid, int index, IDictionary<string, string> map)
    {
        // A new device object is created for every read and is not kept afterwards.
        AtsDgpDevice device = deviceCache.GetConnection().CreateDgpDeviceInternal(panelOid);
        var request = messageFactory.CreateMessage(requestName);
        // The caller's index goes into whichever property the caller named.
        request.SetProperty(indexProperty, 0, index);

        // The index is also written to a second property only when the caller passed this
        // particular lookup as the index name. RAS, DGP and CDC reads pass it; reads that pass
        // another name skip this step.
        if (indexProperty == StringResolver.Lookup(1061051755))
        {
            request.SetProperty(StringResolver.Lookup(1061051882), 0, index);
        }

        try
        {
            // This can block for several seconds when the device keeps answering with fault code
            // 21, because ExecuteWithRetry waits and resends on that code.
            var response = ExecuteWithRetry(device, request);

            // Any other reply id gives null rather than an exception.
            if (response.Info.Id == responseId)
            {
                // ParseFlags runs inside the try. A reply that lacks a mapped property, or holds
                // something else there, ends in a catch below and returns null.
                return ParseFlags(response, map);
            }

            return null;
        }
        catch (TimeoutException)
        {
            return null;
        }
        catch (AtsFaultException)
        {
            return null;
        }
        catch (Exception)
        {
            // The general catch comes last so the two specific catches above stay reachable. All
            // three return null, so the order does not change the result.
            return null;
        }
    }

    /// <summary>
    /// Same flow as ReadState, except the index is a byte floor number and an extra actionId can be
    /// placed into the request.
    /// </summary>
    private Dictionary<string, bool> ReadStateForFloor(string requestName, string responseId, string indexProperty, int panelOid, byte floorIndex, int actionId, IDictionary<string, string> map)
    {
        AtsDgpDevice device = deviceCache.GetConnection().CreateDgpDeviceInternal(panelOid);
        IMessage request = messageFactory.CreateMessage(requestName);
        // floorIndex is written before any of the actionId checks below.
        request.SetProperty(indexProperty, 0, floorIndex);

        // With the special index name, floorIndex is mirrored into the second property as in
        // ReadState, and actionId is not sent at all.
        if (indexProperty == StringResolver.Lookup(1061051755))
        {
            request.SetProperty(StringResolver.Lookup(1061051882), 0, floorIndex);
        }
        else
        {
            // Otherwise, actionId is written into each of the two properties only when the request
            // reports a status other than Null for it. A property reporting Null is left as it is.
            if (request.GetPropertyStatus(StringResolver.Lookup(1061051882), 0) != Ace.PropertyStatus.Null)
            {
                request.SetProperty(StringResolver.Lookup(1061051882), 0, actionId);
            }

            // This check is independent of the first, so both properties, one or neither may
            // receive actionId. Example: if only this one reports a non-Null status, the request
            // carries floorIndex under indexProperty and actionId here.
            if (request.GetPropertyStatus(StringResolver.Lookup(1061051755), 0) != Ace.PropertyStatus.Null)
            {
                request.SetProperty(StringResolver.Lookup(1061051755), 0, actionId);
            }
        }

        try
        {
            // From here on, reply handling matches ReadState: a matching id is parsed with the
            // floor map, and everything else gives null.
            var response = ExecuteWithRetry(device, request);

            if (response.Info.Id == responseId)
            {
                return ParseFlags(response, map);
            }

            return null;
        }
        catch (TimeoutException)
        {
            return null;
        }
        catch (AtsFaultException)
        {
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The request has no properties set beyond what the factory supplies, so the only thing that
    /// varies between calls is the target device.
    /// </summary>
    private string ReadVersion(string requestName, string responseId, int panelOid)
    {
        AtsDgpDevice device = deviceCache.GetConnection().CreateDgpDeviceInternal(panelOid);
        // No index is set, unlike the state reads.
        var request = messageFactory.CreateMessage(requestName);

        try
        {
            var response = ExecuteWithRetry(device, request);

            if (response.Info.Id == responseId)
            {
                // ParseVersion runs inside the try, so a reply without a readable version property
                // returns null rather than throwing.
                return ParseVersion(response);
            }

            return null;
        }
        catch (TimeoutException)
        {
            return null;
        }
        catch (AtsFaultException)
        {
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Builds a new dictionary with exactly the map's keys and reads the reply once per entry.
    /// Example: with the five-entry RAS map, the result has five keys, each true or false as the
    /// reply carries it.
    /// </summary>
    private Dictionary<string, bool> ParseFlags(IMessage response, IDictionary<string, string> map)
    {
        var flags = new Dictionary<string, bool>();

        // Enumeration order follows the map, so two calls with the same map produce dictionaries
        // with the same keys.
        foreach (var key in map.Keys)
        {
            string propertyName = map[key];
            bool value = (bool)response.GetProperty(propertyName, 0, typeof(bool));
            // Add cannot meet a duplicate here, because the keys come straight from one
            // dictionary's key set.
            flags.Add(key, value);
        }

        return flags;
    }

    /// <summary>
    /// Reads element 0 of a single string property. Any exception raised here is turned into null
    /// by ReadVersion's catch blocks.
    /// </summary>
    private string ParseVersion(IMessage response)
    {
        return (string)response.GetProperty(StringResolver.Lookup(1061051869), 0, typeof(string));
    }

    /// <summary>
    /// Sends the request synchronously and retries only an AtsFaultException with code 21, waiting
    /// one second between tries. Any other exception type, or any other fault code, leaves at once.
    /// Example: code 21 on sends 1 to 3 and success on send 4 gives four sends and about three
    /// seconds of waiting.
    /// </summary>
    private IMessage ExecuteWithRetry(AtsDgpDevice device, IMessage request)
    {
        // Counts sends made so far and is checked only when a fault arrives.
        var attempts = 0;
        IMessage response;

        while (true)
        {
            try
            {
                // Counted before the send, so a fault on the sixth send sees attempts 6 and is
                // rethrown. That caps the loop at six sends and five one-second waits.
                attempts++;
                response = deviceCache.GetConnection().ExecuteDgpMessage(device, request);
            }
            catch (AtsFaultException fault)
            {
                // Code 21 with attempts 1 to 5 falls through to the wait. Every other combination
                // rethrows the original fault with a bare throw, which keeps its stack trace.
                if (fault.Code != 21 || attempts > 5)
                {
                    throw;
                }

                // This blocks the calling thread; nothing here yields or can be cancelled.
                Thread.Sleep(1000);
                continue;
            }
            // Reached only after a send returns without throwing.
            break;
        }
        return response;
    }

    /// <summary>
    /// Opens a control session. It sends a selection message that states each of flags 1 to 8, and
    /// returns the session oid from the reply; each command puts that oid in its request and later
    /// releases it. Unlike the reads, this throws on a wrong reply instead of returning null.
    /// </summary>
    internal int SendFloorSelection(ZENBEZA.Utilities.ClassID classId)
    {
        // Starts empty. Only CDC, CCTV and DGP pick a message name, and CCTV and DGP share one.
        string messageName = string.Empty;

        if (classId == ZENBEZA.Utilities.ClassID.CDC)
        {
            messageName = StringResolver.Lookup(1061054488);
        }
        else if (classId == ZENBEZA.Utilities.ClassID.CCTV || classId == ZENBEZA.Utilities.ClassID.DGP)
        {
            messageName = StringResolver.Lookup(1061054580);
        }

        // Created through the connection rather than through the status factory the reads use.
        IMessage request = deviceCache.GetConnection().CreateMessage(messageName);

        // All eight flags are first set to false, so the request states every one of them, not
        // only the selected ones.
        for (int index = 1; index <= 8; index++)
        {
            request.SetProperty(string.Format(StringResolver.Lookup(1061054574), index), 0, false);
        }

        foreach (int index in selectedIndices)
        {
            // Example: selectedIndices {2, 5} leaves flags 1, 3, 4, 6, 7 and 8 false and sets 2
            // and 5 true. An empty array sends all eight as false, and a repeated number sets the
            // same flag true twice. A null array throws here.
            request.SetProperty(string.Format(StringResolver.Lookup(1061054574), index), 0, true);
        }

        PanelConnection connection = deviceCache.GetConnection();
        // Begin and End are called back to back, so this waits for the reply on the calling
        // thread.
        IMessage response = connection.EndReceiveMessage(connection.BeginSendMessage(request, null));

        // A reply with any id other than the expected one raises InvalidOperationException with a
        // localised message. Inside a command, that exception is absorbed like any other.
        if (!StringResolver.Lookup(1061049247).Equals(response.Info.Id))
        {
            throw new InvalidOperationException(ZENBEZA.Config.CultureResources.GetString(StringResolver.Lookup(1061049358)));
        }

        // The oid comes back as a short and widens to int for the return.
        return (short)response.GetProperty(StringResolver.Lookup(1061054559), 0, typeof(short));
    }

    /// <summary>
    /// Ends the session whose oid SendFloorSelection returned. The reply is awaited but not
    /// checked.
    /// </summary>
    internal void ReleaseSession(int oid)
    {
        IMessage request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054530));
        // The oid goes into the same property name every command uses for it.
        request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);

        IAsyncResult asyncResult = null;

        try
        {
            asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
        }
        catch (Exception ex)
        {
            // Send and receive failures are wrapped with different messages, and the original is
            // kept as the inner exception, so the failing stage can be told apart. Every command
            // calls this inside a catch that discards the exception.
            throw new Exception(StringResolver.Lookup(1061054634), ex);
        }

        try
        {
            // Waits for the panel's reply before returning, so the release has completed, or
            // failed, by the time a command returns.
            deviceCache.GetConnection().EndReceiveMessage(asyncResult);
        }
        catch (Exception ex)
        {
            throw new Exception(StringResolver.Lookup(1061054693), ex);
        }
    }

    /// <summary>
    /// Built once through the static field initialiser. A duplicate key would make Add throw during
    /// type initialisation, and every later use of the type would then fail.
    /// </summary>
    private static Dictionary<string, string> GetReadDoorStateResponseMap()
    {
        return new Dictionary<string, string>
        {
            { StringResolver.Lookup(1061052508), StringResolver.Lookup(1061052488) },
            { StringResolver.Lookup(1061052601), StringResolver.Lookup(1061052565) },
            { StringResolver.Lookup(1061052550), StringResolver.Lookup(1061052669) },
            { StringResolver.Lookup(1061052652), StringResolver.Lookup(1061052636) },
            { StringResolver.Lookup(1061052609), StringResolver.Lookup(1061052735) },
            { StringResolver.Lookup(1061052715), StringResolver.Lookup(1061052697) },
            { StringResolver.Lookup(1061052684), StringResolver.Lookup(1061052796) },
            { StringResolver.Lookup(1061052776), StringResolver.Lookup(1061052740) },
            { StringResolver.Lookup(1061052853), StringResolver.Lookup(1061052845) },
            { StringResolver.Lookup(1061052826), StringResolver.Lookup(1061052913) },
            { StringResolver.Lookup(1061052909), StringResolver.Lookup(1061052888) },
            { StringResolver.Lookup(1061052872), StringResolver.Lookup(1061052967) },
            { StringResolver.Lookup(1061052970), StringResolver.Lookup(1061052928) },
            { StringResolver.Lookup(1061053051), StringResolver.Lookup(1061053009) },
            { StringResolver.Lookup(1061053004), StringResolver.Lookup(1061053090) },
            { StringResolver.Lookup(1061053085), StringResolver.Lookup(1061053171) },
            { StringResolver.Lookup(1061053166), StringResolver.Lookup(1061053124) },
            { StringResolver.Lookup(1061053247), StringResolver.Lookup(1061053205) },
            { StringResolver.Lookup(1061053184), StringResolver.Lookup(1061053286) },
            { StringResolver.Lookup(1061053264), StringResolver.Lookup(1061053365) },
            { StringResolver.Lookup(1061053358), StringResolver.Lookup(1061053315) },
            { StringResolver.Lookup(1061053438), StringResolver.Lookup(1061053395) },
            { StringResolver.Lookup(1061053390), StringResolver.Lookup(1061053475) },
            { StringResolver.Lookup(1061053470), StringResolver.Lookup(1061053555) },
            { StringResolver.Lookup(1061053550), StringResolver.Lookup(1061053507) },
            { StringResolver.Lookup(1061053630), StringResolver.Lookup(1061053587) },
            { StringResolver.Lookup(1061053582), StringResolver.Lookup(1061053665) },
            { StringResolver.Lookup(1061053658), StringResolver.Lookup(1061053757) },
            { StringResolver.Lookup(1061053718), StringResolver.Lookup(1061053705) },
            { StringResolver.Lookup(1061053794), StringResolver.Lookup(1061053765) },
            { StringResolver.Lookup(1061053886), StringResolver.Lookup(1061053841) },
            { StringResolver.Lookup(1061053834), StringResolver.Lookup(1061053933) },
            { StringResolver.Lookup(1061053894), StringResolver.Lookup(1061054013) },
            { StringResolver.Lookup(1061053994), StringResolver.Lookup(1061053953) },
            { StringResolver.Lookup(1061054078), StringResolver.Lookup(1061054035) },
            { StringResolver.Lookup(1061054016), StringResolver.Lookup(1061054125) },
            { StringResolver.Lookup(1061054086), StringResolver.Lookup(1061054179) },
            { StringResolver.Lookup(1061054172), StringResolver.Lookup(1061054265) }
        };
    }

    /// <summary>
    /// Used only by ReadRASState.
    /// </summary>
    private static Dictionary<string, string> GetReadRASStateResponseMap()
    {
        return new Dictionary<string, string>
        {
            { StringResolver.Lookup(1061052369), StringResolver.Lookup(1061052352) },
            { StringResolver.Lookup(1061052469), StringResolver.Lookup(1061051928) },
            { StringResolver.Lookup(1061052451), StringResolver.Lookup(1061052398) },
            { StringResolver.Lookup(1061052434), StringResolver.Lookup(1061052431) },
            { StringResolver.Lookup(1061052528), StringResolver.Lookup(1061052524) }
        };
    }

    /// <summary>
    /// Used by both ReadDGPState and ReadCDCState.
    /// </summary>
    private static Dictionary<string, string> GetReadDGPStateResponseMap()
    {
        return new Dictionary<string, string>
        {
            { StringResolver.Lookup(1061051842), StringResolver.Lookup(1061051964) },
            { StringResolver.Lookup(1061051951), StringResolver.Lookup(1061051928) },
            { StringResolver.Lookup(1061051914), StringResolver.Lookup(1061052014) },
            { StringResolver.Lookup(1061051995), StringResolver.Lookup(1061052088) },
            { StringResolver.Lookup(1061052062), StringResolver.Lookup(1061052147) },
            { StringResolver.Lookup(1061052129), StringResolver.Lookup(1061052098) },
            { StringResolver.Lookup(1061052220), StringResolver.Lookup(1061052178) },
            { StringResolver.Lookup(1061052161), StringResolver.Lookup(1061052256) },
            { StringResolver.Lookup(1061052248), StringResolver.Lookup(1061052351) },
            { StringResolver.Lookup(1061052335), StringResolver.Lookup(1061052293) },
            { StringResolver.Lookup(1061052404), StringResolver.Lookup(1061052398) }
        };
    }

    /// <summary>
    /// Keys differ from the door map, but the property names it reads are taken from it.
    /// </summary>
    private static Dictionary<string, string> GetReadLiftStateResponseMap()
    {
        return new Dictionary<string, string>
        {
            { StringResolver.Lookup(1061054226), StringResolver.Lookup(1061052488) },
            { StringResolver.Lookup(1061054222), StringResolver.Lookup(1061052845) },
            { StringResolver.Lookup(1061054310), StringResolver.Lookup(1061052928) },
            { StringResolver.Lookup(1061054300), StringResolver.Lookup(1061053009) },
            { StringResolver.Lookup(1061054386), StringResolver.Lookup(1061053090) },
            { StringResolver.Lookup(1061054376), StringResolver.Lookup(1061053171) },
            { StringResolver.Lookup(1061054350), StringResolver.Lookup(1061053124) },
            { StringResolver.Lookup(1061054436), StringResolver.Lookup(1061053205) }
        };
    }

    /// <summary>
    /// The smallest map; a floor reply is expected to carry just these two flags.
    /// </summary>
    private static Dictionary<string, string> GetReadFloorStateResponseMap()
    {
        return new Dictionary<string, string>
        {
            { StringResolver.Lookup(1061054426), StringResolver.Lookup(1061054517) },
            { StringResolver.Lookup(1061054520), StringResolver.Lookup(1061054485) }
        };
    }

    #endregion

    #region Door commands

    /// <summary>
    /// Pattern shared by every command below. Reserve a session, send one request carrying the
    /// session id and the target, and wait for the reply. Then release the session in finally.
    /// Every exception is absorbed. Open and Lock return false when one occurs; the other commands
    /// return true whether or not the panel acted.
    /// Only a failure to reach this code would show up to a caller.
    /// </summary>
    bool IControlCDC.Open(short address)
    {
        // oid starts at 0 so the finally block has a value even when SendFloorSelection throws. In
        // that case ReleaseSession is sent with oid 0, and its failure is ignored.
        int oid = 0;
        try
        {
            // The session must exist before the command, because its oid is written into the
            // request.
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054768));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            // The short address goes in this property, with 0 in the next one. The extended
            // commands swap this layout, as OpenExtended shows.
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, 0);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                // Wrapping records whether the send or the receive failed. Either wrapped
                // exception lands in the outer catch, which turns it into false here.
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                // The reply is awaited but not examined, so a refusal from the panel does not
                // change the result.
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { return false; }
        finally
        {
            // The release runs after success and after failure alike. A failing release is
            // discarded, so it cannot change the return value.
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    /// <summary>
    /// Shares its request name with TimeOpenExtended. The address sits in the plain address
    /// property and the byte delay in a timing property, and nothing is written to the property
    /// Open sets to 0.
    /// </summary>
    bool IControlCDC.TimeOpen(short address, byte delay)
    {
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054751));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            // delay is a byte, so the value sent lies between 0 and 255.
            request.SetProperty(StringResolver.Lookup(1061054837), 0, delay);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.Lock(short address)
    {
        // Mirrors Open apart from the request name, including the false result on failure.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054822));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, 0);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { return false; }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.Unlock(short address)
    {
        // Mirrors Lock with another request name, but its empty catch lets a failure fall through
        // to true.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054801));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, 0);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.OpenExtended(short address, short delay)
    {
        // Uses Open's request name with the extended layout: 0 in the address property, delay
        // where Open writes 0, and the address in one more property.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054768));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            // This 0 replaces the address that Open sends here; the target travels in the last
            // property set below.
            request.SetProperty(StringResolver.Lookup(1061045196), 0, 0);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054794), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.TimeOpenExtended(short address, byte delay, short group)
    {
        // Like OpenExtended but with TimeOpen's request name. group goes where OpenExtended puts
        // delay, and the byte delay goes in the timing property that TimeOpen uses.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054751));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, 0);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, group);
            request.SetProperty(StringResolver.Lookup(1061054794), 0, address);
            request.SetProperty(StringResolver.Lookup(1061054837), 0, delay);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.LockExtended(short address, short delay)
    {
        // Extended layout as in OpenExtended, with Lock's request name. Unlike Lock, it returns
        // true after a failure.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054822));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, 0);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054794), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.UnlockExtended(short address, short delay)
    {
        // Extended layout as in OpenExtended, with Unlock's request name.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054801));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, 0);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054794), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.DoorDisableExtended(short address, short delay)
    {
        // Extended layout with DoorDisable's request name. LiftDisableExtended builds an identical
        // request.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054909));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, 0);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054794), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.DoorEnableExtended(short address, short delay)
    {
        // Extended layout with DoorEnable's request name. LiftEnableExtended builds an identical
        // request.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054869));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, 0);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054794), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    #endregion

    #region RAS and sub DGP commands

    bool IControlCDC.IsolateRas(short address, short delay)
    {
        // Opens the session through the DGP branch of SendFloorSelection, which shares its message
        // name with CCTV. The request then carries the ClassID values RAS and DGP, plus delay and
        // address.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.DGP);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054862));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            // The enum value is passed to SetProperty as it is, not cast to a number first.
            request.SetProperty(StringResolver.Lookup(1061054948), 0, ZENBEZA.Utilities.ClassID.RAS);
            request.SetProperty(StringResolver.Lookup(1061054934), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054919), 0, ZENBEZA.Utilities.ClassID.DGP);
            request.SetProperty(StringResolver.Lookup(1061055030), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.UnisolateRas(short address, short delay)
    {
        // Same fields as IsolateRas under a different request name.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.DGP);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061055012));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061054948), 0, ZENBEZA.Utilities.ClassID.RAS);
            request.SetProperty(StringResolver.Lookup(1061054934), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054919), 0, ZENBEZA.Utilities.ClassID.DGP);
            request.SetProperty(StringResolver.Lookup(1061055030), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.ResetScKeyRas(short address, short delay)
    {
        // Same fields as IsolateRas under a third request name.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.DGP);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061055000));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061054948), 0, ZENBEZA.Utilities.ClassID.RAS);
            request.SetProperty(StringResolver.Lookup(1061054934), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054919), 0, ZENBEZA.Utilities.ClassID.DGP);
            request.SetProperty(StringResolver.Lookup(1061055030), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.IsolateSubDGP(short address, short delay)
    {
        // Uses IsolateRas's request name but opens the session through the CCTV branch. CCTV
        // replaces DGP in the second class property, while the first still holds RAS.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CCTV);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054862));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061054948), 0, ZENBEZA.Utilities.ClassID.RAS);
            request.SetProperty(StringResolver.Lookup(1061054934), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054919), 0, ZENBEZA.Utilities.ClassID.CCTV);
            request.SetProperty(StringResolver.Lookup(1061055030), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.UnisolateSubDGP(short address, short delay)
    {
        // Sub-DGP form of UnisolateRas; it differs only in the CCTV class value and the branch
        // that opens the session.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CCTV);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061055012));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061054948), 0, ZENBEZA.Utilities.ClassID.RAS);
            request.SetProperty(StringResolver.Lookup(1061054934), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054919), 0, ZENBEZA.Utilities.ClassID.CCTV);
            request.SetProperty(StringResolver.Lookup(1061055030), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.ResetScKeyDGP(short address, short delay)
    {
        // Sub-DGP form of ResetScKeyRas, with the same CCTV substitution.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CCTV);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061055000));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061054948), 0, ZENBEZA.Utilities.ClassID.RAS);
            request.SetProperty(StringResolver.Lookup(1061054934), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054919), 0, ZENBEZA.Utilities.ClassID.CCTV);
            request.SetProperty(StringResolver.Lookup(1061055030), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    #endregion

    #region Door and lift enable/disable

    bool IControlCDC.DoorDisable(short address)
    {
        // Same layout as Open under another request name. LiftDisable sends an identical request.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054909));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, 0);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.DoorEnable(short address)
    {
        // Same layout as Open under another request name. LiftEnable sends an identical request.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054869));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, 0);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.LiftDisableExtended(short address, short delay)
    {
        // Builds the same request as DoorDisableExtended, request name included.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054909));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, 0);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054794), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.LiftEnableExtended(short address, short delay)
    {
        // Builds the same request as DoorEnableExtended, request name included.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054869));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, 0);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, delay);
            request.SetProperty(StringResolver.Lookup(1061054794), 0, address);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.LiftDisable(short address)
    {
        // Builds the same request as DoorDisable.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054909));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, 0);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.LiftEnable(short address)
    {
        // Builds the same request as DoorEnable.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061054869));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            request.SetProperty(StringResolver.Lookup(1061054763), 0, 0);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    #endregion

    #region Floor commands

    bool IControlCDC.FloorAccess(short address, byte code, byte floor)
    {
        // The byte floor and code fill two properties next to the address, and no delay is sent.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061055097));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            // The floor value is written as given; nothing here checks its range.
            request.SetProperty(StringResolver.Lookup(1061055057), 0, floor);
            request.SetProperty(StringResolver.Lookup(1061055044), 0, code);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.FloorAccessExtended(short address, byte code, byte floor)
    {
        // Builds the same request as FloorAccess, under the same request name, so the two calls
        // reach the panel in the same form.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061055097));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            request.SetProperty(StringResolver.Lookup(1061055057), 0, floor);
            request.SetProperty(StringResolver.Lookup(1061055044), 0, code);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.FloorSecure(short address, byte code, byte floor)
    {
        // FloorAccess layout under a different request name.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061055158));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            request.SetProperty(StringResolver.Lookup(1061055057), 0, floor);
            request.SetProperty(StringResolver.Lookup(1061055044), 0, code);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    bool IControlCDC.FloorSecureExtended(short address, byte code, byte floor)
    {
        // Builds the same request as FloorSecure.
        int oid = 0;
        try
        {
            oid = SendFloorSelection(ZENBEZA.Utilities.ClassID.CDC);

            // Send request
            var request = deviceCache.GetConnection().CreateMessage(StringResolver.Lookup(1061055158));
            request.SetProperty(StringResolver.Lookup(1061054650), 0, oid);
            request.SetProperty(StringResolver.Lookup(1061045196), 0, address);
            request.SetProperty(StringResolver.Lookup(1061055057), 0, floor);
            request.SetProperty(StringResolver.Lookup(1061055044), 0, code);
            IAsyncResult asyncResult = null;

            try
            {
                asyncResult = deviceCache.GetConnection().BeginSendMessage(request, null);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054634), ex);
            }

            try
            {
                deviceCache.GetConnection().EndReceiveMessage(asyncResult);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.Lookup(1061054693), ex);
            }
        }
        catch (Exception) { }
        finally
        {
            try { ReleaseSession(oid); }
            catch (Exception) { }
        }

        return true;
    }

    #endregion

    /// <summary>
    /// Nothing is released here. The adapter does not dispose the cache or its connection, and each
    /// command closes its own session in its finally block.
    /// </summary>
    void IDisposable.Dispose()
    {
    }
}
