/*
 * Yields the occupied slots with their index in circular order, starting just after lastIndex and
 * wrapping round to it; with slotCount 4 and lastIndex 1, the order is 2, 3, 0, 1.
 */
using System.Collections.Generic;
using Ace;

internal abstract partial class MessageBuffer
{
	internal IEnumerable<KeyValuePair<int, IMessage>> EnumerateMessages()
	{
		for (int index = this.lastIndex + 1; index < this.slotCount; index++)
		{
			IMessage message = this.messages[index];
			if (message != null)
			{
				yield return new KeyValuePair<int, IMessage>(index, message);
			}
		}
		for (int index = 0; index <= this.lastIndex; index++)
		{
			IMessage message = this.messages[index];
			if (message != null)
			{
				yield return new KeyValuePair<int, IMessage>(index, message);
			}
		}
	}
}
