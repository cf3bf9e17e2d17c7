using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DatabaseProvider;
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.Dbg;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

#if OBFUSCATOR_RUNTIME // block cache of the obfuscator's resource decryption; its other half is not in the tree and nothing else uses it
internal sealed partial class BlockCache
{
	public BlockCache(EncoderDefaults defaults)
	{
		this.defaults = defaults;
	}

	/// <summary>
	/// Double-checked lazy setup. The volatile flag is written last, so a reader that sees true
	/// also sees every array and dictionary built above it.
	/// </summary>
	private void EnsureInitialized()
	{
		if (Volatile.Read(ref this.initialized))
		{
			return;
		}
		object o = this.syncRoot;
		lock (o)
		{
			if (!Volatile.Read(ref this.initialized))
			{
				// The entry slots are fixed at the block length. Put evicts among these slots and
				// never grows them.
				this.entries = new CacheEntry[this.defaults.GetBlockLength()];
				for (int i = 0; i < this.defaults.GetBlockLength(); i++)
				{
					this.entries[i] = new CacheEntry();
				}
				this.entryIndex = new Dictionary<int, CacheEntry>();
				this.blocks = new Dictionary<int, WeakReference>();
				this.blockLock = new object();
				this.blockCapacity = this.defaults.GetRetries();
				this.recentBlocks = new object[this.defaults.GetThreads()];
				Volatile.Write(ref this.initialized, true);
			}
		}
	}

	/// <summary>
	/// Inserts or refreshes an entry, evicting the slot with the oldest LastUsed. Freshly created
	/// slots all share the default timestamp, so slot 0 fills first and the others follow by scan
	/// order.
	/// </summary>
	public void Put(CacheEntry entry)
	{
		this.EnsureInitialized();
		object o = this.syncRoot;
		lock (o)
		{
			CacheEntry cached;
			if (this.entryIndex.TryGetValue(entry.Key, out cached) && cached != null)
			{
				// A known key only gets its timestamp refreshed. The payload is not copied again.
				cached.LastUsed = entry.LastUsed;
			}
			else
			{
				int num = 0;
				DateTime oldest = this.entries[0].LastUsed;
				for (int i = 1; i < this.defaults.GetBlockLength(); i++)
				{
					if (this.entries[i].LastUsed < oldest)
					{
						num = i;
						oldest = this.entries[i].LastUsed;
					}
				}
				cached = this.entries[num];
				bool flag2 = cached.Data == null;
				if (flag2)
				{
					// Slot buffers are allocated once, at MaxCount bytes, and reused. CopyEntry
					// always copies that full length, so every entry's Data must be at least
					// MaxCount long.
					cached.Data = new byte[this.defaults.GetMaxCount()];
				}
				else
				{
					// The evicted key is left in the index as null rather than removed. Lookups
					// treat null as a miss, and the nulls are purged in bulk later.
					this.entryIndex[cached.Key] = null;
				}
				this.CopyEntry(entry, cached);
				this.entryIndex[cached.Key] = cached;
				// Purges stale keys once the index holds more than twice the slot count. For
				// example, 64 slots allow up to 128 keys before the sweep.
				bool flag4 = this.entryIndex.Count > this.defaults.GetBlockLength() * 2;
				if (flag4)
				{
					this.RemoveEmptyEntries();
				}
			}
		}
	}

	private void RemoveEmptyEntries()
	{
		Dictionary<int, CacheEntry> dictionary = this.entryIndex;
		List<int> list = new List<int>();
		foreach (KeyValuePair<int, CacheEntry> keyValuePair in dictionary)
		{
			bool flag = keyValuePair.Value == null;
			if (flag)
			{
				list.Add(keyValuePair.Key);
			}
		}
		foreach (int key in list)
		{
			dictionary.Remove(key);
		}
	}

