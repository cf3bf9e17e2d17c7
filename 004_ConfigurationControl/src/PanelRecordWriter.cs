/*
 * Creates the DEF_CON row for one panel and device number from a user's data, or returns the ID of
 * the row already there. InsertRecord looks the pair up first. Only when no row exists does it
 * check three user values against other records, throwing an Exception on a clash, then insert the
 * row and read back its new ID on the same command. The cipher encrypts two of the values before
 * they are stored. The panelId and deviceNo set at construction key both the lookup and the
 * insert.
 */
using System;
using System.Data;

using System.Linq;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class PanelRecordWriter
{
	private readonly IUdPocketCipher cipher;

	private readonly int panelId;

	private readonly int deviceNo;

	private readonly IUdCommonUserData user;

	internal PanelRecordWriter(IUdPocketCipher cipher, int nPanelId, int nDeviceNo, IUdCommonUserData oUser)
	{
		this.cipher = cipher;
		panelId = nPanelId;
		deviceNo = nDeviceNo;
		user = oUser;
	}

	/// <summary>
	/// Returns the first matching row's ID, or returns false with nID set to 0 when the pair has no
	/// row.
	/// </summary>
	internal static bool TryFindRecord(DbSession session, int nPanelId, int nDeviceNo, out int nID)
	{
		using IDbCommand dbCommand = session.CreateCommand();
		dbCommand.CommandText = "SELECT [ID] FROM [DEF_CON] WHERE [PANEL_ID]=@PANEL_ID AND [DEVICE_NO]=@DEVICE_NO;";
		dbCommand.AddParameter("@PANEL_ID", DbType.Int32).Value = nPanelId;
		dbCommand.AddParameter("@DEVICE_NO", DbType.Int32).Value = nDeviceNo;
		using IDataReader dbDataReader = dbCommand.ExecuteReader();
		if (!dbDataReader.Read())
		{
			nID = 0;
			return false;
		}
		int ordinal = dbDataReader.GetOrdinal("ID");
		nID = dbDataReader.GetInt32(ordinal);
		return true;
	}

	internal int InsertRecord(DbSession session)
	{
		// An existing row is returned as is; no check or update runs for it.
		if (TryFindRecord(session, panelId, deviceNo, out var nID))
		{
			return nID;
		}
		DeviceConfigReader configReader = new DeviceConfigReader(session, panelId);
		// The values from chh and chj feed the two name checks and are stored encrypted in [AREA]
		// and [AREA_NO], not in [DEF_NAME] or [REMARK]. The value from chi is checked for reuse
		// and stored in [ADDRESS].
		string defName = UserDataAccessor.chh(user);
		string remark = UserDataAccessor.chj(user);
		string s = UserDataAccessor.chi(user);
		// Enumerable.Range(panelId, 1) is the one-element sequence holding this panel, and the
		// writer is disposed before the insert.
		using (FieldWriter fieldWriter = new FieldWriter(cipher, session, Enumerable.Range(panelId, 1)))
		{
			if (!fieldWriter.IsCodeAvailable(defName, configReader.GetDuress(), deviceNo))
			{
				throw new Exception("定义名称重复");
			}
			// Both name checks throw the same message, so a caller cannot tell from it which value
			// clashed.
			if (!fieldWriter.IsSecondCodeAvailable(remark, configReader.GetDuress(), deviceNo))
			{
				throw new Exception("定义名称重复");
			}
		}
		// The reuse check is skipped for a null or empty value. A null is then stored as NULL,
		// while an empty string is stored as is.
		if (!string.IsNullOrEmpty(s))
		{
			using SlotChecker slotChecker = new SlotChecker(session, Enumerable.Range(panelId, 1));
			if (slotChecker.IsUsedByOtherUser(s, deviceNo))
			{
				throw new Exception("经度重复");
			}
		}
		using IDbCommand dbCommand = session.CreateCommand();
		dbCommand.Parameters.Clear();
		dbCommand.CommandText = "INSERT INTO [DEF_CON] ([PANEL_ID],[DEVICE_NO],[DEF_NAME],[REMARK],[LONGITUDE],[LATITUDE],[ALT],[SOURCE],[SOURCE_NO],[SOURCE1],[SOURCE2],[SOURCE3],[SOURCE4],[ROOM],[AREA],[ADDRESS],[RESIDENT],[AREA_NO],[TEL],[CERT_NO],[PROVIDER],[CERT])  VALUES (@PANEL_ID,@DEVICE_NO,@DEF_NAME,@REMARK,@LONGITUDE,@LATITUDE,@ALT,@SOURCE,@SOURCE_NO,@SOURCE1,@SOURCE2,@SOURCE3,@SOURCE4,@ROOM,@AREA,@ADDRESS,@RESIDENT,@AREA_NO,@TEL,@CERT_NO,@PROVIDER,@CERT);";
		dbCommand.AddParameter("@PANEL_ID", DbType.Int32).Value = panelId;
		dbCommand.AddParameter("@DEVICE_NO", DbType.Int32).Value = deviceNo;
		// Each null from the accessor becomes DBNull.Value, so the column receives SQL NULL.
		dbCommand.AddParameter("@DEF_NAME", DbType.String, 32).Value = UserDataAccessor.cgv(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@REMARK", DbType.String, 32).Value = UserDataAccessor.cgw(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@LONGITUDE", DbType.String, 32).Value = UserDataAccessor.cgx(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@LATITUDE", DbType.String, 32).Value = UserDataAccessor.cgy(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@ALT", DbType.String, 32).Value = UserDataAccessor.cgz(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@SOURCE", DbType.String, 32).Value = UserDataAccessor.cha(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@SOURCE_NO", DbType.String, 32).Value = UserDataAccessor.chb(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@SOURCE1", DbType.String, 32).Value = UserDataAccessor.chc(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@SOURCE2", DbType.String, 16).Value = UserDataAccessor.chd(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@SOURCE3", DbType.String, 20).Value = UserDataAccessor.che(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@SOURCE4", DbType.String, 16).Value = UserDataAccessor.chf(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@ROOM", DbType.String, 16).Value = UserDataAccessor.chg(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@AREA", DbType.Binary, 16).Value = ((defName == null) ? ((object)DBNull.Value) : ((object)cipher.EncryptData(defName)));
		dbCommand.AddParameter("@ADDRESS", DbType.String, 59).Value = s ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@RESIDENT", DbType.Int32).Value = UserDataAccessor.dod(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@AREA_NO", DbType.Binary, 16).Value = ((remark == null) ? ((object)DBNull.Value) : ((object)cipher.EncryptData(remark)));
		dbCommand.AddParameter("@TEL", DbType.Boolean).Value = UserDataAccessor.doe(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@CERT_NO", DbType.Boolean).Value = UserDataAccessor.dof(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@PROVIDER", DbType.Boolean).Value = UserDataAccessor.doh(user) ?? ((object)DBNull.Value);
		dbCommand.AddParameter("@CERT", DbType.Int32).Value = UserDataAccessor.dog(user) ?? ((object)DBNull.Value);
		dbCommand.ExecuteNonQuery();
		dbCommand.Parameters.Clear();
		// LAST_INSERT_ROWID reports the last insert on this connection, so it must run on this
		// session before any other insert. Convert.ToInt32 narrows the 64-bit result and throws
		// OverflowException above the int range.
		dbCommand.CommandText = "SELECT LAST_INSERT_ROWID() AS ID;";
		return System.Convert.ToInt32(dbCommand.ExecuteScalar());
	}
}
