/*
 * Exposes users as a read-only dictionary whose key is a user index and whose value is that user's
 * property data. The index is resolved to a user id through usersIndex. On first access, each
 * user's raw property bytes are read once through service.ReadPluginProperties and then cached by
 * user id. Each cached item holds only bytes and calls back into Deserialize, which picks a
 * serializer by property identifier from the common list or the custom list. Every mutating member
 * throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UdPluginApi.Utilities.CommonUsers;


namespace GUIClient.CommonUsers
{
	internal class CommonUsersCollection : IDictionary<int, IUdCommonUserData>
	{
		private readonly CommonUserService service;
		private readonly int customId;
		private readonly IDictionary<int, CommonUserSerializer> common;
		private readonly IDictionary<int, CommonUserSerializer> custom;
		/// <summary>
		/// This cache is keyed by user id, not by dictionary key. A null entry records a failed
		/// read.
		/// </summary>
		private readonly IDictionary<int, CommonUsersCollectionItem> lazyItems;
		/// <summary>
		/// This is a private copy, so later changes to the caller's map don't change Count or the
		/// keys. It maps dictionary key (user index) to user id.
		/// </summary>
		private readonly IDictionary<int, int> usersIndex;

		internal CommonUsersCollection(CommonUserService service, int customId, IEnumerable<IUdCommonUserProperty> customProps, IDictionary<int, int> usersIndex)
		{
			this.service = service;
			this.customId = customId;

			common = CreateSerializers(CommonUserProperty.List());
			custom = CreateSerializers(customProps);

			lazyItems = new Dictionary<int, CommonUsersCollectionItem>();
			this.usersIndex = new Dictionary<int, int>(usersIndex);
		}

		internal object Deserialize(bool custom, int id, byte[] data)
		{
			CommonUserSerializer serializer;
			// A property id with no serializer in the chosen list gets its raw bytes back
			// unchanged.
			if (!(custom ? this.custom : common).TryGetValue(id, out serializer)) {
				return data;
			}

			return serializer.Deserialize(data);
		}

		private static IDictionary<int, CommonUserSerializer> CreateSerializers(IEnumerable<IUdCommonUserProperty> props)
		{
			if (props == null) {
				return null;
			}

			var d = new Dictionary<int, CommonUserSerializer>();
			foreach (var i in props) {
				// When identifiers repeat, the first property wins and later duplicates are
				// ignored.
				if (!d.ContainsKey(i.Identifier)) {
					d.Add(i.Identifier, new CommonUserSerializer(i));
				}
			}

			return d;
		}

		private IUdCommonUserData GetItem(int userId, int userIndex)
		{
			// The lock makes concurrent first accesses for one user trigger a single read, and
			// every caller gets the same instance.
			lock (lazyItems) {
				CommonUsersCollectionItem item;
				if (!lazyItems.TryGetValue(userId, out item)) {
					var common = new Dictionary<int, byte[]>();
					var custom = new Dictionary<int, byte[]>();
					// If the read fails, null is cached, so later lookups for that user return
					// null without reading again.
					item = service.ReadPluginProperties(customId, userId, userIndex, common, custom) ? new CommonUsersCollectionItem(this, common, custom) : null;
					lazyItems.Add(userId, item);
				}

				return item;
			}
		}

		#region IDictionary<int, IUdCommonUserData>

		IUdCommonUserData IDictionary<int, IUdCommonUserData>.this[int key]
		{
			get
			{
				// A key that is not in usersIndex throws KeyNotFoundException before anything is
				// read.
				return GetItem(usersIndex[key], key);
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		int ICollection<KeyValuePair<int, IUdCommonUserData>>.Count
		{
			get
			{
				return usersIndex.Count;
			}
		}

		bool ICollection<KeyValuePair<int, IUdCommonUserData>>.IsReadOnly
		{
			get
			{
				return true;
			}
		}

		ICollection<int> IDictionary<int, IUdCommonUserData>.Keys
		{
			get
			{
				// Returns a snapshot of the keys, so it doesn't follow the dictionary and can't be
				// used to modify it.
				return usersIndex.Keys.ToList().AsReadOnly();
			}
		}

		ICollection<IUdCommonUserData> IDictionary<int, IUdCommonUserData>.Values
		{
			get
			{
				// Reading Values loads every user that is not yet cached, one read per user.
				return usersIndex.Select(i => GetItem(i.Value, i.Key)).ToList().AsReadOnly();
			}
		}

		void ICollection<KeyValuePair<int, IUdCommonUserData>>.Add(KeyValuePair<int, IUdCommonUserData> item)
		{
			throw new NotSupportedException();
		}

		void IDictionary<int, IUdCommonUserData>.Add(int key, IUdCommonUserData value)
		{
			throw new NotSupportedException();
		}

		void ICollection<KeyValuePair<int, IUdCommonUserData>>.Clear()
		{
			throw new NotSupportedException();
		}

		bool ICollection<KeyValuePair<int, IUdCommonUserData>>.Contains(KeyValuePair<int, IUdCommonUserData> item)
		{
			// The value is compared by reference with the cached item. It only matches an instance
			// that this collection has handed out.
			return usersIndex.ContainsKey(item.Key) && item.Value == GetItem(usersIndex[item.Key], item.Key);
		}

		bool IDictionary<int, IUdCommonUserData>.ContainsKey(int key)
		{
			return usersIndex.ContainsKey(key);
		}

		void ICollection<KeyValuePair<int, IUdCommonUserData>>.CopyTo(KeyValuePair<int, IUdCommonUserData>[] array, int arrayIndex)
		{
			foreach (var i in usersIndex) {
				// Writes Count pairs starting at arrayIndex, loading each user's data as it goes.
				array[arrayIndex++] = new KeyValuePair<int, IUdCommonUserData>(i.Key, GetItem(i.Value, i.Key));
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			foreach (var i in usersIndex) {
				yield return new KeyValuePair<int, IUdCommonUserData>(i.Key, GetItem(i.Value, i.Key));
			}
		}

		IEnumerator<KeyValuePair<int, IUdCommonUserData>> IEnumerable<KeyValuePair<int, IUdCommonUserData>>.GetEnumerator()
		{
			foreach (var i in usersIndex) {
				yield return new KeyValuePair<int, IUdCommonUserData>(i.Key, GetItem(i.Value, i.Key));
			}
		}

		bool ICollection<KeyValuePair<int, IUdCommonUserData>>.Remove(KeyValuePair<int, IUdCommonUserData> item)
		{
			throw new NotSupportedException();
		}

		bool IDictionary<int, IUdCommonUserData>.Remove(int key)
		{
			throw new NotSupportedException();
		}

		bool IDictionary<int, IUdCommonUserData>.TryGetValue(int key, out IUdCommonUserData value)
		{
			int index;
			// A missing key yields false and a null value without touching the service.
			var r = usersIndex.TryGetValue(key, out index);
			value = r ? GetItem(index, key) : null;
			return r;
		}

		#endregion
	}
}
