/*
 * Converts one property's value to JSON bytes with DataContractJsonSerializer, using the type the
 * property declares, and converts those bytes back. When the property is flagged as a password,
 * the bytes go through the same EncryptDecryptBuffer call in both directions, so Serialize and
 * Deserialize only work as a pair.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Extensions;


namespace GUIClient.CommonUsers
{
	internal class CommonUserSerializer
	{
		private readonly IUdCommonUserProperty prop;

		internal CommonUserSerializer(IUdCommonUserProperty prop)
		{
			this.prop = prop;
		}

		internal byte[] Serialize(object value)
		{
			using (var stream = new MemoryStream()) {
				var serializer = new DataContractJsonSerializer(prop.Type);
				serializer.WriteObject(stream, value);
				var data = stream.ToArray();

				if (prop.Password) {
					data.EncryptDecryptBuffer();
				}

				return data;
			}
		}

		internal object Deserialize(byte[] data)
		{
			// Deserialize works on a copy, so the buffer call touches only the copy and never the
			// caller's array, which the owning item keeps and may decode again.
			var decrypted = new byte[data.Length];
			Buffer.BlockCopy(data, 0, decrypted, 0, data.Length);

			if (prop.Password) {
				decrypted.EncryptDecryptBuffer();
			}

			using (var stream = new MemoryStream(decrypted)) {
				var serializer = new DataContractJsonSerializer(prop.Type);
				return serializer.ReadObject(stream);
			}
		}
	}
}
