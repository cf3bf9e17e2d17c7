/*
 * Keeps two caches behind lazy initialization, each with its own lock. Packets live in a fixed
 * pool of settings.Dpi2 slots found by offset; storing a new offset overwrites the slot with the
 * oldest timestamp, and reading refreshes a slot. Byte blocks are kept per key through weak
 * references, and a small ring of recently used entries holds strong references so those survive
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RalroLin.Contract.CommunicationManager;

internal sealed partial class ConnectionCache
{
	public ConnectionCache(AppDefaults settings)
	{
		this.settings = settings;
	}

	/// <summary>
	/// Double-checked initialization: the volatile flag is written last, so a thread that sees it
	/// true also sees the arrays and dictionaries built inside the lock.
	/// </summary>
	private void EnsureInitialized()
	{
		if (!Volatile.Read(ref this.initialized))
		{
			lock (this.syncRoot)
			{
				if (Volatile.Read(ref this.initialized))
				{
					return;
				}
				this.entries = new PendingPacket[this.settings.Dpi2];
				for (int i = 0; i < this.settings.Dpi2; i++)
				{
					this.entries[i] = new PendingPacket();
				}
				this.entriesByOffset = new Dictionary<int, PendingPacket>();
				this.blocks = new Dictionary<int, WeakReference>();
				this.blockLock = new object();
				this.compactThreshold = this.settings.Spacing2;
				this.recentBlocks = new object[this.settings.Padding2];
				Volatile.Write(ref this.initialized, true);
			}
		}
	}

	public void Store(PendingPacket packet)
	{
		this.EnsureInitialized();
		lock (this.syncRoot)
		{
			PendingPacket entry;
			// A known offset only gets its timestamp refreshed from the incoming packet; its
			// stored bytes and length are not replaced.
			if (this.entriesByOffset.TryGetValue(packet.Offset, out entry) && entry != null)
			{
				entry.CreatedAtUtc = packet.CreatedAtUtc;
			}
			else
			{
				int index = 0;
				DateTime oldest = this.entries[0].CreatedAtUtc;
				for (int i = 1; i < this.settings.Dpi2; i++)
				{
					if (this.entries[i].CreatedAtUtc < oldest)
					{
						index = i;
						oldest = this.entries[i].CreatedAtUtc;
					}
				}
				entry = this.entries[index];
				if (entry.Data == null)
				{
					entry.Data = new byte[this.settings.Brightness2];
				}
				else
				{
					// The offset the reused slot held is mapped to null instead of removed,
					// leaving a tombstone that TryGet and Store skip.
					this.entriesByOffset[entry.Offset] = null;
				}
				this.CopyEntry(packet, entry);
				this.entriesByOffset[entry.Offset] = entry;
				// Tombstones are swept only once the map holds more than twice the slot count;
				// with Dpi2 = 4, the sweep runs when a ninth key appears.
				if (this.entriesByOffset.Count > this.settings.Dpi2 * 2)
				{
					this.RemoveEmptyEntries();
				}
			}
		}
	}

	private void RemoveEmptyEntries()
	{
		Dictionary<int, PendingPacket> dictionary = this.entriesByOffset;
		// Keys are collected first and removed afterwards because a Dictionary cannot be changed
		// while it is being enumerated.
		List<int> list = new List<int>();
		foreach (KeyValuePair<int, PendingPacket> keyValuePair in dictionary)
		{
			if (keyValuePair.Value == null)
			{
				list.Add(keyValuePair.Key);
			}
		}
		foreach (int key in list)
		{
			dictionary.Remove(key);
		}
	}

	public bool TryGet(int offset, ref PendingPacket packet)
	{
		if (!Volatile.Read(ref this.initialized))
		{
			return false;
		}
		lock (this.syncRoot)
		{
			PendingPacket entry;
			if (this.entriesByOffset.TryGetValue(offset, out entry) && entry != null)
			{
				this.CopyEntry(entry, packet);
				return true;
			}
		}
		return false;
	}

	private void CopyEntry(PendingPacket source, PendingPacket target)
	{
		// The source is stamped with the current time before copying, so a read through TryGet
		// also refreshes the cached slot and delays its eviction. Exactly Brightness2 bytes are
		// copied, so both Data arrays must hold at least that many.
		source.CreatedAtUtc = DateTime.UtcNow;
		target.Offset = source.Offset;
		target.Length = source.Length;
		target.CreatedAtUtc = source.CreatedAtUtc;
		Buffer.BlockCopy(source.Data, 0, target.Data, 0, this.settings.Brightness2);
	}

	private void Touch(object block)
	{
		// Does nothing if the block is already in the ring; otherwise it overwrites the ring slot
		// at the current index, dropping that strong reference.
		for (int i = 0; i < this.recentBlocks.Length; i++)
		{
			if (this.recentBlocks[i] == block)
			{
				return;
			}
		}
		this.recentBlocks[this.recentIndex] = block;
		this.recentIndex++;
		if (this.recentIndex == this.recentBlocks.Length)
		{
			this.recentIndex = 0;
		}
	}

	private void Compact()
	{
		// When the map reaches the threshold, dead references are dropped and the threshold is
		// reset to twice the survivors, at least 10; for example, 7 live of 30 gives 14.
		if (this.blocks.Count >= this.compactThreshold)
		{
			Dictionary<int, WeakReference> dictionary = new Dictionary<int, WeakReference>();
			foreach (KeyValuePair<int, WeakReference> keyValuePair in this.blocks)
			{
				if (keyValuePair.Value.IsAlive)
				{
					dictionary.Add(keyValuePair.Key, keyValuePair.Value);
				}
			}
			this.blocks = dictionary;
			this.compactThreshold = Math.Max(dictionary.Count * 2, 10);
		}
	}

	public void StoreBlock(int key, byte[] data, int offset, int count, bool complete)
	{
		this.EnsureInitialized();
		lock (this.blockLock)
		{
			WeakReference weakReference;
			ConnectionCache.CacheEntry entry;
			if (this.blocks.TryGetValue(key, out weakReference) && (entry = weakReference.Target as ConnectionCache.CacheEntry) != null)
			{
				// A live entry is reassigned only when the new count exceeds its current data
				// length, so a shorter block never replaces a longer one.
				if (entry.data.Length < count)
				{
					entry.Assign(data, offset, count, complete);
				}
			}
			else
			{
				this.Compact();
				entry = new ConnectionCache.CacheEntry(data, offset, count, complete);
				this.blocks[key] = new WeakReference(entry);
			}
			this.Touch(entry);
		}
	}

	public bool TryReadBlock(int key, byte[] buffer, int offset, int count, out int read)
	{
		read = 0;
		if (!Volatile.Read(ref this.initialized))
		{
			return false;
		}
		lock (this.blockLock)
		{
			WeakReference weakReference;
			if (!this.blocks.TryGetValue(key, out weakReference))
			{
				return false;
			}
			ConnectionCache.CacheEntry entry = weakReference.Target as ConnectionCache.CacheEntry;
			if (entry == null)
			{
				return false;
			}
			// Example: asking for 100 bytes from a 60-byte entry returns false unless the entry is
			// complete, and then reads 60.
			int available = entry.data.Length;
			read = count;
			if (available < count)
			{
				if (!entry.complete)
				{
					return false;
				}
				read = available;
			}
			Buffer.BlockCopy(entry.data, 0, buffer, offset, read);
			this.Touch(entry);
			return true;
		}
	}

	private readonly object syncRoot = new object();

	private PendingPacket[] entries;

	private Dictionary<int, PendingPacket> entriesByOffset;

	private bool initialized;

	private readonly AppDefaults settings;

	private Dictionary<int, WeakReference> blocks;

	private object blockLock;

	private int compactThreshold;

	private object[] recentBlocks;

	private int recentIndex;

	private sealed partial class CacheEntry
	{
		public CacheEntry()
		{
		}

		public CacheEntry(byte[] data, int offset, int count, bool complete)
		{
			this.Assign(data, offset, count, complete);
		}

		public byte[] data;

		public bool complete;
	}
}
