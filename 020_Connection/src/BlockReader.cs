/*
 * Tracks a fixed-size ring of message slots read from a panel and fetches the missing ones in
 * batches. The constructor reads the ring size, start position, wrap flag and cursor from a header
 * message and marks which slots already count as used. ClaimRangeAsync then picks a free run of up
 * to eight slots with FindFreeRange, requests it through the connection and stores the slot
 * messages that come back. EnumerateGaps walks the filled slots in ring order and joins a matching
 * last-slot and slot-0 pair into one message. Subclasses supply only the four message ids used in
 * these exchanges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ace;
using SYTELOR.Panel.Connection;

internal abstract class BlockReader
{
   /// <summary>
   /// Creates and sends every fetch and claim request, and supplies the failure log used when the
   /// header cannot be read.
   /// </summary>
   private readonly CDC4Connection connection;
   /// <summary>
   /// One bit per slot. True means the slot was received, was claimed without a result, or was
   /// outside the readable window at construction. FindFreeRange only picks slots whose bit is
   /// false.
   /// </summary>
   private readonly BitArray usedSlots;
   /// <summary>
   /// Received slot messages indexed by slot number; an entry stays null until its slot is
   /// received.
   /// </summary>
   private readonly IMessage[] slots;
   /// <summary>
   /// In wrap mode every bit starts true and ClaimRangeAsync returns at once, so nothing is
   /// claimed.
   /// </summary>
   private readonly bool wrapAround;
   /// <summary>
   /// Zero-based. The header's position is one-based, and a value of 0 or less selects the last
   /// slot.
   /// </summary>
   private readonly int startIndex;
   /// <summary>
   /// May equal slotCount; the slots from startIndex + 1 up to the cursor, going round the ring,
   /// count as already used.
   /// </summary>
   private int cursorIndex;
   private readonly int slotCount;
   /// <summary>
   /// Computed once in the constructor and never updated, so it does not reflect later claims.
   /// </summary>
   private readonly int freeCount;

   internal BlockReader ( CDC4Connection owner, IMessage header )
   {
      connection = owner;
      wrapAround = true;
      if (header != null) {
         try {
            slotCount = (int) header.GetProperty ( StringTable.tg(-1149628993), 0, typeof ( int ) );
            int start = (int) header.GetProperty ( StringTable.tg(-1149629048), 0, typeof ( int ) );
            // GetSlotCount already returns the size read just above. For example, with 10 slots a
            // header start of 4 gives index 3, and a start of 0 gives index 9.
            startIndex = start > 0 ? start - 1 : GetSlotCount () - 1;
            wrapAround = (bool) header.GetProperty ( StringTable.tg(-1149629027), 0, typeof ( bool ) );
            cursorIndex = wrapAround ? startIndex : (int) header.GetProperty ( StringTable.tg(-1149629375), 0, typeof ( int ) );
            // A bad value, a failed cast or a failed read all land in the catch, which falls back
            // to an empty ring in wrap mode.
            if (slotCount < 0 || startIndex >= slotCount || (!wrapAround && (cursorIndex < 0 || cursorIndex > slotCount)))
               throw new ArgumentOutOfRangeException ( nameof ( header ) );
         } catch (Exception ex) {
            if (owner.GetFailureLog().LogOn) owner.GetFailureLog().Write ( string.Format ( StringTable.tg(-1149628959), owner, ex ) );
            slotCount = 0;
            wrapAround = true;
            startIndex = 0;
            cursorIndex = 0;
         }
      }

      // The initial bit value is the wrap flag, so in wrap mode every slot starts marked used, and
      // otherwise every slot starts free.
      usedSlots = new BitArray ( GetSlotCount (), wrapAround );
      // Marks the slots after startIndex and before the cursor as used, going round the ring. With
      // 10 slots and start 3, cursor 6 marks 4 and 5, while cursor 2 marks 0, 1 and 4 to 9. The
      // slots from the cursor round to startIndex stay free.
      if (cursorIndex != startIndex) {
         if (cursorIndex < startIndex) {
            int head;
            for (head = 0; head < cursorIndex; head++) usedSlots[head] = true;
            int tail;
            for (tail = startIndex + 1; tail < GetSlotCount (); tail++) usedSlots[tail] = true;
         } else {
            int tail;
            for (tail = startIndex + 1; tail < cursorIndex; tail++) usedSlots[tail] = true;
         }
      }

      slots = new IMessage[GetSlotCount()];
      freeCount = CountFreeSlots ();
   }

   internal int GetSlotCount ()
   {
      return slotCount;
   }

   internal int GetFreeCount ()
   {
      return freeCount;
   }

   /// <summary>
   /// Sends the subclass's fetch request and returns the response task unchanged; slot state is not
   /// touched.
   /// </summary>
   internal Task<IMessage> SendFetchAsync ()
   {
      IMessage request = connection.CreateMessage ( GetFetchMessageId() );
      return connection.SendMessage ( request );
   }

   /// <summary>
   /// Returns the number of new slots stored. It returns 1 when a claim got no slot data, and 0 in
   /// wrap mode, when no range is free, or when the reply is invalid or has no parts.
   /// </summary>
   internal async Task<int> ClaimRangeAsync ()
   {
      if (wrapAround) return 0;
      KeyValuePair<int, int> range = FindFreeRange();
      if (range.Key < 0) return 0;

      IMessage request = connection.CreateMessage ( GetClaimMessageId() );
      // The low and high ends of the free range go into two properties of the claim request.
      request.SetProperty ( StringTable.tg(-1149626336), 0, range.Key );
      request.SetProperty ( StringTable.tg(-1149626319), 0, range.Value );
      IMessage response = await connection.SendMessage ( request );
      if (!response.Valid) return 0;

      IMessage[] parts = CDC4Connection.SplitMessage ( response );
      if (parts.Length == 0) return 0;

      int first = 0;
      // A leading header part moves the cursor, and only values from 0 to slotCount are accepted.
      // Slot parts are then read from the next part onwards.
      if ( GetHeaderMessageId().Equals ( parts[0].Info.Id ) ) {
         IMessage headerPart = parts[0];
         first++;
         int previousCursor = cursorIndex;
         int newCursor = (int) headerPart.GetProperty ( StringTable.tg(-1149629375), 0, typeof ( int ) );
         if (newCursor >= 0 && newCursor <= GetSlotCount ()) {
            cursorIndex = newCursor;
            // Slots passed by the cursor are marked used, wrapping round when the cursor moved
            // backwards. For example, with 10 slots, moving from 8 to 2 marks 8, 9, 0 and 1.
            if (previousCursor < cursorIndex) { for (int slot = previousCursor; slot < cursorIndex; slot++) usedSlots[slot] = true;
            } else if (cursorIndex < previousCursor) {
               for (int slot = previousCursor; slot < GetSlotCount(); slot++) usedSlots[slot] = true;
               for (int slot = 0; slot < cursorIndex; slot++) usedSlots[slot] = true;
            }
         }
      }

      int received = 0;
      // Only parts with the slot id are counted. Out-of-range indexes and slots already marked
      // used are skipped, so a repeated slot is stored only once.
      for (int partIndex = first; partIndex < parts.Length; partIndex++) {
         IMessage part = parts[partIndex];
         if (GetSlotMessageId().Equals ( part.Info.Id )) {
            int slotIndex = (int) part.GetProperty ( StringTable.tg(-1149629356), 0, typeof ( int ) );
            if (slotIndex < 0 || slotIndex >= GetSlotCount () || usedSlots[slotIndex]) continue;
            slots[slotIndex] = (IMessage) part.GetProperty ( StringTable.tg(-1149629021), 0, typeof ( IMessage ) );
            usedSlots[slotIndex] = true;
            received++;
         }
      }

      // When no slot came back, the whole requested range is marked used, so the next
      // FindFreeRange call moves on instead of returning the same range again. Returning 1 instead
      // of 0 keeps this case apart from the nothing-requested result.
      if (received > 0) return received;
      for (int slot = range.Key; slot <= range.Value; slot++) usedSlots[slot] = true;
      return 1;
   }

   /// <summary>
   /// Merges only when the head is still Loading the property that the tail fills. The tail must
   /// also have 8 entries with a fixed byte value at index 1. The six integer properties that
   /// DeviceRecord reads as a timestamp must match in both messages.
   /// </summary>
   private bool TryMergeMessages ( KeyValuePair<int, IMessage> previous, KeyValuePair<int, IMessage> next, out IMessage merged )
   {
      // previous.Key is -1 when EnumerateRuns starts at slot 0. Adding the ring size before the
      // modulo maps it to the last slot, so -1 with 10 slots gives 9.
      IMessage head = previous.Value;
      IMessage tail = next.Value;
      // Only the last slot followed by slot 0 can be merged; slot numbers are taken modulo the
      // ring size.
      bool mergeable = head != null
         && ((previous.Key + GetSlotCount ()) % GetSlotCount () == GetSlotCount () - 1
            && next.Key % GetSlotCount () == 0
            && head.GetPropertyStatus ( StringTable.tg(-1149629184), 0 ) == PropertyStatus.Loading
            && tail.Count == 8
            && (byte) tail.GetProperty ( StringTable.tg(-1149629153), 1, typeof ( byte ) ) == 0xF1
            && (int) head.GetProperty ( StringTable.tg(-1149627226), 0, typeof ( int ) ) == (int) tail.GetProperty ( StringTable.tg(-1149627226), 0, typeof ( int ) )
            && (int) head.GetProperty ( StringTable.tg(-1149627213), 0, typeof ( int ) ) == (int) tail.GetProperty ( StringTable.tg(-1149627213), 0, typeof ( int ) )
            && (int) head.GetProperty ( StringTable.tg(-1149627249), 0, typeof ( int ) ) == (int) tail.GetProperty ( StringTable.tg(-1149627249), 0, typeof ( int ) )
            && (int) head.GetProperty ( StringTable.tg(-1149627239), 0, typeof ( int ) ) == (int) tail.GetProperty ( StringTable.tg(-1149627239), 0, typeof ( int ) )
            && (int) head.GetProperty ( StringTable.tg(-1149627246), 0, typeof ( int ) ) == (int) tail.GetProperty ( StringTable.tg(-1149627246), 0, typeof ( int ) )
            && (int) head.GetProperty ( StringTable.tg(-1149627167), 0, typeof ( int ) ) == (int) tail.GetProperty ( StringTable.tg(-1149627167), 0, typeof ( int ) ));
      if (!mergeable) {
         merged = null;
         return false;
      }

      // The merged message takes the id that DeviceRecord builds a signature from. Header fields
      // are copied from the head, while the Loading property and six more come from tail entries 2
      // to 8.
      IMessage result = head.Factory.CreateMessage ( StringTable.tg(-1149629425) );
      result.SetProperty ( StringTable.tg(-1149627226), 0, head.GetProperty ( StringTable.tg(-1149627226), 0, typeof ( int ) ) );
      result.SetProperty ( StringTable.tg(-1149627213), 0, head.GetProperty ( StringTable.tg(-1149627213), 0, typeof ( int ) ) );
      result.SetProperty ( StringTable.tg(-1149627249), 0, head.GetProperty ( StringTable.tg(-1149627249), 0, typeof ( int ) ) );
      result.SetProperty ( StringTable.tg(-1149627239), 0, head.GetProperty ( StringTable.tg(-1149627239), 0, typeof ( int ) ) );
      result.SetProperty ( StringTable.tg(-1149627246), 0, head.GetProperty ( StringTable.tg(-1149627246), 0, typeof ( int ) ) );
      result.SetProperty ( StringTable.tg(-1149627167), 0, head.GetProperty ( StringTable.tg(-1149627167), 0, typeof ( int ) ) );
      result.SetProperty ( StringTable.tg(-1149626460), 0, head.GetProperty ( StringTable.tg(-1149626460), 0, typeof ( int ) ) );
      result.SetProperty ( StringTable.tg(-1149629080), 0, head.GetProperty ( StringTable.tg(-1149629080), 0, typeof ( int ) ) );
      result.SetProperty ( StringTable.tg(-1149629071), 0, head.GetProperty ( StringTable.tg(-1149629071), 0, typeof ( byte ) ) );
      result.SetProperty ( StringTable.tg(-1149629119), 0, head.GetProperty ( StringTable.tg(-1149629119), 0, typeof ( byte ) ) );
      result.SetProperty ( StringTable.tg(-1149629092), 0, head.GetProperty ( StringTable.tg(-1149629092), 0, typeof ( byte ) ) );
      result.SetProperty ( StringTable.tg(-1149628757), 0, head.GetProperty ( StringTable.tg(-1149628757), 0, typeof ( byte ) ) );
      result.SetProperty ( StringTable.tg(-1149628762), 0, head.GetProperty ( StringTable.tg(-1149628762), 0, typeof ( byte ) ) );
      result.SetProperty ( StringTable.tg(-1149629184), 0, tail.GetProperty ( StringTable.tg(-1149629153), 2, typeof ( byte ) ) );
      result.SetProperty ( StringTable.tg(-1149628747), 0, tail.GetProperty ( StringTable.tg(-1149629153), 3, typeof ( byte ) ) );
      result.SetProperty ( StringTable.tg(-1149628800), 0, tail.GetProperty ( StringTable.tg(-1149629153), 4, typeof ( byte ) ) );
      result.SetProperty ( StringTable.tg(-1149628769), 0, tail.GetProperty ( StringTable.tg(-1149629153), 5, typeof ( byte ) ) );
      result.SetProperty ( StringTable.tg(-1149628694), 0, tail.GetProperty ( StringTable.tg(-1149629153), 6, typeof ( byte ) ) );
      result.SetProperty ( StringTable.tg(-1149628679), 0, tail.GetProperty ( StringTable.tg(-1149629153), 7, typeof ( byte ) ) );
      result.SetProperty ( StringTable.tg(-1149628681), 0, tail.GetProperty ( StringTable.tg(-1149629153), 8, typeof ( byte ) ) );
      // Five further properties are set to 0 rather than copied.
      result.SetProperty ( StringTable.tg(-1149628731), 0, 0 );
      result.SetProperty ( StringTable.tg(-1149628717), 0, 0 );
      result.SetProperty ( StringTable.tg(-1149628895), 0, 0 );
      result.SetProperty ( StringTable.tg(-1149628865), 0, 0 );
      result.SetProperty ( StringTable.tg(-1149628915), 0, 0 );
      merged = result;
      return true;
   }

   /// <summary>
   /// Walks every slot outside the current free range in ring order, starting just above it; with
   /// 10 slots and range 5 to 7 it visits 8, 9, 0, 1, 2, 3, 4. As an iterator, it reads the range
   /// and slot state only when enumeration starts.
   /// </summary>
   private IEnumerable<KeyValuePair<int, IMessage>> EnumerateRuns ()
   {
      var range = FindFreeRange ();
      for (int index = range.Value + 1; index < range.Key + GetSlotCount (); index++) {
         IMessage merged = null;
         // TryMergeMessages runs only for used, non-null slots. A failed merge yields the slot
         // with its index. A successful merge yields nothing here and leaves the result in merged;
         // the last slot has already been yielded on its own.
         if (usedSlots[index % GetSlotCount ()] && slots[index % GetSlotCount ()] != null && !TryMergeMessages ( new KeyValuePair<int, IMessage> ( index - 1, slots[(index - 1 + GetSlotCount ()) % GetSlotCount ()] ), new KeyValuePair<int, IMessage> ( index, slots[index % GetSlotCount ()] ), out merged )) yield return new KeyValuePair<int, IMessage> ( index % GetSlotCount (), slots[index % GetSlotCount ()] );

         if (merged == null) continue;
         // Key -1 marks a merged message that takes slot 0's place.
         yield return new KeyValuePair<int, IMessage> ( -1, merged );
      }
   }

   /// <summary>
   /// Subclasses supply the message ids for the fetch request, the cursor header part, the claim
   /// request and each slot part.
   /// </summary>
   protected abstract string GetFetchMessageId();

   protected abstract string GetHeaderMessageId();

   protected abstract string GetClaimMessageId();

   protected abstract string GetSlotMessageId();

   /// <summary>
   /// Counts the bits still false, that is, slots that were neither received, claimed nor excluded
   /// at construction.
   /// </summary>
   internal int CountFreeSlots ()
   {
      int free = 0;
      for (int slot = 0; slot < GetSlotCount(); slot++) { if (!usedSlots[slot]) free++; }
      return free;
   }

   /// <summary>
   /// Returns the lazy sequence from EnumerateRuns, so each enumeration rescans the current slot
   /// state.
   /// </summary>
   internal IEnumerable<KeyValuePair<int, IMessage>> EnumerateGaps ()
   {
      return EnumerateRuns ();
   }

   /// <summary>
   /// Finds the first free slot going down from startIndex, and failing that, going down from the
   /// top of the ring to just above startIndex; that slot is the high end. The low end then extends
   /// downward over free slots, never past slot 0 and to at most 8 slots in total. With 10 slots,
   /// startIndex 3 and slots 4 and 5 used, it returns 0 to 3.
   /// </summary>
   private KeyValuePair<int, int> FindFreeRange ()
   {
      int low = startIndex;
      for (; low >= 0 && usedSlots[low]; low--) { }
      if (low < 0) {
         low = GetSlotCount () - 1;
         for (; low > startIndex && usedSlots[low]; low--) { }
      }

      // The scan ends on a used slot only when no slot is free, and (-1, -1) signals that.
      if (usedSlots[low]) return new KeyValuePair<int, int> ( -1, -1 );
      int high = low;
      for (; low > 0 && (high - (low - 1) + 1 <= 8 && !usedSlots[low - 1]); low--) { }
      return new KeyValuePair<int, int> ( low, high );
   }
}
