/*
 * Reads device state and version from a panel connection and sends door, lift, floor and adapter
 * commands through the IControlCDC interface. Reads go through ReadState or ReadVersion. These
 * acquire a device and send one request through ExecuteWithRetry. A reply with the expected id
 * becomes a flag map, built from one of the static property tables, or a string. Any other reply,
 * or any caught failure, gives null. Commands run in a fixed order: SelectFloors opens a session
 * and returns a controller id, the command message carries that id, and ReleaseSession in a
 * finally block closes the session whether the command worked or not. Each instance holds its own
 * message factory, the panel status and the door number array, and shares the five static property
 * tables.
 */
using Ace;
using Ace.Ats;
using BraleNix.Config;
using BraleNix.Panel.Connection;
using BraleNix.Utilities;
using BraleNix.Utilities.common;
using System;
using System.Collections.Generic;
using System.Threading;
using UdPluginApi.Controls;

internal sealed partial class CdcController : IControlCDC, IPanelControl
{
    /// <summary>
    /// Stores the panel status and door numbers, then builds a request under the same message name
    /// that every version read sends. The messageFactory field initializer has already run when
    /// this body executes, so it is ready here. doorNumbers is kept by reference, so later changes
    /// to the caller's array change which flags SelectFloors sets true.
    /// </summary>
    private CdcController(PanelStatusSync panelStatus, int[] doorNumbers)
    {
        this.panelStatus = panelStatus;
        this.doorNumbers = doorNumbers;
        this.versionRequest = this.messageFactory.CreateMessage(StringTable.aeq(-305070523));
    }

    /// <summary>
    /// Door state read: it sends the -305070488 request, expects reply -305070450, and writes
    /// number only into the -305084902 property. Because that key is not the -305070355 key,
    /// ReadState writes no second copy of the number. The 38-entry door table decides which flags
    /// come back.
    /// </summary>
    Dictionary<string, bool> IControlCDC.ReadDoorState(int device, int number)
    {
        return this.ReadState(StringTable.aeq(-305070488), StringTable.aeq(-305070450), StringTable.aeq(-305084902), device, number, doorStateProperties);
    }

    /// <summary>
    /// Every version read in this class sends the same request and expects the same reply id,
    /// whatever the device kind. The returned string therefore depends only on the device number.
    /// </summary>
    string IControlCDC.ReadDoorVersion(int device)
    {
        return this.ReadVersion(StringTable.aeq(-305070523), StringTable.aeq(-305070444), device);
    }

    /// <summary>
    /// RAS state read. Its number property is the -305070355 key, which ReadState also copies into
    /// the -305070230 property, so number travels in both. Result keys come from the five-entry RAS
    /// table.
    /// </summary>
    Dictionary<string, bool> IControlCDC.ReadRASState(int device, int number)
    {
        return this.ReadState(StringTable.aeq(-305070401), StringTable.aeq(-305070396), StringTable.aeq(-305070355), device, number, rasStateProperties);
    }

    /// <summary>
    /// Same request, reply id and device lookup as the other version reads.
    /// </summary>
    string IControlCDC.ReadRASVersion(int device)
    {
        return this.ReadVersion(StringTable.aeq(-305070523), StringTable.aeq(-305070444), device);
    }

    /// <summary>
    /// Controller state read using the 11-entry controller table. It shares the doubled number
    /// property with the RAS read but has its own request and reply ids; ReadCDCState sends this
    /// same request.
    /// </summary>
    Dictionary<string, bool> IControlCDC.ReadDGPState(int device, int number)
    {
        return this.ReadState(StringTable.aeq(-305070340), StringTable.aeq(-305070331), StringTable.aeq(-305070355), device, number, controllerStateProperties);
    }

    /// <summary>
    /// Same request, reply id and device lookup as the other version reads.
    /// </summary>
    string IControlCDC.ReadDGPVersion(int device)
    {
        return this.ReadVersion(StringTable.aeq(-305070523), StringTable.aeq(-305070444), device);
    }

    /// <summary>
    /// Uses the same request and reply ids as ReadDoorState and differs only in its table. Each of
    /// the eight lift keys maps to a reply property that the door table also reads, so the result
    /// is some of the door flags under other key names.
    /// </summary>
    Dictionary<string, bool> IControlCDC.ReadLiftState(int device, int number)
    {
        return this.ReadState(StringTable.aeq(-305070488), StringTable.aeq(-305070450), StringTable.aeq(-305084902), device, number, liftStateProperties);
    }

    /// <summary>
    /// Floor state read through the byte overload of ReadState. floor goes into the -305070249
    /// property, subNumber fills the two companion properties, and the two-entry floor table shapes
    /// the result.
    /// </summary>
    Dictionary<string, bool> IControlCDC.ReadFloorState(int device, byte floor, int subNumber)
    {
        return this.ReadState(StringTable.aeq(-305070294), StringTable.aeq(-305070288), StringTable.aeq(-305070249), device, floor, subNumber, floorStateProperties);
    }

