/*
 * Keeps a client-side view of a connected panel. On connect it downloads the panel's hardware
 * message records into the 1-based array stuff, and it caches per-device enable bitmaps and names
 * as queries need them. Status events from HandleMessage turn into AtomicBool refresh flags.
 * RefreshStatus later clears those flags and sends one batch covering them. SelectDevice picks the
 * device whose uids are followed, and DeviceStatusChanged fetches entries for those uids when a
 * device's bitmap changes. The statuses and currentIds collections are each guarded by a lock on
 * themselves, and control objects are built through a static table that maps each interface type
 * to its factory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ace;
using BraleNix.Panel.Connection;
using BraleNix.Utilities;
using UdPluginApi.Controls;

internal sealed partial class PanelStatusSync : PanelStatusBase
{
   /// <summary>
   /// Per-device table of message and property names, built once from the panel's protocol version.
   /// TryGetValue fails for device types that are not listed, and callers then return early, skip
   /// the device or throw.
   /// </summary>
   readonly IDictionary<ATSDevices, DeviceProperties> messagesPerDevice;
   /// <summary>
   /// Filled by DownloadPanelDatabase: slot i holds the reply to GetMessage with id i. Slot 0 is
   /// filled too, but GetUidsForTypeOfControl searches from 1 and only consults slot 0 when nothing
   /// else matches.
   /// </summary>
   readonly IMessage[] stuff;
   /// <summary>
   /// Cache of enable bitmaps per device. DeviceStatus adds entries, and GetDeviceBits and
   /// RefreshStatus read them. Every access shown takes lock(statuses).
   /// </summary>
   readonly IDictionary<ATSDevices, BitArray> statuses = new Dictionary<ATSDevices, BitArray>();
   /// <summary>
   /// Name cache per device, keyed by the 1-based index passed to GetDeviceText. Each read response
   /// adds a whole run of names, and entries are never removed here.
   /// </summary>
   readonly IDictionary<ATSDevices, IDictionary<int, string>> names = new Dictionary<ATSDevices, IDictionary<int, string>>();
   /// <summary>
   /// Starts true so the first RefreshStatus requests the zone status set. SelectDevice and status
   /// events set it again, and RefreshStatus clears it with GetAndSet(false).
   /// </summary>
   readonly AtomicBool refreshZoneStatus = new AtomicBool(true);
   /// <summary>
   /// Starts true for the same reason as the zone flag, and follows the same set/clear cycle for
   /// the output status request.
   /// </summary>
   readonly AtomicBool refreshOutputStatus = new AtomicBool(true);
   /// <summary>
   /// Starts true like the two flags above. OnDisconnected does not clear this one, so it keeps its
   /// value across a disconnect.
   /// </summary>
   readonly AtomicBool refreshDeviceStatus = new AtomicBool(true);
   /// <summary>
   /// Starts false, so no name refresh happens until SelectDevice or a status event sets it.
   /// </summary>
   readonly AtomicBool refreshDeviceNames = new AtomicBool(false);
   /// <summary>
   /// Uids of the selected device. Each one is added with a null value, and access is guarded by
   /// lock(currentIds).
   /// </summary>
   readonly Dictionary<int, IMessage> currentIds = new Dictionary<int, IMessage>();
   /// <summary>
   /// The value -1 means that no device is selected. UpdateStatusEventCallback returns false while
   /// this field still holds it.
   /// </summary>
   ATSDevices currentDevice = (ATSDevices)(-1);

   internal PanelStatusSync(PanelConnection connection, IPanelStatusObserver observer, IDisposable connectionLogger)
      : base(connection, observer, connectionLogger)
   {
      // The count is read from a property of the GetMessageDefinitions message's factory. With a
      // count of 40, the array gets 41 slots, indexed 0 through 40.
      var numMessages = (int)connection.CreateMessage(MessageDefinitions.GetMessageDefinitions).
         Factory.GetProperty(MessageDefinitions.GetMessageDefinitions_NumHardwareMessages, 0, typeof(int));
      stuff = new IMessage[numMessages + 1]; // this allows 1-based indexing
      // The protocol version only changes the ReadMessage column of the panel and internal rows.
      messagesPerDevice = new DeviceTable(connection.Info.PanelVersion.Protocol);
   }

   /// <summary>
   /// Static, so it is built once and shared by every instance. CreateControl looks entries up by
   /// the exact generic type argument.
   /// </summary>
   static readonly IDictionary<Type, PanelControlFactory> controlTypes = InitializeControlConstructors();

   /// <summary>
   /// Only HW_DS_08_BA, HW_DS_17_OSB and HW_DS_20_MR choose a request name; any other value leaves
   /// requestName as string.Empty. The message is sent synchronously with device number 1, and the
   /// reply is wrapped in a MessageControl. UpdateBackupLocations runs both before and after the
   /// exchange.
   /// </summary>
   internal MessageControl CreateDeviceRequest(ATSDevices areaUid)
   {
      UpdateBackupLocations();
      var requestName = string.Empty;
      switch (areaUid)
      {
         case ATSDevices.HW_DS_08_BA:
            requestName = MessageDefinitions.GetSecureAreaNames;
            break;
         case ATSDevices.HW_DS_20_MR:
            requestName = MessageDefinitions.Get20AreaDetails;
            break;
         case ATSDevices.HW_DS_17_OSB:
            requestName = MessageDefinitions.GetOSBAreaNames;
            break;
      }

      // Here the variable named response holds the outgoing message, and request receives the
      // reply that ExecuteCommand returns.
      var response = this.PanelConnection.CreateMessage(requestName);
      response.SetProperty(MessageDefinitions.Get_X_DeviceName_DeviceNumber, 0, 1);
      var request = this.PanelConnection.ExecuteCommand(this.PanelConnection.BeginExecuteCommand(response, null));

      UpdateBackupLocations();
      return new MessageControl(request);
   }

   /// <summary>
   /// Sets all four refresh flags so the next refresh fetches everything, then replaces the tracked
   /// uid set. If uids contains a duplicate, Dictionary.Add throws; currentIds is then left partly
   /// filled and QueryDatabase is not called.
   /// </summary>
   internal void SelectDevice(int device, int[] uids)
   {
      lock (currentIds)
      {
         this.refreshZoneStatus.Value = true;
         this.refreshOutputStatus.Value = true;
         this.refreshDeviceStatus.Value = true;
         this.refreshDeviceNames.Value = true;

         currentIds.Clear();
         currentDevice = (ATSDevices)device;
         foreach (var uid in uids)
         {
            currentIds.Add(uid, null);
         }

         // Called while the currentIds lock is still held, so DeviceStatusChanged has to wait
         // until this whole selection, including the query, has finished.
         QueryDatabase();
      }
   }

   /// <summary>
   /// Goes through DeviceStatus, which sends a status request when the device is not cached yet.
   /// Returns null when the device gets no bitmap, for example when its row has no AltRequest. The
   /// copy keeps callers from changing the cached bits.
   /// </summary>
   internal BitArray GetDeviceBits(ATSDevices device)
   {
      BitArray states;
      if (!this.DeviceStatus(new[] { device }).TryGetValue(device, out states))
         return null;

      // make a defensive copy
      return new BitArray(states);
   }

   /// <summary>
   /// Returns null at each failed check: unknown device, no ReadMessage, no bitmap, index out of
   /// range, or disabled entry. Example: index 5 gives tableIndex 4, so bit 4 must be set. On a
   /// cache miss it sends ReadMessage starting at index and caches every name in the reply.
   /// </summary>
   internal string GetDeviceText(ATSDevices device, int index)
   {
      var messages = messagesPerDevice;

      if (!messages.TryGetValue(device, out var mapping))
         return null;
      // The HW_DS_08_BA, HW_DS_17_OSB and HW_DS_20_MR rows carry a null ReadMessage.
      if (mapping.ReadMessage == null) // this device type has no name messages
         return null;

      var state = this.GetDeviceBits(device);
      var tableIndex = index - 1; // Ace is 1-based, but the table is 0-based
      if (state == null || tableIndex < 0 || tableIndex >= state.Length)
         return null;

      if (!state[tableIndex])
         return null;

      if (!names.TryGetValue(device, out var deviceNames))
      {
         deviceNames = new Dictionary<int, string>();
         this.names[device] = deviceNames;
      }

      // Example: the request asks for index 5, the reply starts at 5 and Count is 3, so names 5, 6
      // and 7 are cached and name becomes the entry for 5. If the reply does not cover index, name
      // stays null, nothing is cached for it, and the next call asks again.
      if (!deviceNames.TryGetValue(index, out var name))
      {
         var request = this.PanelConnection.CreateMessage(mapping.ReadMessage);
         request.SetProperty(MessageDefinitions.Get_X_AreaNames_StartingAreaNumber, 0, index);
         var operation = this.PanelConnection.BeginExecuteCommand(request, null);
         var response = this.PanelConnection.ExecuteCommand(operation);
         var startingAreaIndex = (int)response.GetProperty(MessageDefinitions.Get_X_AreaNames_StartingAreaNumber, 0, typeof(int));
         var count = response.Count; // number of names in the list
         for (var I = 0; I < count; I++)
         {
            var areaToProcess = startingAreaIndex + I;
            // Names in the reply are read with a 1-based element index, I + 1, while area numbers
            // count up from startingAreaIndex.
            var areaName = (string)response.GetProperty(MessageDefinitions.Get_X_AreaNames_AreaName, I + 1, typeof(string));
            deviceNames[areaToProcess] = areaName;
            if (areaToProcess == index)
            {
               name = areaName;
            }

         }
      }

      return name;
   }

   /// <summary>
   /// Only exact registered types are accepted, and any other type throws NotSupportedException.
   /// The factory receives this instance and the uids. The result is cast through object because
   /// the factory's return type is not T.
   /// </summary>
   internal T CreateControl<T>(int[] uids)
      where T : IPanelControl
   {
      if (controlTypes.ContainsKey(typeof(T)))
      {
         return (T)(object)controlTypes[typeof(T)](this, uids);
      }
      else
      {
         throw new NotSupportedException();
      }
   }

   internal T CreateControlByName<T>(string[] typeAndCards)
      where T : IPanelControl
   {
      // An empty name array yields no uids. When nothing matches, including slot 0, an
      // UnauthorizedAccessException escapes from here.
      var uids = GetUidsForTypeOfControl(typeAndCards);

      return this.CreateControl<T>(uids);
   }

   /// <summary>
   /// Routes the two status command ids to their handlers and returns false for any other id.
   /// </summary>
   internal override bool HandleMessage(IMessage message)
   {
      var id = message.Info.Id;

      if (id == MessageDefinitions.GetStatusCommand)
         return UpdateStatusEventCallback(message);
      else if (id == MessageDefinitions.GetStatusCommand2)
         return UpdateStatusDoorTamperEventCallback(message);

      return false;
   }

   /// <summary>
   /// Nothing happens when the session opens; the database is downloaded in OnConnected instead.
   /// </summary>
   protected override void OnSessionOpened()
   {
   }

   protected override void OnConnected()
   {
      // The first download after connecting does not ask for Monitor rights.
      this.DownloadPanelDatabase(false);
   }

   private void DownloadPanelDatabase(bool includeMonitor)
   {
      // The first rights set always includes Download and adds Monitor only when includeMonitor is
      // true; the literal 0 adds no rights.
      this.PanelConnection.EndOpen(PanelAccessRights.Download | (includeMonitor ? PanelAccessRights.Monitor : 0), PanelAccessRights.Upload | PanelAccessRights.Diagnostics | PanelAccessRights.Monitor, MessageDefinitions.ActivatePort);

      // Requests every message id from 0 through stuff.Length - 1, one GetMessage per slot.
      var command = new MessageBatch(this.PanelConnection, this.stuff.Length, null);
      for (int i = 0; i < this.stuff.Length; ++i)
      {
         IMessage message = this.PanelConnection.CreateMessage(MessageDefinitions.GetMessage);
         message.SetProperty(MessageDefinitions.GetMessage_MessageId, 0, i);
         command.Add(message);
      }

      // Results are only read after this call returns. Entries stay in the order they were added,
      // so batch index i matches message id i.
      command.Add(command.Add(default(Action), null, null));

      for (int i = 0; i < this.stuff.Length; ++i)
      {
         var request = command[i];
         var message = request.Value;
         this.stuff[i] = message;
      }

      // Refreshes the panel clock offset and time zone details that are given to the observer.
      this.RefreshConnectionStatistics();
   }

   /// <summary>
   /// Sends the caller's requests in one batch after resetting the link and reopening it with
   /// upload rights. It returns holder.Results, an array sized to requests.Length that
   /// holder.StoreResult is given to fill. Whatever happens, the finally block reconnects in
   /// monitor mode and tells the observer the link restarted. Any exception is rethrown after that
   /// cleanup.
   /// </summary>
   internal IMessage[] SendBatch(IMessage[] requests)
   {
      MessageBatch command;
      IMessage[] retval;
      ResultHolder holder = new ResultHolder();
      bool linkOpened = false, reset = false;
      holder.Results = new IMessage[requests.Length];
      try
      {
         command = new MessageBatch(this.PanelConnection, requests.Length, null);
         foreach (var request in requests)
         {
            command.Add(request);
         }

         // linkOpened is set right after the reset, so the finally block re-downloads the database
         // even if EndOpen throws.
         this.PanelConnection.ResetLink();
         linkOpened = true;

         this.PanelConnection.EndOpen(PanelAccessRights.Upload | PanelAccessRights.Download | PanelAccessRights.SkipChangeEncryption, PanelAccessRights.Diagnostics | PanelAccessRights.Monitor, MessageDefinitions.ActivatePort);
         // reset becomes true only after EndOpen returns. The second reset and the pause therefore
         // happen only once the session has been opened.
         reset = true;
         command.Add(new Action<int, IMessage, IMessage>(holder.StoreResult));

         command.Add(command.Add(default(Action), null, null));

         retval = holder.Results;
      }
      finally
      {
         if (reset)
         {
            this.PanelConnection.ResetLink();
            // Waits 5000 ms after the reset before reconnecting.
            System.Threading.Thread.Sleep(5000);
         }
         if (linkOpened)
         {
            // Reconnects with Monitor rights. This replaces the contents of stuff.
            this.DownloadPanelDatabase(true);
            this.Observer.Restarted();
         }
      }

      return retval;
   }

   /// <summary>
   /// Clears the zone, output and name flags, and empties currentIds under its lock. A
   /// DeviceStatusChanged call after this finds no ids and returns. currentDevice keeps its value.
   /// </summary>
   protected override void OnDisconnected()
   {
      this.refreshZoneStatus.Value = false;
      this.refreshOutputStatus.Value = false;
      this.refreshDeviceNames.Value = false;

      lock (this.currentIds)
         this.currentIds.Clear();
   }

   /// <summary>
   /// Each flag is taken with GetAndSet(false), so an event that sets it again during the refresh
   /// triggers the next refresh. Index fields record where each request sits in the batch, and -1
   /// means not requested. Example: with zone off and output and device on, Device8Index is 0 and
   /// Device20Index is 1.
   /// </summary>
   protected override void RefreshStatus()
   {
      RefreshState s = new RefreshState();
      s.Owner = this;
      s.Device = currentDevice;
      s.Device17Index = -1;
      var nameRefresh = -1;
      s.Device8Index = -1;
      s.Device20Index = -1;
      s.DeviceNameIndex = -1;
      s.Batch = new MessageBatch(this.PanelConnection, 4, null);

      // The same request shape is used for all three status sets: the device's RequestMessage with
      // device number 1.
      if (this.refreshZoneStatus.GetAndSet(false))
      {
         s.Device17Index = s.Batch.Count;
         IMessage message = this.PanelConnection.CreateMessage(messagesPerDevice[ATSDevices.HW_DS_17_OSB].RequestMessage);
         message.SetProperty(MessageDefinitions.Get_X_DeviceName_DeviceNumber, 0, 1);
         s.Batch.Add(message);
      }

      if (this.refreshOutputStatus.GetAndSet(false))
      {
         s.Device8Index = s.Batch.Count;
         IMessage message = this.PanelConnection.CreateMessage(messagesPerDevice[ATSDevices.HW_DS_08_BA].RequestMessage);
         message.SetProperty(MessageDefinitions.Get_X_DeviceName_DeviceNumber, 0, 1);
         s.Batch.Add(message);
      }

      if (this.refreshDeviceStatus.GetAndSet(false))
      {
         s.Device20Index = s.Batch.Count;
         IMessage message = this.PanelConnection.CreateMessage(messagesPerDevice[ATSDevices.HW_DS_20_MR].RequestMessage);
         message.SetProperty(MessageDefinitions.Get_X_DeviceName_DeviceNumber, 0, 1);
         s.Batch.Add(message);
      }

      // The name refresh applies only to the selected device, and only when its row has a
      // SubIndexMessage.
      if (this.refreshDeviceNames.GetAndSet(false))
      {
         var messages = this.messagesPerDevice;
         if (messages.TryGetValue(s.Device, out var mapping))
         {
            if (mapping.SubIndexMessage != null)
            {
               nameRefresh = s.Batch.Count;
               s.Batch.Add(this.PanelConnection.CreateMessage(mapping.SubIndexMessage));
               if (mapping.AltRequest != null)
               {
                  // A status request is added only when no bitmap is cached for the device. The
                  // check is made under the statuses lock.
                  lock (this.statuses)
                  {
                     if (!this.statuses.ContainsKey(s.Device))
                     {
                        IMessage statusMessage;
                        try
                        {
                           statusMessage = this.PanelConnection.CreateMessage(mapping.AltRequest);
                        }
                        catch (ArgumentException)
                        {
                           statusMessage = null;
                        }

                        if (statusMessage != null)
                        {
                           s.DeviceNameIndex = s.Batch.Count;
                           s.Batch.Add(statusMessage);
                        }
                     }
                  }
               }
            }
         }
      }

      // Reset before the batch runs and read after it, so any change made through s while the
      // batch runs is seen by the check below.
      s.NeedsRefresh = false;
      // s.UpdateBuffers is passed to the batch together with the refresh state that holds the
      // index fields.
      s.Batch.Add(new Action<int, IMessage, IMessage>(s.UpdateBuffers));
      s.Batch.Add(s.Batch.Add(new Action(this.UpdateBackupLocations), null, null));

      if (s.NeedsRefresh)
      {
         this.RefreshConnectionStatistics();
      }

      if (nameRefresh >= 0)
      {
         BitArray state_;
         lock (this.statuses)
         {
            if (!this.statuses.TryGetValue(s.Device, out state_))
               state_ = null;
         }
         // BitArray(byte[]) puts the lowest bit of the first byte at index 0, so a first byte of
         // 0x05 sets indexes 0 and 2.
         var state = new BitArray((byte[])s.Batch[nameRefresh].Value.GetProperty(MessageDefinitions.GetOSBStatus_DisplayZoneStatusBits, 0, typeof(byte[])));

         // state_ is the bitmap cached before this refresh, or null when none was cached.
         this.DeviceStatusChanged(s.Device, state, state_);
      }
   }

   /// <summary>
   /// Each interface type maps to one factory, and several types share a factory, such as
   /// SecureDataControls.Create. A new control type needs an entry here before CreateControl
   /// accepts it.
   /// </summary>
   private static IDictionary<Type, PanelControlFactory> InitializeControlConstructors()
   {
      return new Dictionary<Type, PanelControlFactory> {
         { typeof(IControlFullSetArea), AreaSetControls.CreateFullSet },
         { typeof(IControlPartSetArea), AreaSetControls.CreatePartSet },
         { typeof(IControlSecondPartSetArea), AreaSetControls.CreateSecondPartSet },
         { typeof(IControlWalkTest), WalkTestControls.Create },
         { typeof(IControlUnsetArea), UnsetAreaControls.Create },
         { typeof(IControlConfirmPendingEvents), PendingEventsControls.Create },
         { typeof(IControlZone), ZoneControls.Create },
         { typeof(IControlDevice), DeviceControls.Create },
         { typeof(IControlOutputTrigger), OutputTriggerControls.Create },
         { typeof(IControlEngineerReset), EngineerResetControls.Create },
         { typeof(IControlChangeDateTime), ChangeDateTimeControl.Create },
         { typeof(IControlRemotePCConnection), RemotePcControls.Create },
         { typeof(IControlOutputTest), OutputTestControls.Create },
         { typeof(IControlUser), UserControls.Create },
         { typeof(IControlLearnCard), LearnCardControl.Create },
         { typeof(IControlTestCall), TestCallControls.Create },
         { typeof(IUserInfo), UserInfoProvider.Create },
         { typeof(IMonitorControl), MonitorControls.Create },
         { typeof(ISensorStateCheck), SensorCheckControls.Create },
         { typeof(IDiagnostics), DiagnosticsControls.Create },
         { typeof(IControlCamera), CameraControls.Create },
         { typeof(IControlRangeTest), RangeTestControls.Create },
         { typeof(IControlInvertedWalktest), InvertedWalkTestControls.Create },
         { typeof(IControlWalkTestMode), WalkTestModeControls.Create },
         { typeof(IControlDoor), DoorControls.Create },
         { typeof(IControlSecureData), SecureDataControls.Create },
         { typeof(IControlConfigureSecureData), SecureDataControls.Create },
         { typeof(IControlFirmwareUpgrade), FirmwareUpgradeControls.Create },
         { typeof(IControlCDCDoor), CdcDoorControls.Create },
         { typeof(BraleNix.Utilities.common.IControlCDC), CdcController.Create },
         { typeof(IControlResetArea), ResetAreaControls.Create },
         { typeof(IControlCDCLift), CdcLiftControls.Create },
         { typeof(IControlCDCFloor), CdcFloorControls.Create },
      };
   }

   /// <summary>
   /// Returns cached bitmaps directly. It sends one batch of AltRequest messages for uncached
   /// devices and caches each reply. Camera 35 on protocol v3_00 or later gets 255 set bits without
   /// any request. Devices with no row or no AltRequest are missing from the result. The array must
   /// not repeat a device, because Dictionary.Add throws on a second key.
   /// </summary>
   private IDictionary<ATSDevices, BitArray> DeviceStatus(ATSDevices[] devices)
   {
      // batch all device queries in a single request for efficiency
      var command = new MessageBatch(this.PanelConnection, devices.Length, null);
      // holds the requested results that are immediately available
      var retval = new Dictionary<ATSDevices, BitArray>(devices.Length);
      var newDevices = new List<ATSDevices>(devices.Length);

      // must lock the dictionary, lest another thread writes
      lock (this.statuses)
      {
         foreach (var device in devices)
         {
            BitArray state;
            if (this.statuses.TryGetValue(device, out state))
            {
               // already have it, don't resend request
               retval.Add(device, state);
            }
            else if (device == ATSDevices.HW_DS_35_CAMERA && this.PanelConnection.Info.PanelVersion.Protocol >= ProtocolVersion.v3_00)
            {
               // no statuses - always report active
               state = new BitArray(255, true);
               // This Add cannot meet an existing key, because TryGetValue failed just above under
               // the same lock.
               this.statuses.Add(ATSDevices.HW_DS_35_CAMERA, state);
               retval.Add(ATSDevices.HW_DS_35_CAMERA, state);
               // continue (skip adding to command!)
            }
            else
            {
               var messages = this.messagesPerDevice;
               if (messages.TryGetValue(device, out var mapping))
               {
                  if (mapping.AltRequest != null)
                  {
                     try
                     {
                        // add the request to the list
                        command.Add(this.PanelConnection.CreateMessage(mapping.AltRequest));
                        newDevices.Add(device); // associate the message with the correct device
                        continue;
                     }
                     catch (ArgumentException e)
                     {
                        // On ArgumentException the device is only logged, when logging is on, and
                        // it is left out of the result.
                        if (this.ConnectionLogger.LogOn)
                           this.ConnectionLogger.Write(string.Format("Message definitions for device {0} are inadequate: {1}", devices, e));
                     }
                  }
               }
            }
         }
      }

      // No request is sent when every device was cached or skipped.
      if (command.Count > 0)
      {
         command.Add(command.Add(new Action(this.UpdateBackupLocations), null, null));
         // lock the way that we do with device statuses
         lock (this.statuses)
         {
            // Replies are stored under the statuses lock, which GetDeviceBits and RefreshStatus
            // also take.
            for (var I = 0; I < command.Count; ++I)
            {
               var data = (byte[])command[I].Value.GetProperty(MessageDefinitions.GetStatus_DeviceStatusArray, 0, typeof(byte[]));
               var device = newDevices[I];
               var state = new BitArray(data);

               this.statuses[device] = state;
               retval.Add(device, state);
            }
         }
      }

      return retval;
   }

   /// <summary>
   /// Returns the indexes in stuff, from 1 upward, whose records match the names. Example: matches
   /// at 3 and 7 give [3, 7]. An empty name array returns an empty array. When nothing matches, it
   /// throws UnauthorizedAccessException if slot 0 also fails, and returns an empty array if slot 0
   /// matches.
   /// </summary>
   private int[] GetUidsForTypeOfControl(string[] typeAndCards)
   {
      var qcontext = new NameFilter();
      qcontext.Names = typeAndCards;

      if (qcontext.Names.Length == 0)
         return new int[0];

      Predicate<IMessage> typeAndCardMatches = qcontext.Matches;
      var list = new List<int>();
      // find all of the records that match the type and card
      var idx = Array.FindIndex(stuff, 1, typeAndCardMatches);
      // FindIndex returns -1 when no further record matches, which ends the loop.
      while (idx != -1 && idx < stuff.Length)
      {
         list.Add(idx);
         idx = Array.FindIndex(stuff, idx + 1, typeAndCardMatches);
      }

      // degenerate case 1: no matches
      if (list.Count == 0)
      {
         if (!typeAndCardMatches(stuff[0]))
            throw new UnauthorizedAccessException();
      }

      return list.ToArray();
   }

   /// <summary>
   /// Estimates the panel clock offset by assuming the panel read its time halfway through the
   /// round trip. Example: sent at .000 and answered at .200, so the midpoint is .100; a panel time
   /// 5 s later gives an offset of +5 s. Daylight start and end months are shifted to 0-based, so 3
   /// becomes 2, and zeros are passed when daylight saving is off.
   /// </summary>
   void RefreshConnectionStatistics()
   {
      DateTime sendTime = DateTime.Now.ToUniversalTime();
      var message = this.PanelConnection.ExecuteCommand(this.PanelConnection.BeginExecuteCommand(this.PanelConnection.CreateMessage(MessageDefinitions.GetPanelTime), null));
      TimeSpan panelTimeNowOffset;
      DateTime receiveTime = DateTime.Now.ToUniversalTime();
      DateTime transactionAverage = sendTime + TimeSpan.FromMilliseconds((receiveTime - sendTime).TotalMilliseconds / 2.0);
      panelTimeNowOffset = ((DateTime)message.GetProperty(MessageDefinitions.GetPanelTime_PanelTimeInUTC, 0, typeof(DateTime))) - transactionAverage;
      AtsTimeZoneInfo timezoneInfo = PanelConnection.ObtainTimeZoneInfo();
      if (timezoneInfo.DaylightEnabled)
      {
         this.Observer.UpdateTime(panelTimeNowOffset, timezoneInfo.StartDaylightMonth - 1, timezoneInfo.StartDaylightWeek, timezoneInfo.EndDaylightMonth - 1, timezoneInfo.EndDaylightWeek, timezoneInfo.Utc);
      }
      else
      {
         this.Observer.UpdateTime(panelTimeNowOffset, 0, 0, 0, 0, timezoneInfo.Utc);
      }
   }

   /// <summary>
   /// One synchronous request that returns the panel's UTC time as sent, without the offset
   /// calculation.
   /// </summary>
   internal DateTime GetPanelTime()
   {
      var message = this.PanelConnection.ExecuteCommand(this.PanelConnection.BeginExecuteCommand(this.PanelConnection.CreateMessage(MessageDefinitions.GetPanelTime), null));
      return (DateTime)message.GetProperty(MessageDefinitions.GetPanelTime_PanelTimeInUTC, 0, typeof(DateTime));
   }

   /// <summary>
   /// Returns false while no device is selected. Each status bit in the event sets its refresh
   /// flag. invalidate becomes true only when a flag changes from false to true, so repeated events
   /// before the next refresh do not query again. Returns true once the event has been processed.
   /// </summary>
   private bool UpdateStatusEventCallback(IMessage message)
   {
      if (currentDevice == (ATSDevices)(-1))
         return false;

      bool invalidate = false;
      if ((bool)message.GetProperty(MessageDefinitions.GetStatus_DisplayOutputStatusBits, 0, typeof(bool)))
      {
         invalidate |= !this.refreshOutputStatus.GetAndSet(true);
      }

      if ((bool)message.GetProperty(MessageDefinitions.GetStatus_DisplayZoneStatusBits, 0, typeof(bool)))
      {
         invalidate |= !this.refreshZoneStatus.GetAndSet(true);
      }

      if ((bool)message.GetProperty(MessageDefinitions.GetStatus_DisplayDeviceStatusBits, 0, typeof(bool)))
      {
         invalidate |= !this.refreshDeviceStatus.GetAndSet(true);
      }

      var device = this.currentDevice;
      var messages = this.messagesPerDevice;
      // For the HW_DS_08_BA, HW_DS_17_OSB and HW_DS_20_MR rows, FlagProperty is the same status
      // bit already checked above.
      if (messages.TryGetValue(device, out var messageMap))
      {
         if ((bool)message.GetProperty(messageMap.FlagProperty, 0, typeof(bool)))
         {
            invalidate |= !this.refreshDeviceNames.GetAndSet(true);
         }
      }

      if (invalidate)
         this.QueryDatabase();

      return true;
   }

   /// <summary>
   /// An invalid message counts as handled and is not logged. Otherwise the record's fields go to
   /// the observer, whose result is returned.
   /// </summary>
   private bool UpdateStatusDoorTamperEventCallback(IMessage message)
   {
      if (!message.Valid)
         return true;

      var timeUtc = (DateTime)message.GetProperty(MessageDefinitions.GetPanelTime_PanelTimeInUTC, 0, typeof(DateTime));
      var eventGroup = (int)message.GetProperty(MessageDefinitions.GetEventLogRecord_EventGroup, 0, typeof(int));
      var eventCode = (int)message.GetProperty(MessageDefinitions.GetEventLogRecord_EventCode, 0, typeof(int));
      var deviceType = (int)message.GetProperty(MessageDefinitions.GetEventLogRecord_DeviceType, 0, typeof(int));
      var deviceID = (int)message.GetProperty(MessageDefinitions.GetEventLogRecord_DeviceID, 0, typeof(int));
      var subDeviceID = (int)message.GetProperty(MessageDefinitions.GetEventLogRecord_SubDeviceID, 0, typeof(int));
      // Uses the custom event string when its property status is Valid, and the device name
      // property otherwise.
      var customString = (string)message.GetProperty(message.GetPropertyStatus(MessageDefinitions.GetEventLogRecord_CustomEventString, 0) == Ace.PropertyStatus.Valid ? MessageDefinitions.GetEventLogRecord_CustomEventString : MessageDefinitions.Get_X_DeviceName_DeviceName, 0, typeof(string));
      // Casting a null object to int? gives null, and a boxed int unboxes to its value.
      var userNumber = (int?)message.GetProperty(MessageDefinitions.GetEventLogRecord_UserNumber, 0, typeof(int));
      var sensorNumber = DatabaseConverter.GetTriggerNumber(message);

      return this.Observer.LogEvent(timeUtc, eventGroup, eventCode, deviceType, deviceID, subDeviceID, customString, userNumber, sensorNumber);
   }

   /// <summary>
   /// Acts only when device is still the selected one. currentIds is copied under its lock so the
   /// panel exchange runs outside the lock. Uid k uses bitmap index k - 1. It is skipped when the
   /// old bitmap exists and that bit was off, or when the new bit is off and a message is already
   /// stored. Example: uid 4 with old bit 3 off is skipped.
   /// </summary>
   void DeviceStatusChanged(ATSDevices device, BitArray state, BitArray oldState)
   {
      var context = new SendContext();
      context.Owner = this;
      context.Device = device;
      List<KeyValuePair<int, IMessage>> indexes;
      if (!this.messagesPerDevice.TryGetValue(context.Device, out var mapping))
         return;

      lock (this.currentIds)
      {
         if (context.Device != this.currentDevice)
            return;

         indexes = new List<KeyValuePair<int, IMessage>>(this.currentIds);
      }

      // Returns when no uids are tracked, for example after OnDisconnected.
      if (indexes.Count <= 0)
         return;

      var command = new MessageBatch(this.PanelConnection, indexes.Count, new int[] { 2, 3 });
      foreach (var kv in indexes)
      {
         var idx = kv.Key - 1;
         if (oldState != null && !oldState[idx])
             continue;

         if (state[idx] == false && kv.Value != null)
             continue;

         var message = this.PanelConnection.CreateMessage(mapping.RequestMessage);
         message.SetProperty(MessageDefinitions.Get_X_DeviceName_DeviceNumber, 0, kv.Key);
         command.Add(message);
      }

      command.Add(new Action<int, IMessage, IMessage>(context.UpdateNames));
      // A fresh instance is stored so the catch below can tell, by reference, whether the
      // cancellation it catches is this one.
      context.Cancellation = new OperationCanceledException();
      try
      {
         var action = new Action(context.UpdateNames);
         command.Add(command.Add(action, null, null));
      }
      catch (OperationCanceledException e)
      {
         // When the exception is the stored instance, it is logged and the method returns
         // normally. Any other OperationCanceledException is logged and rethrown with its stack
         // intact.
         if (e == context.Cancellation)
         {
            if (this.ConnectionLogger.LogOn)
               this.ConnectionLogger.Write(string.Format("The operation succeeded before the connection was aborted for device {0}, old state {1}, new state {2}: {3}", context.Device, state, oldState, e));
            return;
         }

         if (this.ConnectionLogger.LogOn)
            this.ConnectionLogger.Write(string.Format("The operation failed because the connection was aborted before the update succeeded for device {0}, old state {1}, new state {2}: {3}", context.Device, state, oldState, e));
         throw;
      }
   }

   /// <summary>
   /// Returns the status fields associated with the supplied <paramref name="deviceAndIndexes"/>. The returned
   /// collection has a strict one-to-one correspondence with the input indices.
   /// </summary>
   /// <returns>This method will always return a list of the same length as <paramref name="deviceAndIndexes"/></returns>
   internal IList<IDictionary<string, bool>> GetStatusFields(KeyValuePair<int, int>[] deviceAndIndexes)
   {
      // A null array returns null, and an empty array returns an empty list.
      if (deviceAndIndexes is null)
         return null;
      if (deviceAndIndexes.Length == 0)
         return new List<IDictionary<string, bool>>(0);

      // step 1: retrieve all statuses
      var deviceMessagesNeedStatuses = new HashSet<ATSDevices>();
      // Every device key must be in the table, otherwise ArgumentException is thrown before
      // anything is sent. The HashSet collects each subindexed device only once.
      foreach (var kv in deviceAndIndexes)
      {
         if (!this.messagesPerDevice.TryGetValue((ATSDevices)kv.Key, out var mapping))
            throw new ArgumentException();

         if (mapping.SubIndexMessage != null)
            deviceMessagesNeedStatuses.Add((ATSDevices)kv.Key);
      }
      // Only devices whose row has a SubIndexMessage get a bitmap; the others get a null state
      // below.
      var statuses = this.DeviceStatus(deviceMessagesNeedStatuses.ToArray());

      // step 2: batch retrieval of data
      var serial = new Dictionary<KeyValuePair<int, int>, int>(deviceAndIndexes.Length);
      var command = new MessageBatch(this.PanelConnection, deviceAndIndexes.Length, this.PanelConnection.Info.PanelVersion.Protocol < ProtocolVersion.v2_00 ? new int[] { 2, 3 } : null);
      foreach (var kv in deviceAndIndexes)
      {
         var mapping = this.messagesPerDevice[(ATSDevices)kv.Key];
         // Rows without a SubIndexMessage always use index 1, so pairs (8,3) and (8,5) both become
         // (8,1) and share a single request.
         var index = mapping.SubIndexMessage != null ? kv.Value : 1;
         var hash = new KeyValuePair<int, int>(kv.Key, index);
         if (!statuses.TryGetValue((ATSDevices)kv.Key, out var state))
            state = null;
         // serial maps each distinct pair either to its position in the batch or to -1 when no
         // request is sent. A repeated pair reuses the first result.
         if (!serial.ContainsKey(hash))
         {
            // check to see if this status says that this index is not enabled
            if (state != null)
            {
               // Example: index 0 gives -1, and index 3 with state[2] off also gives -1, with no
               // request sent.
               if (index <= 0 || index > state.Count || !state[index - 1])
               {
                  serial.Add(hash, -1);
                  continue;
               }
            }
            var message = this.PanelConnection.CreateMessage(mapping.RequestMessage);
            if (mapping.SubIndexMessage != null)
               message.SetProperty(MessageDefinitions.Get_X_DeviceName_DeviceNumber, 0, index);
            serial.Add(hash, command.Count);
            command.Add(message);
         }
      }
      command.Add(command.Add(new Action(this.UpdateBackupLocations), null, null));

      // step 3: messaging
      var retval = new List<IDictionary<string, bool>>(deviceAndIndexes.Length);
      foreach (var kv in deviceAndIndexes)
      {
         // Applies the same index rule as the second pass, so the lookup key matches an entry
         // stored there.
         var index = this.messagesPerDevice[(ATSDevices)kv.Key].SubIndexMessage != null ? kv.Value : 1;
         var serialNumber = serial[new KeyValuePair<int, int>(kv.Key, index)];
         if (serialNumber == -1)
            retval.Add(null);
         else
         {
            var response = command[serialNumber].Value;
            // A reply with the PanelReply id, compared ordinally, yields null in place of a
            // control.
            if (StringComparer.Ordinal.Equals(response.Info.Id, MessageDefinitions.PanelReply))
            {
               retval.Add(null);
               continue;
            }
            retval.Add(new MessageControl(response));
         }
      }

      return retval;
   }

   private sealed partial class ResultHolder
   {
      /// <summary>
      /// Sized by SendBatch to the number of requests.
      /// </summary>
      public IMessage[] Results;
   }

   private sealed partial class RefreshState
   {
      /// <summary>
      /// Position of the zone status request in Batch, or -1 when it was not requested. The other
      /// index fields follow the same rule.
      /// </summary>
      public int Device17Index;
      public PanelStatusSync Owner;
      /// <summary>
      /// Reset by RefreshStatus before the batch runs and checked afterwards.
      /// </summary>
      public bool NeedsRefresh;
      public int Device8Index;
      public int Device20Index;
      public int DeviceNameIndex;
      public MessageBatch Batch;
      public ATSDevices Device;
   }

   private sealed partial class NameFilter
   {
      /// <summary>
      /// Holds the caller's array itself; the array is not copied.
      /// </summary>
      public string[] Names;

      public NameFilter()
      {
      }
   }

   /// <summary>
   /// Five names per device type. A null SubIndexMessage, AltRequest or ReadMessage marks a
   /// capability that callers test for before using it.
   /// </summary>
   private struct DeviceProperties
   {
      /// <summary>
      /// Read from each status event to decide whether the selected device needs a name refresh.
      /// </summary>
      internal readonly string FlagProperty;
      /// <summary>
      /// When not null, the device has per-index entries: RefreshStatus sends this message, and
      /// GetStatusFields uses the caller's index.
      /// </summary>
      internal readonly string SubIndexMessage;
      /// <summary>
      /// Per-index request used by DeviceStatusChanged, RefreshStatus, GetStatusFields and
      /// CreateDeviceRequest's devices.
      /// </summary>
      internal readonly string RequestMessage;
      /// <summary>
      /// Status bitmap request used by DeviceStatus and RefreshStatus.
      /// </summary>
      internal readonly string AltRequest;
      /// <summary>
      /// Name list request used by GetDeviceText.
      /// </summary>
      internal readonly string ReadMessage;

      internal DeviceProperties(string flagProperty, string subIndexMessage, string requestMessage, string altRequest, string readMessage)
      {
         this.FlagProperty = flagProperty;
         this.SubIndexMessage = subIndexMessage;
         this.RequestMessage = requestMessage;
         this.AltRequest = altRequest;
         this.ReadMessage = readMessage;
      }
   }

   private sealed partial class SendContext
   {
      public PanelStatusSync Owner;
      public ATSDevices Device;
      /// <summary>
      /// Compared by reference in DeviceStatusChanged's catch block.
      /// </summary>
      public OperationCanceledException Cancellation;
   }

   private sealed partial class DeviceTable : IDictionary<ATSDevices, DeviceProperties>
   {
      /// <summary>
      /// Backing dictionary that holds the rows added in the constructor.
      /// </summary>
      private IDictionary<ATSDevices, DeviceProperties> mapping = new Dictionary<ATSDevices, DeviceProperties>();

      internal DeviceTable(ProtocolVersion protocol)
      {
         mapping.Add(ATSDevices.HW_DS_08_BA, new DeviceProperties(MessageDefinitions.GetStatus_DisplayOutputStatusBits, null, MessageDefinitions.GetSecureAreaNames, null, null));
         mapping.Add(ATSDevices.HW_DS_17_OSB, new DeviceProperties(MessageDefinitions.GetStatus_DisplayZoneStatusBits, null, MessageDefinitions.GetOSBAreaNames, null, null));
         mapping.Add(ATSDevices.HW_DS_20_MR, new DeviceProperties(MessageDefinitions.GetStatus_DisplayDeviceStatusBits, null, MessageDefinitions.Get20AreaDetails, null, null));
         // From protocol v4_04 onward the panel and internal rows read names through the detail
         // message.
         mapping.Add(ATSDevices.HW_DS_00_PANEL, new DeviceProperties(MessageDefinitions.PanelGetStatus, MessageDefinitions.PanelChangeDeviceName, MessageDefinitions.PanelGetDeviceName, MessageDefinitions.PanelGetStatus_DisplayDeviceNameStatusBit, protocol >= ProtocolVersion.v4_04 ? MessageDefinitions.PanelGetDeviceNameDetail : MessageDefinitions.PanelGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_01_INT, new DeviceProperties(MessageDefinitions.InternalIntSndGetStatus, MessageDefinitions.InternalIntSnrChangeDeviceName, MessageDefinitions.InternalIntSndGetDeviceName, MessageDefinitions.InternalIntSndGetStatus_DisplayDeviceNameStatusBit, protocol >= ProtocolVersion.v4_04 ? MessageDefinitions.InternalIntSndGetDeviceNameDetail : MessageDefinitions.InternalIntSndGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_09_BUS, new DeviceProperties(MessageDefinitions.DatabusGetStatus, MessageDefinitions.DatabusChangeDeviceName, MessageDefinitions.DatabusGetDeviceName, MessageDefinitions.DatabusGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.DatabusGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_41_IPU, new DeviceProperties(MessageDefinitions.GetIPUStatus, MessageDefinitions.ChangeIPUDeviceName, MessageDefinitions.GetIPUDeviceName, MessageDefinitions.GetIPUStatus_DisplayIPUDeviceNameStatusBit, MessageDefinitions.GetIPUDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_03_CON, new DeviceProperties(MessageDefinitions.DoorControllerGetStatus, MessageDefinitions.DoorControllerChangeDeviceName, MessageDefinitions.DoorControllerGetDeviceName, MessageDefinitions.DoorControllerGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.DoorControllerGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_16_FS, new DeviceProperties(MessageDefinitions.FloorSelectorGetStatus, MessageDefinitions.FloorSelectorChangeDeviceName, MessageDefinitions.FloorSelectorGetDeviceName, MessageDefinitions.FloorSelectorGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.FloorSelectorGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_14_READER, new DeviceProperties(MessageDefinitions.ReaderGetStatus, MessageDefinitions.ReaderChangeDeviceName, MessageDefinitions.ReaderGetDeviceName, MessageDefinitions.ReaderGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.ReaderGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_15_ACCGROUP, new DeviceProperties(MessageDefinitions.AccessGroupGetStatus, MessageDefinitions.AccessGroupChangeDeviceName, MessageDefinitions.AccessGroupGetDeviceName, MessageDefinitions.AccessGroupGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.AccessGroupGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_02_ZONE, new DeviceProperties(MessageDefinitions.ZonePanelSensorGetStatus, MessageDefinitions.ZonePanelSensorChangeDeviceName, MessageDefinitions.ZonePanelSensorGetDeviceName, MessageDefinitions.ZonePanelSensorGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.ZonePanelSensorGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_36_ANCT, new DeviceProperties(MessageDefinitions.AncillaryGetStatus, MessageDefinitions.AncillaryChangeDeviceName, MessageDefinitions.AncillaryGetDeviceName, MessageDefinitions.AncillaryGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.AncillaryGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_10_MUX, new DeviceProperties(MessageDefinitions.MuxGetModuleStatus, MessageDefinitions.MuxSetDeviceName, MessageDefinitions.MuxGetDeviceName, MessageDefinitions.MuxGetModuleStatus_DeviceNameStatus, MessageDefinitions.MuxGetDeviceName_DeviceName));
         mapping.Add(ATSDevices.HW_DS_11_MODEM, new DeviceProperties(MessageDefinitions.VertexModemGetStatus, MessageDefinitions.VertexModemChangeDeviceName, MessageDefinitions.VertexModemGetDeviceName, MessageDefinitions.VertexModemGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.VertexModemGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_19_CAMERA, new DeviceProperties(MessageDefinitions.Camera_GetStatus, MessageDefinitions.Camera_ChangeDeviceName, MessageDefinitions.Camera_GetDeviceName, MessageDefinitions.Camera_GetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.Camera_GetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_23_DOOR_EN, new DeviceProperties(MessageDefinitions.DoorEnhancementGetStatus, MessageDefinitions.DoorEnhancementChangeDeviceName, MessageDefinitions.DoorEnhancementGetDeviceName, MessageDefinitions.DoorEnhancementGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.DoorEnhancementGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_25_ACI_EN, new DeviceProperties(MessageDefinitions.ACIGetStatus, MessageDefinitions.ACIChangeDeviceName, MessageDefinitions.ACIGetDeviceName, MessageDefinitions.ACIGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.ACIGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_26_CIE, new DeviceProperties(MessageDefinitions.CIEGetStatus, MessageDefinitions.CIEChangeDeviceName, MessageDefinitions.CIEGetDeviceName, MessageDefinitions.CIEGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.CIEGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_32_LIFT, new DeviceProperties(MessageDefinitions.LiftGetStatus, MessageDefinitions.LiftChangeDeviceName, MessageDefinitions.LiftGetDeviceName, MessageDefinitions.LiftGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.LiftGetDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_38_SIO, new DeviceProperties(MessageDefinitions.SIOModuleGetStatus, MessageDefinitions.ChangeSIOModuleDeviceName, MessageDefinitions.GetSIODeviceName, MessageDefinitions.SIOModuleGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.GetSIOModuleDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_39_MUX, new DeviceProperties(MessageDefinitions.GetMUXModuleStatus, MessageDefinitions.ChangeMUXModuleDeviceName, MessageDefinitions.GetMuxDeviceName, MessageDefinitions.GetMuxStatus_DisplayMuxDeviceNameStatusBit, MessageDefinitions.GetMUXModuleDeviceName_DisplayDeviceName));
         mapping.Add(ATSDevices.HW_DS_42_ACL, new DeviceProperties(MessageDefinitions.ACLModuleGetStatus, MessageDefinitions.ChangeACLModuleDeviceName, MessageDefinitions.GetACLDeviceName, MessageDefinitions.ACLModuleGetStatus_DisplayDeviceNameStatusBit, MessageDefinitions.GetACLModuleDeviceName_DisplayDeviceName));
         // This camera row has no SubIndexMessage, RequestMessage or AltRequest, which is why
         // DeviceStatus creates its bitmap itself.
         mapping.Add(ATSDevices.HW_DS_35_CAMERA, new DeviceProperties(MessageDefinitions.ControlUnitGetStatus_DisplayDeviceNameStatusBit, null, null, null, MessageDefinitions.ControlUnitGetDeviceName_DisplayDeviceName));
      }
   }
}
