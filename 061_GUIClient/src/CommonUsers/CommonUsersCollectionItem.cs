/*
 * Holds one user's raw property bytes, kept in separate common and custom maps copied at
 * construction. Each GetProperty call decodes afresh through the owner's serializers. An absent id
 * or a null entry gives null, and an id with no serializer gives the bytes themselves.
 */
using System.Collections.Generic;
using UdPluginApi.Utilities.CommonUsers;


namespace GUIClient.CommonUsers
{
	internal class CommonUsersCollectionItem : IUdCommonUserData
	{
		private readonly CommonUsersCollection owner;
		private readonly IDictionary<int, byte[]> common;
		private readonly IDictionary<int, byte[]> custom;

		internal CommonUsersCollectionItem(CommonUsersCollection owner, IDictionary<int, byte[]> common, IDictionary<int, byte[]> custom)
		{
			this.owner = owner;

			// Copying the maps means later changes to the caller's dictionaries can't change this
			// item.
			this.common = new Dictionary<int, byte[]>(common);
			this.custom = new Dictionary<int, byte[]>(custom);
		}

		#region IUdCommonUserData

		object IUdCommonUserData.GetProperty(bool custom, int id)
		{
			byte[] data;
			if (!(custom ? this.custom : common).TryGetValue(id, out data)) {
				return null;
			}
			
			if (data == null) {
				return null;
			}

			return owner.Deserialize(custom, id, data);
		}

		#endregion
	}
}