	/// <summary>
	/// Copies a hit into the caller's entry, whose Data must already hold MaxCount bytes. It
	/// returns false before the first Put ever ran.
	/// </summary>
	public bool TryGetEntry(int key, ref CacheEntry target)
	{
		bool flag = !Volatile.Read(ref this.initialized);
		bool result;
		if (flag)
		{
			result = false;
		}
		else
		{
			object o = this.syncRoot;
			lock (o)
			{
				CacheEntry cached;
				bool flag3 = this.entryIndex.TryGetValue(key, out cached) && cached != null;
				if (flag3)
				{
					this.CopyEntry(cached, target);
					result = true;
				}
				else
				{
					result = false;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Stamps the source with the current time before copying. A hit in TryGetEntry therefore also
	/// marks the cached slot as recently used, which protects it from eviction.
	/// </summary>
	private void CopyEntry(CacheEntry source, CacheEntry target)
	{
		source.LastUsed = DateTime.UtcNow;
		target.Key = source.Key;
		target.Size = source.Size;
		target.LastUsed = source.LastUsed;
		Buffer.BlockCopy(source.Data, 0, target.Data, 0, this.defaults.GetMaxCount());
	}

	/// <summary>
	/// Keeps strong references to the last N distinct blocks, N being the thread count from the
	/// defaults, in a round-robin ring. A block already in the ring is not added twice, and its
	/// slot stays where it is.
	/// </summary>
	private void KeepAlive(object block)
	{
		for (int i = 0; i < this.recentBlocks.Length; i++)
		{
			if (this.recentBlocks[i] == block)
			{
				return;
			}
		}
		this.recentBlocks[this.recentIndex] = block;
		this.recentIndex++;
		bool flag5 = this.recentIndex == this.recentBlocks.Length;
		if (flag5)
		{
			this.recentIndex = 0;
		}
	}

	/// <summary>
	/// Rebuilds the map with live references only, once it reaches capacity. The new capacity is
	/// twice the survivors, with a floor of 10. For example, 7 live blocks give a capacity of 14,
	/// and 3 give 10.
	/// </summary>
	private void PruneBlocks()
	{
		bool flag = this.blocks.Count >= this.blockCapacity;
		if (flag)
		{
			Dictionary<int, WeakReference> dictionary = new Dictionary<int, WeakReference>();
			foreach (KeyValuePair<int, WeakReference> keyValuePair in this.blocks)
			{
				bool isAlive = keyValuePair.Value.IsAlive;
				if (isAlive)
				{
					dictionary.Add(keyValuePair.Key, keyValuePair.Value);
				}
			}
			this.blocks = dictionary;
			this.blockCapacity = Math.Max(dictionary.Count * 2, 10);
		}
	}

	/// <summary>
	/// Stores a block under a key. A weak reference lets the GC reclaim blocks no longer pinned by
	/// the recent-block ring, so a block may vanish between calls.
	/// </summary>
	public void Store(int key, byte[] buffer, int offset, int count, bool complete)
	{
		this.EnsureInitialized();
		object o = this.blockLock;
		lock (o)
		{
			BlockCache.CachedBlock block;
			WeakReference weakReference;
			bool flag2 = this.blocks.TryGetValue(key, out weakReference) && (block = (weakReference.Target as BlockCache.CachedBlock)) != null;
			if (flag2)
			{
				// An existing live block is replaced only when the new data is longer. A shorter
				// or equal store for the same key keeps the larger cached copy.
				bool flag3 = block.data.Length >= count;
				if (!flag3)
				{
					block.Set(buffer, offset, count, complete);
				}
			}
			else
			{
				// Dead references are pruned only when a new key is added, so lookups of existing
				// keys never pay for the scan.
				this.PruneBlocks();
				block = new BlockCache.CachedBlock(buffer, offset, count, complete);
				this.blocks[key] = new WeakReference(block);
			}
			// Every stored or read block goes into the ring of strong references. The most
			// recently touched blocks then stay alive even with no other holder.
			this.KeepAlive(block);
		}
	}

	/// <summary>
	/// Copies a cached block into the caller's buffer. It returns false before first
	/// initialization, on a missing or collected block, or when the block is shorter than requested
	/// and not marked complete.
	/// </summary>
	public bool TryRead(int key, byte[] buffer, int offset, int count, out int read)
	{
		read = 0;
		bool flag = !Volatile.Read(ref this.initialized);
		bool result;
		if (flag)
		{
			result = false;
		}
		else
		{
			object o = this.blockLock;
			lock (o)
			{
				BlockCache.CachedBlock block;
				WeakReference weakReference;
				bool flag3 = this.blocks.TryGetValue(key, out weakReference);
				if (flag3)
				{
					block = (weakReference.Target as BlockCache.CachedBlock);
				}
				else
				{
					block = null;
				}
				bool flag4 = block == null;
				if (flag4)
				{
					result = false;
				}
				else
				{
					int num = block.data.Length;
					// With enough cached data, exactly count bytes are copied. A complete but
					// shorter block yields only its own length, and read reports that smaller
					// number.
					read = count;
					bool flag5 = num < count;
					if (flag5)
					{
						bool flag6 = !block.isComplete;
						if (flag6)
						{
							return false;
						}
						read = num;
					}
					Buffer.BlockCopy(block.data, 0, buffer, offset, read);
					this.KeepAlive(block);
					result = true;
				}
			}
		}
		return result;
	}

	private readonly object syncRoot = new object();

	private CacheEntry[] entries;

	private Dictionary<int, CacheEntry> entryIndex;

	private bool initialized;

	private EncoderDefaults defaults;

	private Dictionary<int, WeakReference> blocks;

	private object blockLock;

	private int blockCapacity;

	private object[] recentBlocks;

	private int recentIndex;

	private sealed partial class CachedBlock
	{
		public CachedBlock()
		{
		}

		public CachedBlock(byte[] buffer, int offset, int count, bool complete)
		{
			this.Set(buffer, offset, count, complete);
		}

		public byte[] data;

		public bool isComplete;
	}
}
#endif

#if OBFUSCATOR_RUNTIME // value cells of the obfuscator's IL interpreter; their base types are not in the tree and nothing else uses them
internal sealed class Int16Value : StackValue
{
	private short value;

	public Int16Value() : base(5)
	{
	}

	public short Value()
	{
		return this.value;
	}

	public void Value(short value)
	{
		this.value = value;
	}

	public override object BoxedValue
	{
		get
		{
			return this.Value();
		}
		set
		{
			// Integral and floating inputs use unchecked casts. Out-of-range values wrap, and
			// fractions truncate toward zero. For example, an int of 70000 gives 4464, and 3.9
			// gives 3. Other types go through Convert, which throws on overflow.
			if (value is int)
			{
				this.Value((short)((int)value));
			}
			else
			{
				bool flag = value is long;
				if (flag)
				{
					this.Value((short)((long)value));
				}
				else
				{
					bool flag2 = value is ushort;
					if (flag2)
					{
						this.Value((short)((ushort)value));
					}
					else
					{
						bool flag3 = value is uint;
						if (flag3)
						{
							this.Value((short)((uint)value));
						}
						else
						{
							bool flag4 = value is ulong;
							if (flag4)
							{
								this.Value((short)((ulong)value));
							}
							else
							{
								bool flag5 = value is float;
								if (flag5)
								{
									this.Value((short)((float)value));
								}
								else
								{
									bool flag6 = value is double;
									if (flag6)
									{
										this.Value((short)((double)value));
									}
									else
									{
										this.Value(Convert.ToInt16(value));
									}
								}
							}
						}
					}
				}
			}
		}
	}

	public override StackValue Clone()
	{
		Int16Value copy = new Int16Value();
		copy.Value(this.value);
		copy.SetFlags(this.GetFlags());
		return copy;
	}

	/// <summary>
	/// Copies the flags, then the value, from any supported kind. Numeric kinds narrow with
	/// unchecked casts, while object and enum kinds use Convert and can throw. An unsupported kind
	/// throws and leaves the flags already overwritten.
	/// </summary>
	public override StackValue Assign(StackValue other)
	{
		this.SetFlags(other.GetFlags());
		switch (other.GetKind())
		{
			case 1:
				this.Value((short)((SByteValue)other).GetValue());
				break;
			case 5:
				this.Value(((Int16Value)other).Value());
				break;
			case 7:
				this.Value((short)((IndexOperand)other).GetValue());
				break;
			case 10:
				this.Value((short)((Int32Node)other).Value());
				break;
			case 11:
				this.Value(Convert.ToInt16(((ObjectValue2)other).Value()));
				break;
			case 14:
				this.Value((short)((UInt64Value)other).Value());
				break;
			case 15:
				this.Value((short)((UShortValue)other).GetValue());
				break;
			case 16:
				this.Value((short)((SingleNode)other).Value());
				break;
			case 17:
				this.Value((short)((DoubleValue)other).GetValue());
				break;
			case 19:
				// A boolean becomes 1 or 0.
				this.Value((short)Convert.ToByte(((BooleanOperand)other).GetValue()));
				break;
			case 21:
				this.Value(Convert.ToInt16(((EnumOperand)other).GetValue()));
				break;
			case 22:
				this.Value((short)((Int64Value)other).GetValue());
				break;
			case 24:
				this.Value((short)((UInt32Operand)other).GetValue());
				break;
			case 26:
				this.Value((short)(int)((IntPtrValue)other).Handle());
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
#endif

internal sealed class PanelAccountCodeHelper : IUdAccountCodeHelper
{
	private readonly IUdDbConnectionFactory connectionFactory;

	private readonly IUdFailureLog failureLog;

	private PanelAccountCodeHelper(IUdDbConnectionFactory connectionFactory, IUdFailureLog failureLog)
	{
		this.connectionFactory = connectionFactory;
		this.failureLog = failureLog;
	}

	/// <summary>
	/// Returns null when the query yields no row, and an empty string when the query throws.
	/// Callers can tell these two cases apart.
	/// </summary>
	string IUdAccountCodeHelper.GetPanelAccountCode(int panelId)
	{
		try
		{
			using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = StringLookup.Get(-1350923091);
					dbCommand.AddParameter(StringLookup.Get(-1350923232), DbType.Int32).Value = panelId;
					using (IDataReader dataReader = dbCommand.ExecuteReader())
					{
						if (dataReader.Read())
						{
							return dataReader.GetValue(0) as string;
						}
					}
					return null;
				}
			}
		}
		catch (Exception ex)
		{
			if (this.failureLog.LogOn)
			{
				this.failureLog.Write(string.Format(StringLookup.Get(-1350923182), panelId, ex));
			}
			return string.Empty;
		}
	}

	string IUdAccountCodeHelper.GetPanelName(int panelId)
	{
		try
		{
			using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = StringLookup.Get(-1350925414);
					dbCommand.AddParameter(StringLookup.Get(-1350925346), DbType.Int32).Value = panelId;
					// A DBNull result fails the string cast. The exception is caught, and the
					// method returns an empty string.
					return (string)dbCommand.ExecuteScalar();
				}
			}
		}
		catch (Exception ex)
		{
			if (this.failureLog.LogOn)
			{
				this.failureLog.Write(string.Format(StringLookup.Get(-1350925356), panelId, ex));
			}
			return string.Empty;
		}
	}
}

internal static class TypeEqualityHelper
{
	/// <summary>
	/// Compares shapes structurally. References, pointers and arrays must match in kind, with
	/// arrays also matching in rank, and their element types recurse. Constructed generics reduce
	/// to their definitions, so List&lt;int&gt; and List&lt;string&gt; count as the same type.
	/// </summary>
	public static bool IsSameType(Type first, Type second)
	{
		bool result;
		if (first == second)
		{
			result = true;
		}
		else
		{
			// Two nulls were already equal by the identity check above. A single null is never
			// equal to anything.
			bool flag = first == null || second == null;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool isByRef = first.IsByRef;
				if (isByRef)
				{
					bool flag2 = !second.IsByRef;
					if (flag2)
					{
						result = false;
					}
					else
					{
						result = TypeEqualityHelper.IsSameType(first.GetElementType(), second.GetElementType());
					}
				}
				else
				{
					bool isByRef2 = second.IsByRef;
					if (isByRef2)
					{
						result = false;
					}
					else
					{
						bool isPointer = first.IsPointer;
						if (isPointer)
						{
							bool flag3 = !second.IsPointer;
							if (flag3)
							{
								return false;
							}
							return TypeEqualityHelper.IsSameType(first.GetElementType(), second.GetElementType());
						}
						else
						{
							bool isPointer2 = second.IsPointer;
							if (isPointer2)
							{
								result = false;
							}
							else
							{
								bool isArray = first.IsArray;
								if (isArray)
								{
									bool flag4 = !second.IsArray;
									if (flag4)
									{
										result = false;
									}
									else
									{
										bool flag5 = first.GetArrayRank() != second.GetArrayRank();
										if (flag5)
										{
											result = false;
										}
										else
										{
											result = TypeEqualityHelper.IsSameType(first.GetElementType(), second.GetElementType());
										}
									}
								}
								else
								{
									bool isArray2 = second.IsArray;
									if (isArray2)
									{
										result = false;
									}
									else
									{
										bool flag6 = first.IsGenericType && !first.IsGenericTypeDefinition;
										if (flag6)
										{
											first = first.GetGenericTypeDefinition();
										}
										bool flag7 = second.IsGenericType && !second.IsGenericTypeDefinition;
										if (flag7)
										{
											second = second.GetGenericTypeDefinition();
										}
										result = (first == second);
									}
								}
							}
						}
					}
				}
			}
		}
		return result;
	}
}

internal sealed class ApplicationEnvironmentInfo : IApplicationEnvironmentInfo
{
	private readonly IDatabaseProviderInitializer initializer;

	private ApplicationEnvironmentInfo(IDatabaseProviderInitializer initializer)
	{
		this.initializer = initializer;
	}

	int IApplicationEnvironmentInfo.DownloaderTypeDB
	{
		get
		{
			return (int)this.initializer.GetProvider().DownloaderTypeDB;
		}
	}

	string IApplicationEnvironmentInfo.DatabaseUID
	{
		get
		{
			return this.initializer.GetProvider().GetDatabaseUID(this.initializer.GetConnectionString());
		}
	}

	/// <summary>
	/// Returns -1 on any failure, so the caller can tell a failed query from a count of zero.
	/// </summary>
	int IApplicationEnvironmentInfo.GetCommServicesNumber()
	{
		int result;
		try
		{
			using (IDbConnection dbConnection = this.initializer.GetProvider().GetDbConnection(this.initializer.GetConnectionString()))
			{
				using (IDbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = ("select count(*) from information_schema.SYSTEM_SERVICES where CLASSID = 30");
					result = Convert.ToInt32(dbCommand.ExecuteScalar());
				}
			}
		}
		catch (Exception)
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Unlike the service count, errors propagate here. The cast also requires the provider to
	/// return a boxed Int32.
	/// </summary>
	int IApplicationEnvironmentInfo.GetDevicesNumber()
	{
		int result;
		using (IDbConnection dbConnection = this.initializer.GetProvider().GetDbConnection(this.initializer.GetConnectionString()))
		{
			using (IDbCommand dbCommand = dbConnection.CreateCommand())
			{
				dbCommand.CommandText = ("select count(*) from sys.sysdev where DEVICEID > 7 and DEVICEID < 1000");
				result = (int)dbCommand.ExecuteScalar();
			}
		}
		return result;
	}

	string IApplicationEnvironmentInfo.GetInformativeConnectionString(string connectionString)
	{
		return this.initializer.GetProvider().GetInformativeConnectionString(connectionString);
	}
}

#if OBFUSCATOR_RUNTIME // value cells of the obfuscator's IL interpreter; their base types are not in the tree and nothing else uses them
internal sealed class UInt64Value : StackValue
{
	private ulong value;

	public UInt64Value() : base(14)
	{
	}

	public ulong Value()
	{
		return this.value;
	}

	public void Value(ulong value)
	{
		this.value = value;
	}

	public override object BoxedValue
	{
		get
		{
			return this.Value();
		}
		set
		{
			// Signed inputs wrap with unchecked casts. For example, -1 becomes
			// 18446744073709551615. Other types go through Convert.ToUInt64, which throws on
			// negative or overflowing values.
			if (value is short)
			{
				this.Value((ulong)((short)value));
			}
			else
			{
				bool flag = value is int;
				if (flag)
				{
					this.Value((ulong)((int)value));
				}
				else
				{
					bool flag2 = value is long;
					if (flag2)
					{
						this.Value((ulong)((long)value));
					}
					else
					{
						bool flag3 = value is float;
						if (flag3)
						{
							this.Value((ulong)((float)value));
						}
						else
						{
							bool flag4 = value is double;
							if (flag4)
							{
								this.Value((ulong)((double)value));
							}
							else
							{
								this.Value(Convert.ToUInt64(value));
							}
						}
					}
				}
			}
		}
	}

	public override StackValue Clone()
	{
		UInt64Value copy = new UInt64Value();
		copy.Value(this.value);
		copy.SetFlags(this.GetFlags());
		return copy;
	}

	/// <summary>
	/// Same pattern as the other value kinds. The flags are copied first, even when the kind turns
	/// out to be unsupported and the method throws.
	/// </summary>
	public override StackValue Assign(StackValue other)
	{
		this.SetFlags(other.GetFlags());
		switch (other.GetKind())
		{
			case 1:
				this.Value((ulong)((SByteValue)other).GetValue());
				break;
			case 3:
				this.Value(((UIntPtrValue)other).Value().ToUInt64());
				break;
			case 5:
				this.Value((ulong)((Int16Value)other).Value());
				break;
			case 7:
				this.Value((ulong)((IndexOperand)other).GetValue());
				break;
			case 10:
				this.Value((ulong)((Int32Node)other).Value());
				break;
			case 11:
				this.Value(Convert.ToUInt64(((ObjectValue2)other).Value()));
				break;
			case 14:
				this.Value(((UInt64Value)other).Value());
				break;
			case 15:
				this.Value((ulong)((UShortValue)other).GetValue());
				break;
			case 16:
				this.Value((ulong)((SingleNode)other).Value());
				break;
			case 17:
				this.Value((ulong)((DoubleValue)other).GetValue());
				break;
			case 19:
				this.Value((ulong)Convert.ToByte(((BooleanOperand)other).GetValue()));
				break;
			case 21:
				this.Value(Convert.ToUInt64(((EnumOperand)other).GetValue()));
				break;
			case 22:
				this.Value((ulong)((Int64Value)other).GetValue());
				break;
			case 24:
				this.Value((ulong)((UInt32Operand)other).GetValue());
				break;
			case 26:
				this.Value((ulong)(long)((IntPtrValue)other).Handle());
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
#endif

internal sealed class ComparisonReportHelper : IUdComparisonReportHelper
{
	private ComparisonReportHelper(IUdDbConnectionFactory connectionFactory)
	{
		this.connectionFactory = connectionFactory;
	}

	/// <summary>
	/// Compares the stored restore point against a fresh device backup and returns the zipped HTML
	/// report. With no restore point, or an empty report, the restore point is deleted and null is
	/// returned. In that case the id passed to the delete is 0 when none was found.
	/// </summary>
	byte[] IUdComparisonReportHelper.CompareOrDeleteRestorePoint(IUdContext context)
	{
		bool flag = context == null;
		if (flag)
		{
			throw new ArgumentNullException();
		}
		int deviceIdentifier = context.Resolve<IUdContextInfo>().DeviceIdentifier;
		IUdManager manager = context.Resolve<IUdManager>();
		// One connection serves the lookup, the load and the delete. It is disposed in the finally
		// block on every path.
		IDbConnection dbConnection = this.connectionFactory.CreateConnection();
		byte[] result;
		try
		{
			int num;
			bool flag2 = ComparisonReportHelper.TryGetRestorePoint(dbConnection, deviceIdentifier, out num);
			if (flag2)
			{
				using (Stream stream = ComparisonReportHelper.LoadRestorePoint(dbConnection, deviceIdentifier, num))
				{
					using (Stream stream2 = ComparisonReportHelper.BackupCurrentDevice(manager, context))
					{
						using (MemoryStream memoryStream = new MemoryStream())
						{
							manager.GenerateCompareReport(context, UdReportType.HtmlCompareReport, "RestorePoint DB", stream, "Working DB", stream2, memoryStream, UdComparisonFlags.AlterProcedureAsBlock);
							bool flag4 = memoryStream.Length > 0L;
							if (flag4)
							{
								byte[] array = UdFiles.ZipByteArray(context.Resolve<IUdFailureLog>(), memoryStream.ToArray());
								result = array;
								return result;
							}
						}
					}
				}
			}
			ComparisonReportHelper.DeleteRestorePoint(dbConnection, deviceIdentifier, num);
			result = null;
		}
		finally
		{
			if (dbConnection != null)
			{
				dbConnection.Dispose();
			}
		}
		return result;
	}

	/// <summary>
	/// Both streams are returned as read-only copies of the captured bytes, so they outlive the
	/// temporary buffer that held them.
	/// </summary>
	private static Stream BackupCurrentDevice(IUdManager manager, IUdContext context)
	{
		Stream result;
		using (MemoryStream memoryStream = new MemoryStream())
		{
			manager.BackupDevice(context, memoryStream);
			result = new MemoryStream(memoryStream.ToArray(), false);
		}
		return result;
	}

	private static Stream LoadRestorePoint(IDbConnection connection, int deviceId, int restorePointId)
	{
		Stream result;
		using (MemoryStream memoryStream = new MemoryStream())
		{
			DeviceBackupTransaction.CopyDecompressedBackup(connection, deviceId, restorePointId, memoryStream);
			result = new MemoryStream(memoryStream.ToArray(), false);
		}
		return result;
	}

	private static void DeleteRestorePoint(IDbConnection connection, int deviceId, int restorePointId)
	{
		using (IDbCommand dbCommand = connection.CreateCommand())
		{
			dbCommand.CommandText = ("update system.devicetab set APPSETTINGS = ?? where DEVICEID = ??");
			dbCommand.AddParameter("?1", DbType.Int32).Value = restorePointId;
			dbCommand.AddParameter(StringLookup.Get(-1350912288), DbType.String, 255).Value = StringLookup.Get(-1350914000);
			dbCommand.AddParameter(StringLookup.Get(-1350912216), DbType.Int32).Value = deviceId;
			dbCommand.ExecuteNonQuery();
		}
	}

	private static bool TryGetRestorePoint(IDbConnection connection, int deviceId, out int restorePointId)
	{
		bool result;
		using (IDbCommand dbCommand = connection.CreateCommand())
		{
			dbCommand.CommandText = ("select s.DEVICE, s.DT, d.APPSETTINGS from system.syscatalog s, system.devicetab d where and RELID = ??");
			dbCommand.AddParameter(StringLookup.Get(-1350912288), DbType.String, 255).Value = StringLookup.Get(-1350914000);
			dbCommand.AddParameter(StringLookup.Get(-1350912216), DbType.Int32).Value = deviceId;
			using (IDataReader dataReader = dbCommand.ExecuteReader())
			{
				bool flag2 = dataReader.Read();
				if (flag2)
				{
					// The first two columns are read but not kept. Only the third column supplies
					// the id.
					dataReader.GetString(0);
					dataReader.GetDateTime(1);
					restorePointId = dataReader.GetInt32(2);
					return true;
				}
			}
		}
		restorePointId = 0;
		result = false;
		return result;
	}

	private readonly IUdDbConnectionFactory connectionFactory;
}

#if OBFUSCATOR_RUNTIME // value cells of the obfuscator's IL interpreter; their base types are not in the tree and nothing else uses them
internal sealed class UIntPtrValue : StackValue
{
	private UIntPtr value;

	public UIntPtrValue() : base(3)
	{
	}

	public UIntPtr Value()
	{
		return this.value;
	}

	public void Value(UIntPtr value)
	{
		this.value = value;
	}

	public override StackValue Clone()
	{
		UIntPtrValue copy = new UIntPtrValue();
		copy.Value(this.value);
		copy.SetFlags(this.GetFlags());
		return copy;
	}

	public override object BoxedValue
	{
		get
		{
			return this.Value();
		}
		set
		{
			// Only a boxed UIntPtr unboxes here. Any other boxed type throws InvalidCastException.
			this.Value((UIntPtr)value);
		}
	}

	public override StackValue Assign(StackValue other)
	{
		this.SetFlags(other.GetFlags());
		switch (other.GetKind())
		{
			case 3:
				this.Value(((UIntPtrValue)other).Value());
				break;
			case 7:
				this.Value((UIntPtr)(uint)((IndexOperand)other).GetValue());
				break;
			case 10:
				this.Value((UIntPtr)(ulong)((Int32Node)other).Value());
				break;
			case 11:
				this.Value((UIntPtr)((ObjectValue2)other).Value());
				break;
			case 14:
				this.Value((UIntPtr)((UInt64Value)other).Value());
				break;
			case 15:
				this.Value((UIntPtr)(uint)((UShortValue)other).GetValue());
				break;
			case 16:
				this.Value((UIntPtr)(ulong)((SingleNode)other).Value());
				break;
			case 17:
				this.Value((UIntPtr)(ulong)((DoubleValue)other).GetValue());
				break;
			case 21:
				this.Value(new UIntPtr(Convert.ToUInt64(((EnumOperand)other).GetValue())));
				break;
			case 22:
				this.Value((UIntPtr)(ulong)((Int64Value)other).GetValue());
				break;
			case 24:
				this.Value((UIntPtr)((UInt32Operand)other).GetValue());
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
#endif

/// <summary>
/// Counters may start and stop on any thread, because they only enqueue events. The open list and
/// the summaries are touched only inside Flush, which drains the queue in order, so a start is
/// always seen before its finish.
/// </summary>
internal sealed class TraceStatsWriter
{
	internal TraceStatsWriter(Stream output)
	{
		this.output = output;
		this.events = new ConcurrentQueue<Tuple<TraceStatsWriter.CounterEvent, TraceStatsWriter.TraceStatCounter>>();
		this.openCounters = new List<TraceStatsWriter.TraceStatCounter>();
		this.summaries = new Dictionary<string, TraceStatsWriter.TraceStatSummary>();
	}

	internal void Flush()
	{
		for (;;)
		{
			Tuple<TraceStatsWriter.CounterEvent, TraceStatsWriter.TraceStatCounter> tuple;
			bool flag = !this.events.TryDequeue(out tuple);
			if (flag)
			{
				break;
			}
			TraceStatsWriter.CounterEvent item = tuple.Item1;
			if (item != TraceStatsWriter.CounterEvent.Started)
			{
				if (item == TraceStatsWriter.CounterEvent.Finished)
				{
					this.Finish(tuple.Item2);
				}
			}
			else
			{
				this.AddOpen(tuple.Item2);
			}
		}
		StringBuilder stringBuilder = new StringBuilder();
		this.AppendSummaries(stringBuilder);
		this.AppendOpenCounters(stringBuilder);
		string s = stringBuilder.ToString();
		try
		{
			byte[] bytes = Encoding.UTF8.GetBytes(s);
			// Rewrites the whole report from offset 0, then truncates. A shorter report thus
			// leaves no tail from the previous one. Write errors are ignored.
			this.output.Seek(0L, SeekOrigin.Begin);
			this.output.Write(bytes, 0, bytes.Length);
			this.output.SetLength((long)bytes.Length);
		}
		catch (Exception)
		{
		}
	}

	internal ITraceStatCounter CreateCounter(string name)
	{
		TraceStatsWriter.TraceStatCounter counter = new TraceStatsWriter.TraceStatCounter(this, name);
		this.events.Enqueue(Tuple.Create<TraceStatsWriter.CounterEvent, TraceStatsWriter.TraceStatCounter>(TraceStatsWriter.CounterEvent.Started, counter));
		return counter;
	}

	private void OnCounterDisposed(TraceStatsWriter.TraceStatCounter counter)
	{
		this.events.Enqueue(Tuple.Create<TraceStatsWriter.CounterEvent, TraceStatsWriter.TraceStatCounter>(TraceStatsWriter.CounterEvent.Finished, counter));
	}

	private void AddOpen(TraceStatsWriter.TraceStatCounter counter)
	{
		this.openCounters.Add(counter);
	}

	/// <summary>
	/// The first finish seeds both min and max with its duration, and Add then counts it. The count
	/// is therefore at least 1 before any average is printed.
	/// </summary>
	private void Finish(TraceStatsWriter.TraceStatCounter counter)
	{
		this.openCounters.Remove(counter);
		TimeSpan timeSpan = counter.Elapsed;
		TraceStatsWriter.TraceStatSummary summary;
		bool flag = !this.summaries.TryGetValue(counter.Name, out summary);
		if (flag)
		{
			summary = new TraceStatsWriter.TraceStatSummary(counter.Name, timeSpan);
			this.summaries.Add(counter.Name, summary);
		}
		summary.Add(timeSpan);
	}

	private void AppendSummaries(StringBuilder builder)
	{
		builder.AppendLine("==========================================");
		builder.AppendLine("Performance Profiler data in milliseconds");
		builder.AppendLine("==========================================");
		builder.AppendLine();
		foreach (KeyValuePair<string, TraceStatsWriter.TraceStatSummary> keyValuePair in this.summaries.OrderBy((KeyValuePair<string, TraceStatsWriter.TraceStatSummary> x) => x.Key))
		{
			keyValuePair.Value.AppendTo(builder);
		}
		builder.AppendLine();
	}

	private void AppendOpenCounters(StringBuilder builder)
	{
		builder.AppendLine("==========================================");
		builder.AppendLine("Still open at the end of execution");
		builder.AppendLine("==========================================");
		builder.AppendLine();
		DateTime utcNow = DateTime.UtcNow;
		foreach (TraceStatsWriter.TraceStatCounter counter in this.openCounters.OrderBy((TraceStatsWriter.TraceStatCounter x) => x.StartTime))
		{
			// For a counter still open, the time shown is measured up to this flush, not its final
			// duration.
			TimeSpan timeSpan = utcNow - counter.StartTime;
			string text = counter.StartTime.ToString("HH:mm:ss");
			builder.AppendLine(string.Format("[ {0} ] <{1}> {2}", text, timeSpan, counter.Name));
		}
		builder.AppendLine();
	}

	private readonly Stream output;

	private readonly ConcurrentQueue<Tuple<TraceStatsWriter.CounterEvent, TraceStatsWriter.TraceStatCounter>> events;

	private readonly List<TraceStatsWriter.TraceStatCounter> openCounters;

	private readonly Dictionary<string, TraceStatsWriter.TraceStatSummary> summaries;

	private enum CounterEvent
	{
		Started = 1,
		Finished = 2
	}

	private sealed class TraceStatCounter : ITraceStatCounter, IDisposable
	{
		internal TraceStatCounter(TraceStatsWriter owner, string name)
		{
			this.owner = owner;
			this.name = name;
			this.startTime = DateTime.UtcNow;
			this.stopwatch = Stopwatch.StartNew();
		}

		internal string Name
		{
			get
			{
				return this.name;
			}
		}

		internal DateTime StartTime
		{
			get
			{
				return this.startTime;
			}
		}

		internal TimeSpan Elapsed
		{
			get
			{
				return this.stopwatch.Elapsed;
			}
		}

		/// <summary>
		/// Only the first dispose stops the stopwatch and reports the finish. Repeated disposes do
		/// nothing, so the summaries never count one run twice.
		/// </summary>
		public void Dispose()
		{
			bool flag = this.disposed != 0;
			if (!flag)
			{
				this.Stop();
				this.disposed = 1;
				this.owner.OnCounterDisposed(this);
			}
		}

		public void Leave()
		{
			this.Dispose();
		}

		private void Stop()
		{
			this.stopwatch.Stop();
		}

		private readonly TraceStatsWriter owner;

		private readonly Stopwatch stopwatch;

		private int disposed;

		private readonly string name;

		private readonly DateTime startTime;
	}

	private sealed class TraceStatSummary
	{
		internal TraceStatSummary(string name, TimeSpan first)
		{
			this.name = name;
			this.max = first;
			this.min = first;
		}

		/// <summary>
		/// For example, runs of 10, 30 and 20 ms give count 3, total 60, min 10, max 30 and avg 20.
		/// </summary>
		internal void Add(TimeSpan elapsed)
		{
			this.count += 1L;
			this.total += elapsed;
			this.max = ((this.max < elapsed) ? elapsed : this.max);
			this.min = ((elapsed < this.min) ? elapsed : this.min);
		}

		internal void AppendTo(StringBuilder builder)
		{
			builder.AppendFormat("[{0}]: (count: {1}) total: {2}, min: {3}, max: {4}, avg: {5}\r\n", new object[]
			{
				this.name,
				this.count,
				this.total.TotalMilliseconds,
				this.min.TotalMilliseconds,
				this.max.TotalMilliseconds,
				this.total.TotalMilliseconds / this.count
			});
		}

		private long count;

		private TimeSpan total;

		private TimeSpan max;

		private TimeSpan min;

		private readonly string name;
	}
}

#if OBFUSCATOR_RUNTIME // value cells of the obfuscator's IL interpreter; their base types are not in the tree and nothing else uses them
internal abstract class UnsupportedValue : StackValue
{
	public UnsupportedValue(int kind) : base(kind)
	{
	}

	/// <summary>
	/// Both accessors always throw, so callers must never box or unbox values of these kinds.
	/// </summary>
	public override object BoxedValue
	{
		get
		{
			throw new InvalidOperationException();
		}
		set
		{
			throw new InvalidOperationException();
		}
	}
}
#endif

internal sealed partial class FailureLogReader : IFailureLogReader
{
	private readonly DBProvider provider;

	private FailureLogReader(IDatabaseProviderInitializer initializer)
	{
		this.provider = initializer.GetProvider();
	}

	int IFailureLogReader.GetLastLogID()
	{
		return this.provider.GetLastLogID();
	}

}

internal static class VolatileHelper
{
	public static void CopyVolatile(ref byte value)
	{
		value = (byte)Volatile.Read(ref VolatileHelper.source);
		Volatile.Write(ref VolatileHelper.sink, (int)value);
	}

	public static void CopyVolatile(ref int value)
	{
		value = Volatile.Read(ref VolatileHelper.source);
		Volatile.Write(ref VolatileHelper.sink, value);
	}

	public static void CopyVolatile(ref long value)
	{
		value = (long)Volatile.Read(ref VolatileHelper.source);
		Volatile.Write(ref VolatileHelper.sink, (int)value);
	}

	public static void CopyVolatile(ref char value)
	{
		value = (char)Volatile.Read(ref VolatileHelper.source);
		Volatile.Write(ref VolatileHelper.sink, (int)value);
	}

	public static void ClearArray(Array array, int index, int length)
	{
		Array.Clear(array, index, length);
	}

	/// <summary>
	/// Clears only the length of the first dimension, counted from index 0.
	/// </summary>
	public static void ClearArray(Array array)
	{
		VolatileHelper.ClearArray(array, 0, array.GetLength(0));
	}

	private static int source;

	private static int sink;
}

#if OBFUSCATOR_RUNTIME // value cells of the obfuscator's IL interpreter; their base types are not in the tree and nothing else uses them
internal sealed class StringValue : StackValue
{
	private string value;

	public StringValue() : base(6)
	{
	}

	public string Value()
	{
		return this.value;
	}

	public void Value(string value)
	{
		this.value = value;
	}

	public override object BoxedValue
	{
		get
		{
			return this.Value();
		}
		set
		{
			this.Value((string)value);
		}
	}

	/// <summary>
	/// Only string and object kinds are accepted. The object case throws if the held object is not
	/// a string.
	/// </summary>
	public override StackValue Assign(StackValue other)
	{
		this.SetFlags(other.GetFlags());
		switch (other.GetKind())
		{
			case 6:
				this.Value(((StringValue)other).Value());
				break;
			case 11:
				this.Value((string)((ObjectValue2)other).Value());
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override StackValue Clone()
	{
		StringValue copy = new StringValue();
		copy.Value(this.value);
		copy.SetFlags(this.GetFlags());
		return copy;
	}
}
#endif

internal sealed class ContextBackup : IUdContextBackup
{
	private readonly IUdContext context;

	private readonly IRestorePointHelper restorePointHelper;

	private ContextBackup(IRestorePointHelper restorePointHelper, IUdContext context)
	{
		this.restorePointHelper = restorePointHelper;
		this.context = context;
	}

	/// <summary>
	/// Always prepares a temporary restore point for the held context, with the final argument
	/// null.
	/// </summary>
	IUdTransaction IUdContextBackup.RestorePoint(string name)
	{
		return this.restorePointHelper.Prepare(this.context, name, UdRestoreType.Temporary, null);
	}
}