    /// <summary>
    /// Builds one request, runs it through ExecuteWithRetry and converts the reply with the given
    /// table. Returns null when the reply id differs from replyId, or when any exception comes out
    /// of the send or the conversion, so callers cannot tell a timeout from a fault or a malformed
    /// reply. AcquireDgpDevice and CreateMessage run before the try, so their exceptions reach the
    /// caller instead of becoming null.
    /// </summary>
    private Dictionary<string, bool> ReadState(string requestId, string replyId, string numberProperty, int deviceNumber, int number, IDictionary<string, string> properties)
    {
        AtsDgpDevice device = this.panelStatus.PanelConnection.AcquireDgpDevice(deviceNumber);
        Ace.IMessage request = this.messageFactory.CreateMessage(requestId);
        request.SetProperty(numberProperty, 0, number);
        // For the RAS, DGP and CDC reads the number is also written to the -305070230 property.
        // For example, ReadDGPState(device, 4) sends 4 in both properties, while door and lift
        // reads set only numberProperty.
        if (numberProperty == StringTable.aeq(-305070355))
        {
            request.SetProperty(StringTable.aeq(-305070230), 0, number);
        }
        Dictionary<string, bool> result;
        try
        {
            Ace.IMessage reply = this.ExecuteWithRetry(device, request);
            // A reply of another kind is not parsed, since its properties need not match the
            // table, and the read yields null.
            if (reply.Info.Id != replyId)
            {
                result = null;
            }
            else
            {
                result = this.ToStateMap(reply, properties);
            }
        }
        catch (TimeoutException)
        {
            // Timeouts, faults left over after the retries in ExecuteWithRetry, and any other
            // exception all end as null here. That includes a failed cast inside ToStateMap.
            result = null;
        }
        catch (AtsFaultException)
        {
            result = null;
        }
        catch (Exception)
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Floor variant with the same flow as the int overload. Here number is a byte, and subNumber
    /// supplies the companion properties.
    /// </summary>
    private Dictionary<string, bool> ReadState(string requestId, string replyId, string numberProperty, int deviceNumber, byte number, int subNumber, IDictionary<string, string> properties)
    {
        AtsDgpDevice device = this.panelStatus.PanelConnection.AcquireDgpDevice(deviceNumber);
        Ace.IMessage request = this.messageFactory.CreateMessage(requestId);
        request.SetProperty(numberProperty, 0, number);
        // Not taken for the floor read, whose number property is the -305070249 key, so the else
        // branch fills both companions.
        if (numberProperty == StringTable.aeq(-305070355))
        {
            request.SetProperty(StringTable.aeq(-305070230), 0, number);
        }
        else
        {
            // Each companion is written only if the new request does not already report it as Set,
            // so a value already present stays. Example: floor 3 with subNumber 1 gives the number
            // property 3 and both companions 1.
            if (request.GetPropertyStatus(StringTable.aeq(-305070230), 0) != PropertyStatus.Set)
            {
                request.SetProperty(StringTable.aeq(-305070230), 0, subNumber);
            }
            if (request.GetPropertyStatus(StringTable.aeq(-305070355), 0) != PropertyStatus.Set)
            {
                request.SetProperty(StringTable.aeq(-305070355), 0, subNumber);
            }
        }
        Dictionary<string, bool> result;
        try
        {
            // Same retry, reply-id check and null-on-failure rules as the int overload.
            Ace.IMessage reply = this.ExecuteWithRetry(device, request);
            if (reply.Info.Id != replyId)
            {
                result = null;
            }
            else
            {
                result = this.ToStateMap(reply, properties);
            }
        }
        catch (TimeoutException)
        {
            result = null;
        }
        catch (AtsFaultException)
        {
            result = null;
        }
        catch (Exception)
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Sends a request with no properties set and reads one string from a reply whose id equals
    /// replyId. A different reply, or any exception during the send or the read, gives null. Device
    /// acquisition and message creation sit outside the try, so their errors propagate to the
    /// caller.
    /// </summary>
    private string ReadVersion(string requestId, string replyId, int deviceNumber)
    {
        AtsDgpDevice device = this.panelStatus.PanelConnection.AcquireDgpDevice(deviceNumber);
        Ace.IMessage request = this.messageFactory.CreateMessage(requestId);
        string result;
        try
        {
            Ace.IMessage reply = this.ExecuteWithRetry(device, request);
            if (reply.Info.Id != replyId)
            {
                result = null;
            }
            else
            {
                // GetVersion casts the property to string. A value of another type would throw
                // here, and the handlers below turn that into null.
                result = this.GetVersion(reply);
            }
        }
        catch (TimeoutException)
        {
            result = null;
        }
        catch (AtsFaultException)
        {
            result = null;
        }
        catch (Exception)
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Builds a new map whose keys are the table's keys. Each value is the reply's boolean
    /// property, at index 0, named by the table's value. A table of n entries gives a map of n
    /// entries. If GetProperty hands back null or a non-boolean for any listed name, the unboxing
    /// cast throws, and the calling ReadState returns null for the whole read rather than a partial
    /// map.
    /// </summary>
    private Dictionary<string, bool> ToStateMap(Ace.IMessage reply, IDictionary<string, string> properties)
    {
        Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
        foreach (string key in properties.Keys)
        {
            string propertyName = properties[key];
            bool value = (bool)reply.GetProperty(propertyName, 0, typeof(bool));
            // Add cannot hit a duplicate here, because the keys are drawn from a Dictionary's own
            // key set.
            dictionary.Add(key, value);
        }
        return dictionary;
    }

    private string GetVersion(Ace.IMessage reply)
    {
        // The version is the string property at index 0 under one fixed key. A null value comes
        // back as null, since a cast to string allows it.
        return (string)reply.GetProperty(StringTable.aeq(-305070209), 0, typeof(string));
    }

    /// <summary>
    /// Sends the request to the given device and returns the first reply that arrives without an
    /// exception. Only an AtsFaultException with code 21 is retried, with a one-second sleep on the
    /// calling thread between tries. The worst case is therefore six sends and about five seconds
    /// of blocking. Any other exception, or code 21 on the sixth attempt, leaves through throw with
    /// its stack trace kept. The same request object is sent again on each try.
    /// </summary>
    private Ace.IMessage ExecuteWithRetry(AtsDgpDevice device, Ace.IMessage request)
    {
        Ace.IMessage message;
        for (int attempt = 1; ; attempt++)
        {
            try
            {
                // A send that returns falls through to the break below with message assigned. A
                // throw is the only other way out of the loop.
                message = this.panelStatus.PanelConnection.ExecuteDgpMessage(device, request);
            }
            catch (AtsFaultException ex)
            {
                // The check runs before attempt is incremented, so attempt = 1..5 retry and
                // attempt = 6 rethrows.
                if (ex.Code == 21 && attempt <= 5)
                {
                    // Blocks the caller: five sleeps of 1000 ms add up to 5000 ms before the final
                    // rethrow.
                    Thread.Sleep(1000);
                    continue;
                }
                throw;
            }
            break;
        }
        return message;
    }

    /// <summary>
    /// Maps each result key to the reply property it is read from. It has 11 entries and is used by
    /// ReadDGPState and ReadCDCState. Keys must be unique: Dictionary.Add throws on a repeat, which
    /// would fail static initialization and make the type unusable.
    /// </summary>
    private static Dictionary<string, string> CreateControllerStateProperties()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add(StringTable.aeq(-305070222), StringTable.aeq(-305070180));
        dictionary.Add(StringTable.aeq(-305070191), StringTable.aeq(-305070152));
        dictionary.Add(StringTable.aeq(-305070134), StringTable.aeq(-305070098));
        dictionary.Add(StringTable.aeq(-305070083), StringTable.aeq(-305072104));
        dictionary.Add(StringTable.aeq(-305072066), StringTable.aeq(-305072059));
        dictionary.Add(StringTable.aeq(-305072045), StringTable.aeq(-305072014));
        dictionary.Add(StringTable.aeq(-305071972), StringTable.aeq(-305071966));
        dictionary.Add(StringTable.aeq(-305071949), StringTable.aeq(-305071920));
        dictionary.Add(StringTable.aeq(-305071880), StringTable.aeq(-305071871));
        dictionary.Add(StringTable.aeq(-305071855), StringTable.aeq(-305071817));
        dictionary.Add(StringTable.aeq(-305071804), StringTable.aeq(-305071762));
        return dictionary;
    }

    /// <summary>
    /// Five entries for ReadRASState. Two of its reply properties, -305070152 and -305071762, are
    /// also read by the controller table under other keys.
    /// </summary>
    private static Dictionary<string, string> CreateRasStateProperties()
    {
        return new Dictionary<string, string>
        {
            {
                StringTable.aeq(-305071773),
                StringTable.aeq(-305071760)
            },
            {
                StringTable.aeq(-305071737),
                StringTable.aeq(-305070152)
            },
            {
                StringTable.aeq(-305071723),
                StringTable.aeq(-305071762)
            },
            {
                StringTable.aeq(-305071710),
                StringTable.aeq(-305071695)
            },
            {
                StringTable.aeq(-305071680),
                StringTable.aeq(-305071636)
            }
        };
    }

    /// <summary>
    /// 38 entries for ReadDoorState, each key paired with a distinct reply property name, eight of
    /// which the lift table reuses. The collection initializer calls Add, so a repeated key would
    /// throw when the static fields are first initialized.
    /// </summary>
    private static Dictionary<string, string> CreateDoorStateProperties()
    {
        return new Dictionary<string, string>
        {
            {
                StringTable.aeq(-305071620),
                StringTable.aeq(-305071608)
            },
            {
                StringTable.aeq(-305071589),
                StringTable.aeq(-305071577)
            },
            {
                StringTable.aeq(-305071562),
                StringTable.aeq(-305071521)
            },
            {
                StringTable.aeq(-305071508),
                StringTable.aeq(-305071492)
            },
            {
                StringTable.aeq(-305071501),
                StringTable.aeq(-305071487)
            },
            {
                StringTable.aeq(-305071443),
                StringTable.aeq(-305071429)
            },
            {
                StringTable.aeq(-305071412),
                StringTable.aeq(-305071396)
            },
            {
                StringTable.aeq(-305071384),
                StringTable.aeq(-305071372)
            },
            {
                StringTable.aeq(-305071353),
                StringTable.aeq(-305071313)
            },
            {
                StringTable.aeq(-305071302),
                StringTable.aeq(-305071293)
            },
            {
                StringTable.aeq(-305071249),
                StringTable.aeq(-305071240)
            },
            {
                StringTable.aeq(-305071224),
                StringTable.aeq(-305071207)
            },
            {
                StringTable.aeq(-305071190),
                StringTable.aeq(-305071184)
            },
            {
                StringTable.aeq(-305071139),
                StringTable.aeq(-305071133)
            },
            {
                StringTable.aeq(-305073140),
                StringTable.aeq(-305073134)
            },
            {
                StringTable.aeq(-305073089),
                StringTable.aeq(-305073083)
            },
            {
                StringTable.aeq(-305073042),
                StringTable.aeq(-305073036)
            },
            {
                StringTable.aeq(-305073023),
                StringTable.aeq(-305072985)
            },
            {
                StringTable.aeq(-305072976),
                StringTable.aeq(-305072938)
            },
            {
                StringTable.aeq(-305072928),
                StringTable.aeq(-305072889)
            },
            {
                StringTable.aeq(-305072850),
                StringTable.aeq(-305072843)
            },
            {
                StringTable.aeq(-305072802),
                StringTable.aeq(-305072795)
            },
            {
                StringTable.aeq(-305072754),
                StringTable.aeq(-305072747)
            },
            {
                StringTable.aeq(-305072706),
                StringTable.aeq(-305072699)
            },
            {
                StringTable.aeq(-305072658),
                StringTable.aeq(-305072651)
            },
            {
                StringTable.aeq(-305072610),
                StringTable.aeq(-305072603)
            },
            {
                StringTable.aeq(-305072562),
                StringTable.aeq(-305072557)
            },
            {
                StringTable.aeq(-305072518),
                StringTable.aeq(-305072481)
            },
            {
                StringTable.aeq(-305072474),
                StringTable.aeq(-305072437)
            },
            {
                StringTable.aeq(-305072430),
                StringTable.aeq(-305072393)
            },
            {
                StringTable.aeq(-305072354),
                StringTable.aeq(-305072349)
            },
            {
                StringTable.aeq(-305072310),
                StringTable.aeq(-305072273)
            },
            {
                StringTable.aeq(-305072266),
                StringTable.aeq(-305072225)
            },
            {
                StringTable.aeq(-305072214),
                StringTable.aeq(-305072205)
            },
            {
                StringTable.aeq(-305072162),
                StringTable.aeq(-305072155)
            },
            {
                StringTable.aeq(-305072144),
                StringTable.aeq(-305074129)
            },
            {
                StringTable.aeq(-305074122),
                StringTable.aeq(-305074091)
            },
            {
                StringTable.aeq(-305074052),
                StringTable.aeq(-305074021)
            }
        };
    }

    /// <summary>
    /// Eight entries for ReadLiftState. Every reply property named here is also a value in the door
    /// table, so the lift map is a renamed subset of a door reading of the same request.
    /// </summary>
    private static Dictionary<string, string> CreateLiftStateProperties()
    {
        return new Dictionary<string, string>
        {
            {
                StringTable.aeq(-305074014),
                StringTable.aeq(-305071608)
            },
            {
                StringTable.aeq(-305073970),
                StringTable.aeq(-305071313)
            },
            {
                StringTable.aeq(-305073962),
                StringTable.aeq(-305071184)
            },
            {
                StringTable.aeq(-305073924),
                StringTable.aeq(-305071133)
            },
            {
                StringTable.aeq(-305073918),
                StringTable.aeq(-305073134)
            },
            {
                StringTable.aeq(-305073880),
                StringTable.aeq(-305073083)
            },
            {
                StringTable.aeq(-305073842),
                StringTable.aeq(-305073036)
            },
            {
                StringTable.aeq(-305073836),
                StringTable.aeq(-305072985)
            }
        };
    }

    /// <summary>
    /// Two entries for ReadFloorState, read from the floor request's reply.
    /// </summary>
    private static Dictionary<string, string> CreateFloorStateProperties()
    {
        return new Dictionary<string, string>
        {
            {
                StringTable.aeq(-305073798),
                StringTable.aeq(-305073785)
            },
            {
                StringTable.aeq(-305073768),
                StringTable.aeq(-305073753)
            }
        };
    }

    /// <summary>
    /// Factory over the private constructor that returns the IControlCDC view of the new instance.
    /// panelStatus must be non-null, because every read and command dereferences it.
    /// </summary>
    internal static IControlCDC Create(PanelStatusSync panelStatus, int[] doorNumbers)
    {
        return new CdcController(panelStatus, doorNumbers);
    }

    /// <summary>
    /// Opens a session for the given device class and returns its controller id. Every command must
    /// put that id in its message and later pass it to ReleaseSession. E3SA_SD_DRIVER uses one
    /// select message, and SMART_TERMINAL and SMART_READER share another; both carry the same door
    /// flags. A reply with an unexpected id throws InvalidOperationException with a localized text,
    /// and transport exceptions propagate unchanged.
    /// </summary>
    internal int SelectFloors(ClassID classId)
    {
        string messageName = string.Empty;
        if (classId == ClassID.E3SA_SD_DRIVER)
        {
            messageName = StringTable.aeq(-305073736);
        }
        else if (classId == ClassID.SMART_TERMINAL || classId == ClassID.SMART_READER)
        {
            messageName = StringTable.aeq(-305073724);
        }
        Ace.IMessage request = this.panelStatus.PanelConnection.CreateMessage(messageName);
        // Clears indexed flags 1 to 8 first, so only doors listed in doorNumbers end up true.
        // Example: doorNumbers {2, 5} gives flags 2 and 5 true and the other six false. A number
        // outside 1..8 adds a flag under its own index, which this loop never cleared.
        for (int i = 1; i <= 8; i++)
        {
            request.SetProperty(string.Format(StringTable.aeq(-305073682), i), 0, false);
        }
        foreach (int doorNumber in this.doorNumbers)
        {
            // Each door number is formatted into the same property pattern as the clearing loop,
            // so a listed number overwrites its cleared flag.
            request.SetProperty(string.Format(StringTable.aeq(-305073682), doorNumber), 0, true);
        }
        PanelConnection connection = this.panelStatus.PanelConnection;
        // Begin followed at once by End waits on this thread for the reply, so SelectFloors is a
        // blocking round trip.
        Ace.IMessage reply = connection.EndSendRequest(connection.BeginSendRequest(request, null));
        // The reply id is compared against one fixed expected id. Any other reply stops the
        // command before a session id is read.
        if (!StringTable.aeq(-305083525).Equals(reply.Info.Id))
        {
            throw new InvalidOperationException(CultureResources.GetString(StringTable.aeq(-305085436)));
        }
        // The reply property is unboxed as short, so it must be stored as exactly that type; the
        // value is then widened to int for the caller.
        return (short)reply.GetProperty(StringTable.aeq(-305073695), 0, typeof(short));
    }

    /// <summary>
    /// Closes the session that SelectFloors opened for controllerID. Failures are wrapped in plain
    /// Exception objects with two different fixed messages, one for starting the send and one for
    /// completing it, and the cause kept as InnerException, so a caller can tell which stage
    /// failed. The reply itself is not examined.
    /// </summary>
    internal void ReleaseSession(int controllerID)
    {
        Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073678));
        message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
        // Declared outside the first try so the second try can complete the request the first one
        // started.
        IAsyncResult asyncResult = null;
        try
        {
            asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
        }
        catch (Exception innerException)
        {
            // Failure to start the send; the session may still be open on the panel.
            throw new Exception(StringTable.aeq(-305073622), innerException);
        }
        try
        {
            this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
        }
        catch (Exception innerException)
        {
            // Failure while waiting for or receiving the reply to the release request.
            throw new Exception(StringTable.aeq(-305073577), innerException);
        }
    }

