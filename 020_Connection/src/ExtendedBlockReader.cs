/*
 * Gives BlockReader a fixed set of message ids for the fetch, header, claim and slot messages; all
 * ring handling is inherited.
 */
using SYTELOR.Panel.Connection;

internal sealed class ExtendedBlockReader : BlockReader
{
   internal ExtendedBlockReader ( CDC4Connection owner, Ace.IMessage header ) : base ( owner, header )
   {
   }

   protected override string GetFetchMessageId ()
   {
      return StringTable.tg(-1149629297);
   }

   protected override string GetHeaderMessageId ()
   {
      // Only a first response part with this id is read as a cursor update in ClaimRangeAsync.
      return StringTable.tg(-1149629236);
   }

   protected override string GetClaimMessageId ()
   {
      return StringTable.tg(-1149629213);
   }

   protected override string GetSlotMessageId ()
   {
      // Response parts with any other id are ignored when slots are collected.
      return StringTable.tg(-1149629405);
   }
}
