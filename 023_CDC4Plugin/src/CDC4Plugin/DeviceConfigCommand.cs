/*
 * Turns a JSON request naming a remote address and a CDC4Devices value into two queued queries.
 * First a stored procedure looks up the configtargetcpe_ID for the address. That ID is then
 * embedded in two serialized command tuples sent through RunQuery.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ace;
using SYTELOR.Utilities;
using Newtonsoft.Json;
using UdPluginApi.Framework;
using ZalvaRel;
using ZalvaRel.Extensions;

namespace CDC4Plugin;

internal sealed class DeviceConfigCommand : DatabaseCommandBase
{
	private readonly string remoteAddress;

	private readonly CDC4Devices deviceType;

	/// <summary>
	/// Expects JSON in Newtonsoft's KeyValuePair form, with Key and Value properties. A blank key,
	/// or one longer than 30 characters (the size of the SQL parameter), throws ArgumentException.
	/// Value is cast to CDC4Devices without a range check.
	/// </summary>
	public DeviceConfigCommand(IUdDbConnectionFactory dbConnectionFactory, string parameters)
		: base(dbConnectionFactory)
	{
		KeyValuePair<string, int> keyValuePair = JsonConvert.DeserializeObject<KeyValuePair<string, int>>(parameters);
		if (string.IsNullOrWhiteSpace(keyValuePair.Key) || keyValuePair.Key.Length > 30)
		{
			throw new ArgumentException();
		}
		remoteAddress = keyValuePair.Key;
		deviceType = (CDC4Devices)keyValuePair.Value;
	}

	/// <summary>
	/// If the lookup returns no row, nothing is sent and the result is null. Otherwise two tuples
	/// are sent in order, sharing the same GUID and looked-up ID. The first has code 3141 and no
	/// inputs; the second has code 3142 and the device type as its only input. The method returns
	/// null in both cases.
	/// </summary>
	internal override string Run()
	{
		int returnValue;
		using (IDbCommand dbCommand = GetDbConnection().CreateCommand())
		{
			dbCommand.CommandText = "[af].[usp_IPCPConfigTargetCPELookup]";
			dbCommand.AddParameter("@REMOTEIPADDR", DbType.String, 30).Value = remoteAddress;
			using (IDataReader dataReader = dbCommand.ExecuteReader())
			{
				int ordinal = dataReader.GetOrdinal("configtargetcpe_ID");
				if (!dataReader.Read())
				{
					return null;
				}
				returnValue = dataReader.GetInt32(ordinal);
			}
		}
		object[] inputParameters = new object[1] { (int)deviceType };
		string firstCommand = JsonConvert.SerializeObject(new Tuple<Guid, int, int, object[]>(new Guid("AF3E2443-7EE7-4C50-A363-1E581D07A12E"), returnValue, 3141, null));
		string secondCommand = JsonConvert.SerializeObject(new Tuple<Guid, int, int, object[]>(new Guid("AF3E2443-7EE7-4C50-A363-1E581D07A12E"), returnValue, 3142, inputParameters));
		RunQuery(Guid.Empty, new Guid("68538359-DBE1-4AEF-92AC-7D9F6AAF21C3"), firstCommand);
		RunQuery(Guid.Empty, new Guid("68538359-DBE1-4AEF-92AC-7D9F6AAF21C3"), secondCommand);
		return null;
	}
}