    /// <summary>
    /// Opens a session for the E3SA_SD_DRIVER class and sends the open message for door, with the
    /// -305073491 property set to 0. Returns true once a reply arrives without an exception; the
    /// reply's content is not checked. Every failure, including one from SelectFloors, becomes
    /// false. The door, lift and floor commands below follow this same sequence and differ only in
    /// message name and properties.
    /// </summary>
    bool IControlCDC.Open(short door)
    {
        // Starts at 0 because the finally block reads it. If SelectFloors throws, ReleaseSession
        // is called with 0.
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            // The controller id set next ties this command to the session just opened, so
            // SelectFloors has to come first.
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073536));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            // In the single-door layout, door goes in the -305080295 property and -305073491 is 0.
            // The Extended variants reverse this: 0 in -305080295, writeTo in -305073491, and door
            // in -305073398.
            message.SetProperty(StringTable.aeq(-305080295), 0, door);
            message.SetProperty(StringTable.aeq(-305073491), 0, 0);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                // Thrown inside the outer try, so this wrapper only reaches the catch below and
                // becomes false.
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            // Reached only when both the send and its completion returned normally.
            result = true;
        }
        catch (Exception)
        {
            // The wrapped messages and their inner exceptions are discarded here, so callers see
            // only false.
            result = false;
        }
        finally
        {
            try
            {
                // Runs after success and failure alike. Its own exceptions are swallowed, so they
                // cannot replace the result or escape the interface method.
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Same sequence as Open, with its own message name and time written to the -305073465
    /// property. time is a byte, so it ranges from 0 to 255.
    /// </summary>
    bool IControlCDC.TimeOpen(short door, byte time)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073503));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, door);
            message.SetProperty(StringTable.aeq(-305073465), 0, time);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            // As in Open, true means only that the request completed without an exception.
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Same session and result handling as Open, sending the lock message in the single-door layout
    /// (door, then 0).
    /// </summary>
    bool IControlCDC.Lock(short door)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073450));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, door);
            message.SetProperty(StringTable.aeq(-305073491), 0, 0);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Same session and result handling as Open, sending the unlock message in the single-door
    /// layout.
    /// </summary>
    bool IControlCDC.Unlock(short door)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073437));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, door);
            message.SetProperty(StringTable.aeq(-305073491), 0, 0);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Sends Open's message name in the extended layout: -305080295 fixed at 0, writeTo in
    /// -305073491, and door in -305073398. Session handling and the true/false rule are unchanged.
    /// </summary>
    bool IControlCDC.OpenExtended(short door, short writeTo)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073536));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, 0);
            message.SetProperty(StringTable.aeq(-305073491), 0, writeTo);
            message.SetProperty(StringTable.aeq(-305073398), 0, door);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Extended layout of TimeOpen under the same message name. Adds time in -305073465 after door
    /// has gone in -305073398.
    /// </summary>
    bool IControlCDC.TimeOpenExtended(short door, byte time, short writeTo)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073503));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, 0);
            message.SetProperty(StringTable.aeq(-305073491), 0, writeTo);
            message.SetProperty(StringTable.aeq(-305073398), 0, door);
            message.SetProperty(StringTable.aeq(-305073465), 0, time);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Lock message in the extended layout. Same session handling as Open.
    /// </summary>
    bool IControlCDC.LockExtended(short door, short writeTo)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073450));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, 0);
            message.SetProperty(StringTable.aeq(-305073491), 0, writeTo);
            message.SetProperty(StringTable.aeq(-305073398), 0, door);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Unlock message in the extended layout. Same session handling as Open.
    /// </summary>
    bool IControlCDC.UnlockExtended(short door, short writeTo)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073437));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, 0);
            message.SetProperty(StringTable.aeq(-305073491), 0, writeTo);
            message.SetProperty(StringTable.aeq(-305073398), 0, door);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Disable message in the extended layout. LiftDisableExtended sends the same name and layout.
    /// </summary>
    bool IControlCDC.DoorDisableExtended(short door, short writeTo)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073377));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, 0);
            message.SetProperty(StringTable.aeq(-305073491), 0, writeTo);
            message.SetProperty(StringTable.aeq(-305073398), 0, door);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Enable message in the extended layout. LiftEnableExtended sends the same name and layout.
    /// </summary>
    bool IControlCDC.DoorEnableExtended(short door, short writeTo)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073369));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, 0);
            message.SetProperty(StringTable.aeq(-305073491), 0, writeTo);
            message.SetProperty(StringTable.aeq(-305073398), 0, door);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Selects with SMART_READER rather than E3SA_SD_DRIVER, then names the target by two
    /// class/number pairs: ADAPTER_RAS with adapter, and SMART_READER with controller. Session and
    /// result handling match Open.
    /// </summary>
    bool IControlCDC.IsolateRas(short controller, short adapter)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.SMART_READER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073330));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            // The class ids go in as ClassID values, while adapter and controller go in as shorts.
            // The order of the four SetProperty calls has no effect on which property holds which
            // value.
            message.SetProperty(StringTable.aeq(-305073324), 0, ClassID.ADAPTER_RAS);
            message.SetProperty(StringTable.aeq(-305073306), 0, adapter);
            message.SetProperty(StringTable.aeq(-305073287), 0, ClassID.SMART_READER);
            message.SetProperty(StringTable.aeq(-305073274), 0, controller);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Same properties as IsolateRas under a different message name, which UnisolateSubDGP also
    /// sends.
    /// </summary>
    bool IControlCDC.UnisolateRas(short controller, short adapter)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.SMART_READER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073260));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305073324), 0, ClassID.ADAPTER_RAS);
            message.SetProperty(StringTable.aeq(-305073306), 0, adapter);
            message.SetProperty(StringTable.aeq(-305073287), 0, ClassID.SMART_READER);
            message.SetProperty(StringTable.aeq(-305073274), 0, controller);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Same properties as IsolateRas under the message name that ResetScKeyDGP also sends.
    /// </summary>
    bool IControlCDC.ResetScKeyRas(short controller, short adapter)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.SMART_READER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073224));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305073324), 0, ClassID.ADAPTER_RAS);
            message.SetProperty(StringTable.aeq(-305073306), 0, adapter);
            message.SetProperty(StringTable.aeq(-305073287), 0, ClassID.SMART_READER);
            message.SetProperty(StringTable.aeq(-305073274), 0, controller);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Sends IsolateRas's message, but selects with SMART_TERMINAL and names SMART_TERMINAL as the
    /// controller class. The adapter class stays ADAPTER_RAS.
    /// </summary>
    bool IControlCDC.IsolateSubDGP(short controller, short adapter)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.SMART_TERMINAL);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073330));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305073324), 0, ClassID.ADAPTER_RAS);
            message.SetProperty(StringTable.aeq(-305073306), 0, adapter);
            message.SetProperty(StringTable.aeq(-305073287), 0, ClassID.SMART_TERMINAL);
            message.SetProperty(StringTable.aeq(-305073274), 0, controller);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Unisolate message with the SMART_TERMINAL class in both the select and the controller
    /// property.
    /// </summary>
    bool IControlCDC.UnisolateSubDGP(short controller, short adapter)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.SMART_TERMINAL);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073260));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305073324), 0, ClassID.ADAPTER_RAS);
            message.SetProperty(StringTable.aeq(-305073306), 0, adapter);
            message.SetProperty(StringTable.aeq(-305073287), 0, ClassID.SMART_TERMINAL);
            message.SetProperty(StringTable.aeq(-305073274), 0, controller);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Key reset message with the SMART_TERMINAL class in both the select and the controller
    /// property, and ADAPTER_RAS as the adapter class.
    /// </summary>
    bool IControlCDC.ResetScKeyDGP(short controller, short adapter)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.SMART_TERMINAL);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073224));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305073324), 0, ClassID.ADAPTER_RAS);
            message.SetProperty(StringTable.aeq(-305073306), 0, adapter);
            message.SetProperty(StringTable.aeq(-305073287), 0, ClassID.SMART_TERMINAL);
            message.SetProperty(StringTable.aeq(-305073274), 0, controller);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Single-door layout of the disable message that DoorDisableExtended, LiftDisable and
    /// LiftDisableExtended also send.
    /// </summary>
    bool IControlCDC.DoorDisable(short door)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073377));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, door);
            message.SetProperty(StringTable.aeq(-305073491), 0, 0);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Single-door layout of the enable message that the lift enable methods also send.
    /// </summary>
    bool IControlCDC.DoorEnable(short door)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073369));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, door);
            message.SetProperty(StringTable.aeq(-305073491), 0, 0);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Sends exactly the message DoorDisableExtended builds, with lift where door would be; nothing
    /// in the message marks it as a lift.
    /// </summary>
    bool IControlCDC.LiftDisableExtended(short lift, short writeTo)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073377));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, 0);
            message.SetProperty(StringTable.aeq(-305073491), 0, writeTo);
            message.SetProperty(StringTable.aeq(-305073398), 0, lift);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Sends exactly the message DoorEnableExtended builds, with lift in the -305073398 property.
    /// </summary>
    bool IControlCDC.LiftEnableExtended(short lift, short writeTo)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073369));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, 0);
            message.SetProperty(StringTable.aeq(-305073491), 0, writeTo);
            message.SetProperty(StringTable.aeq(-305073398), 0, lift);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Single-door layout of the disable message, with lift in the -305080295 property and 0 in
    /// -305073491.
    /// </summary>
    bool IControlCDC.LiftDisable(short lift)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073377));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, lift);
            message.SetProperty(StringTable.aeq(-305073491), 0, 0);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Single-door layout of the enable message, with lift in the -305080295 property and 0 in
    /// -305073491.
    /// </summary>
    bool IControlCDC.LiftEnable(short lift)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073369));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, lift);
            message.SetProperty(StringTable.aeq(-305073491), 0, 0);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Floor access message with door in -305080295, pcsc in -305073181 and floor in -305073164,
    /// inside the usual session from SelectFloors.
    /// </summary>
    bool IControlCDC.FloorAccess(short door, byte floor, byte pcsc)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073189));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, door);
            message.SetProperty(StringTable.aeq(-305073181), 0, pcsc);
            message.SetProperty(StringTable.aeq(-305073164), 0, floor);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Builds exactly the same message as FloorAccess: same name and the same three properties,
    /// with no writeTo value.
    /// </summary>
    bool IControlCDC.FloorAccessExtended(short door, byte floor, byte pcsc)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305073189));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, door);
            message.SetProperty(StringTable.aeq(-305073181), 0, pcsc);
            message.SetProperty(StringTable.aeq(-305073164), 0, floor);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Floor secure message, with the property layout of FloorAccess under its own message name.
    /// </summary>
    bool IControlCDC.FloorSecure(short door, byte floor, byte pcsc)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305075194));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, door);
            message.SetProperty(StringTable.aeq(-305073181), 0, pcsc);
            message.SetProperty(StringTable.aeq(-305073164), 0, floor);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Builds exactly the same message as FloorSecure.
    /// </summary>
    bool IControlCDC.FloorSecureExtended(short door, byte floor, byte pcsc)
    {
        int controllerID = 0;
        bool result;
        try
        {
            controllerID = this.SelectFloors(ClassID.E3SA_SD_DRIVER);
            Ace.IMessage message = this.panelStatus.PanelConnection.CreateMessage(StringTable.aeq(-305075194));
            message.SetProperty(StringTable.aeq(-305073638), 0, controllerID);
            message.SetProperty(StringTable.aeq(-305080295), 0, door);
            message.SetProperty(StringTable.aeq(-305073181), 0, pcsc);
            message.SetProperty(StringTable.aeq(-305073164), 0, floor);
            IAsyncResult asyncResult = null;
            try
            {
                asyncResult = this.panelStatus.PanelConnection.BeginSendRequest(message, null);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073622), innerException);
            }
            try
            {
                this.panelStatus.PanelConnection.EndSendRequest(asyncResult);
            }
            catch (Exception innerException)
            {
                throw new Exception(StringTable.aeq(-305073577), innerException);
            }
            result = true;
        }
        catch (Exception)
        {
            result = false;
        }
        finally
        {
            try
            {
                this.ReleaseSession(controllerID);
            }
            catch (Exception)
            {
            }
        }
        return result;
    }

    /// <summary>
    /// Same request, reply ids and controller table as ReadDGPState, with 16 as the number, so the
    /// number property and its companion both carry 16.
    /// </summary>
    Dictionary<string, bool> IControlCDC.ReadCDCState(int device, int number)
    {
        return this.ReadState(StringTable.aeq(-305070340), StringTable.aeq(-305070331), StringTable.aeq(-305070355), device, 16, controllerStateProperties);
    }

    /// <summary>
    /// Same request, reply id and device lookup as the other version reads.
    /// </summary>
    string IControlCDC.ReadCDCVersion(int device)
    {
        return this.ReadVersion(StringTable.aeq(-305070523), StringTable.aeq(-305070444), device);
    }

    /// <summary>
    /// Built once in the constructor from the message name that the version reads send.
    /// </summary>
    private readonly Ace.IMessage versionRequest;

    /// <summary>
    /// Created per instance by its field initializer before the constructor body runs. The read
    /// paths use it, while commands create their messages through the panel connection.
    /// </summary>
    private readonly Ace.IMessageFactory messageFactory = MessageFactories.ahm();

    /// <summary>
    /// Source of PanelConnection, which is fetched again on every use rather than cached.
    /// </summary>
    private readonly PanelStatusSync panelStatus;

    /// <summary>
    /// Door numbers whose flags SelectFloors sets true in every select request.
    /// </summary>
    private readonly int[] doorNumbers;

    /// <summary>
    /// The static tables are built once when the type is initialized and are shared by every
    /// instance; ToStateMap only reads them.
    /// </summary>
    private static Dictionary<string, string> doorStateProperties = CdcController.CreateDoorStateProperties();

    /// <summary>
    /// Read by ReadRASState.
    /// </summary>
    private static Dictionary<string, string> rasStateProperties = CdcController.CreateRasStateProperties();

    /// <summary>
    /// Read by ReadDGPState and ReadCDCState.
    /// </summary>
    private static Dictionary<string, string> controllerStateProperties = CdcController.CreateControllerStateProperties();

    /// <summary>
    /// Read by ReadLiftState.
    /// </summary>
    private static Dictionary<string, string> liftStateProperties = CdcController.CreateLiftStateProperties();

    /// <summary>
    /// Read by ReadFloorState.
    /// </summary>
    private static Dictionary<string, string> floorStateProperties = CdcController.CreateFloorStateProperties();
}
