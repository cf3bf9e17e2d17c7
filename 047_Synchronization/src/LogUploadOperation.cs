// Joined from EvteTix 014 (LogUploadOperation.cs) into the IXRIREL family for PanelConnection's upload, panel-master synchronization and log upload.
using System;
using System.Data;
using System.Globalization;
using Ace;
using Ace.Ats;
using UdPluginApi.Utilities;
using IXRIREL.Config;
using IXRIREL.LEGACY;
using IXRIREL.Panel.Connection;
using IXRIREL.Utilities;

sealed class LogUploadOperation : ConnectionOperation
{
	readonly IDbConnection _db;
	readonly bool _bulk;
	readonly IMessage _retrieveLogsRequest;
	readonly IDbCommand _logsInsertCommand;
	Action<IMessage> _appendArchivedLogHandler;
	int _lastIndex;
	int _endIndex;
	int _remain;
	int _logCount;

	internal LogUploadOperation(IDbConnection db, PanelConnection parent, IUdProgressIndicator progress)
		: base(parent, progress)
	{
		_db = db;
		// Bulk mode is decided once per operation. A nonzero scalar from the query selects it.
		_bulk = IsBulkSupportEvents();
		_retrieveLogsRequest = parent.CreateMessage(Messages.RetrieveLogsRequest);
		// The insert command is built once and reused. Only the parameter values change per entry,
		// and the panel id is set once.
		_logsInsertCommand   = CreateLogsInsertCommand();
	}

	/// <summary>
	/// The first property with Ok status decides the result, so the order of these checks matters:
	/// moving one changes which value is stored for an event that carries several. Returns null
	/// when nothing matches.
	/// </summary>
	internal static long? GetEventDetails(IMessage _logEvent)
	{
		int _code = (int)_logEvent.Factory.GetProperty("ServerCode", 0, typeof(int));

		if (_logEvent.GetPropertyStatus("mp_mDetails", 0) == PropertyStatus.Ok)
		{
			return (long?)_logEvent.GetProperty("mp_mDetails", 0, typeof(long));
		}

		if (_logEvent.GetPropertyStatus("mp_pDetails", 0) == PropertyStatus.Ok)
		{
			return (long?)_logEvent.GetProperty("mp_pDetails", 0, typeof(long));
		}

		if (_logEvent.GetPropertyStatus("mp_dDetails", 0) == PropertyStatus.Ok)
		{
			return (long?)_logEvent.GetProperty("mp_dDetails", 0, typeof(long));
		}

		if (_logEvent.GetPropertyStatus("mp_aDetails", 0) == PropertyStatus.Ok)
		{
			return (long?)_logEvent.GetProperty("mp_aDetails", 0, typeof(long));
		}

		if (_logEvent.GetPropertyStatus("mp_gDetails", 0) == PropertyStatus.Ok)
		{
			return (long?)_logEvent.GetProperty("mp_gDetails", 0, typeof(long));
		}

		if (_logEvent.GetPropertyStatus("mp_alterDateTime", 0) == PropertyStatus.Ok)
		{
			// The details value here is the date's Ticks.
			return ((DateTime)_logEvent.GetProperty("mp_alterDateTime", 0, typeof(DateTime))).Ticks;
		}

		if (_logEvent.GetPropertyStatus("mp_lineNo", 0) == PropertyStatus.Ok)
		{
			int _lineNo = (int)_logEvent.GetProperty("mp_lineNo", 0, typeof(int));
			int _channel = (int)_logEvent.GetProperty("mp_channel", 0, typeof(int));
			return EventLogUtils.MakeShockSensorDetails(_lineNo, _channel);
		}

		if (_logEvent.GetPropertyStatus("mp_address", 0) == PropertyStatus.Ok)
		{
			return (long?)_logEvent.GetProperty("mp_address", 0, typeof(long));
		}

		if (_logEvent.GetPropertyStatus("ev_type", 0) == PropertyStatus.Ok)
		{
			int _type = (int)_logEvent.GetProperty("ev_type", 0, typeof(int));
			int _subType;
			switch (_type)
			{
				case 1:
				case 4:
					_subType = (int)_logEvent.GetProperty("ev_subType", 0, typeof(int));
					break;
				case 2:
				case 3:
				case 5:
					// ev_typeから種別を判定できるので、subTypeは無意味
					_subType = 0;
					break;
				default:
					_subType = 0;
					break;
			}
			return EventLogUtils.MakeSessionDetails(_type, _subType);
		}

		if (_logEvent.GetPropertyStatus("mp_deviceClass", 0) == PropertyStatus.Ok)
		{
			int _deviceClass = (int)_logEvent.GetProperty("mp_deviceClass", 0, typeof(int));
			// A missing control number defaults to 0x00FF and a missing number to 0xFFFF.
			int _controlNo = _logEvent.GetPropertyStatus("mp_controlNo", 0) == PropertyStatus.Ok ? (int)_logEvent.GetProperty("mp_controlNo", 0, typeof(int)) : 0x00FF;
			int _number = _logEvent.GetPropertyStatus("mp_number", 0) == PropertyStatus.Ok ? (int)_logEvent.GetProperty("mp_number", 0, typeof(int)) : 0xFFFF;
			return EventLogUtils.MakePictureDetails(_deviceClass, _controlNo, _number);
		}

		if (_logEvent.GetPropertyStatus("mp_aipoNo", 0) == PropertyStatus.Ok)
		{
			return (long?)_logEvent.GetProperty("mp_aipoNo", 0, typeof(long));
		}

		if (_logEvent.GetPropertyStatus("mp_PInfoCommError", 0) == PropertyStatus.Ok)
		{
			return (long?)_logEvent.GetProperty("mp_PInfoCommError", 0, typeof(long));
		}

		if (_logEvent.GetPropertyStatus("mp_pInfoV", 0) == PropertyStatus.Ok)
		{
			int _pInfo = (int)_logEvent.GetProperty("mp_pInfoV", 0, typeof(int));
			int _dialerValue = 0;
			// The dialer value prefers status, then result, then error, and is 0 if none is
			// present.
			if (_logEvent.GetPropertyStatus("mp_dialerStatus", 0) == PropertyStatus.Ok)
			{
				_dialerValue = (int)_logEvent.GetProperty("mp_dialerStatus", 0, typeof(int));
			}
			else if (_logEvent.GetPropertyStatus("mp_dialerResult", 0) == PropertyStatus.Ok)
			{
				_dialerValue = (int)_logEvent.GetProperty("mp_dialerResult", 0, typeof(int));
			}
			else if (_logEvent.GetPropertyStatus("mp_dialerError", 0) == PropertyStatus.Ok)
			{
				_dialerValue = (int)_logEvent.GetProperty("mp_dialerError", 0, typeof(int));
			}
			return EventLogUtils.MakeDialerLogDetails(_pInfo, _dialerValue);
		}

		// The code thresholds gate the later checks. For example, an event with code 1500 can
		// still return mp_dialer but never mp_pgDetails or anything after it.
		if (_code <= 1000)
		{
			return null;
		}

		if (_logEvent.GetPropertyStatus("mp_dialer", 0) == PropertyStatus.Ok)
		{
			return (long?)_logEvent.GetProperty("mp_dialer", 0, typeof(long));
		}

		if (_code <= 2001)
		{
			return null;
		}

		if (_logEvent.GetPropertyStatus("mp_pgDetails", 0) == PropertyStatus.Ok)
		{
			return (long?)_logEvent.GetProperty("mp_pgDetails", 0, typeof(long));
		}

		if (_logEvent.GetPropertyStatus("mp_readerNo", 0) == PropertyStatus.Ok)
		{
			int _readerNo = (int)_logEvent.GetProperty("mp_readerNo", 0, typeof(int));
			int _doorNo = 0;
			if (_logEvent.GetPropertyStatus("mp_doorNo", 0) == PropertyStatus.Ok)
			{
				_doorNo = (int)_logEvent.GetProperty("mp_doorNo", 0, typeof(int));
			}
			int _authMode = 0;
			if (_logEvent.GetPropertyStatus("mp_authMode", 0) == PropertyStatus.Ok)
			{
				_authMode = (int)_logEvent.GetProperty("mp_authMode", 0, typeof(int));
			}
			return EventLogUtils.MakeAccessReaderDetails(_readerNo, _doorNo, _authMode);
		}

		if (_code <= 4001)
		{
			return null;
		}

		if (_logEvent.GetPropertyStatus("mp_arDetails", 0) == PropertyStatus.Ok)
		{
			return (long?)_logEvent.GetProperty("mp_arDetails", 0, typeof(long));
		}

		if (_code <= 4002)
		{
			return null;
		}

		if (_logEvent.GetPropertyStatus("mp_faultCode", 0) == PropertyStatus.Ok)
		{
			int _faultCode = (int)_logEvent.GetProperty("mp_faultCode", 0, typeof(int));
			// Fault 26 adds an address. The listed codes store the type only, and others add data
			// class and device class, each 0 when absent.
			if (_faultCode == 26)
			{
				long _adrs = 0;
				if (_logEvent.GetPropertyStatus("mp_address", 0) == PropertyStatus.Ok)
				{
					_adrs = (long)_logEvent.GetProperty("mp_address", 0, typeof(long));
				}
				return EventLogUtils.MakeSetFailAreaNotReadyDetails(_faultCode, _adrs);
			}
			else if (_faultCode == 12 || _faultCode == 13 || _faultCode == 24 || _faultCode == 18 || _faultCode == 21 || _faultCode == 22 || _faultCode == 0)
			{
				return EventLogUtils.MakeSetFailDetailsTypeOnly(_faultCode);
			}
			else
			{
				int _dataClass = 0;
				int _deviceClass = 0;
				if (_logEvent.GetPropertyStatus("mp_dataClass", 0) == PropertyStatus.Ok)
				{
					_dataClass = (int)_logEvent.GetProperty("mp_dataClass", 0, typeof(int));
				}
				if (_logEvent.GetPropertyStatus("mp_deviceClass", 0) == PropertyStatus.Ok)
				{
					_deviceClass = (int)_logEvent.GetProperty("mp_deviceClass", 0, typeof(int));
				}
				return EventLogUtils.MakeSetFailDetails(_faultCode, _dataClass, _deviceClass);
			}
		}

		return null;
	}

	bool IsBulkSupportEvents()
	{
		using (IDbCommand _command = _db.CreateCommand())
		{
			_command.CommandText = PanelConnection.GetSql("fetcher_ac2500bse");
			IDbDataParameter _parameter;
			_parameter = _command.CreateParameter();
			_parameter.ParameterName = PanelConnection.PanelIdName;
			_parameter.DbType = DbType.Int32;
			_parameter.Value = GetParent().GetPanelId();
			_command.Parameters.Add(_parameter);
			_parameter = _command.CreateParameter();
			_parameter.ParameterName = PanelConnection.CountLimit;
			_parameter.DbType = DbType.Int32;
			_parameter.Value = 1;
			_command.Parameters.Add(_parameter);
			_command.Prepare();
			return (Convert.ToInt32(_command.ExecuteScalar(), CultureInfo.InvariantCulture) != 0);
		}
	}

	IDbCommand CreateLogsInsertCommand()
	{
		IDbCommand _command = _db.CreateCommand();
		_command.CommandText = PanelConnection.GetSql("fetcher_createInsert");
		IDbDataParameter _parameter;
		_parameter = _command.CreateParameter();
		_parameter.ParameterName = PanelConnection.PanelIdName;
		_parameter.DbType = DbType.Int32;
		_parameter.Value = GetParent().GetPanelId();
		_command.Parameters.Add(_parameter);
		_parameter = _command.CreateParameter();
		_parameter.ParameterName = "@alterDateTime";
		_parameter.DbType = DbType.DateTime;
		_command.Parameters.Add(_parameter);
		_parameter = _command.CreateParameter();
		_parameter.ParameterName = "@panelEvId";
		_parameter.DbType = DbType.Int32;
		_command.Parameters.Add(_parameter);
		_parameter = _command.CreateParameter();
		_parameter.ParameterName = "@code";
		_parameter.DbType = DbType.Int32;
		_command.Parameters.Add(_parameter);
		_parameter = _command.CreateParameter();
		_parameter.ParameterName = "@state";
		_parameter.DbType = DbType.Int32;
		_command.Parameters.Add(_parameter);
		_parameter = _command.CreateParameter();
		_parameter.ParameterName = "@aipoNo";
		_parameter.DbType = DbType.Int32;
		_command.Parameters.Add(_parameter);
		_parameter = _command.CreateParameter();
		_parameter.ParameterName = "@pGroupNo";
		_parameter.DbType = DbType.Int32;
		_command.Parameters.Add(_parameter);
		_parameter = _command.CreateParameter();
		_parameter.ParameterName = "@kouten";
		_parameter.DbType = DbType.Int32;
		_command.Parameters.Add(_parameter);
		_parameter = _command.CreateParameter();
		_parameter.ParameterName = "@details";
		_parameter.DbType = DbType.Int64;
		_command.Parameters.Add(_parameter);
		_parameter = _command.CreateParameter();
		_parameter.ParameterName = "@cardData";
		_parameter.DbType = DbType.String;
		_parameter.Size = 59;
		_command.Parameters.Add(_parameter);
		return _command;
	}

	internal override bool IsRelevant(IMessage _message)
	{
		// ログ転送継続
		return false;
	}

	protected override void OnStarted()
	{

	}

	protected override void OnFinished()
	{

	}

	protected override void Execute()
	{
		// The start notice and the fetch info reset both happen before any log is read.
		GetParent().EndSendRequest(GetParent().BeginSendRequest(GetParent().CreateMessage(Messages.LogUploadStartNotice), null));
		RESET_LOG_FETCH_INFO();

		// Faults 4 and 5 are treated as an empty log and fall through to the info update and end
		// notice. Any other fault leaves without either of them.
		try
		{
			_logCount = 0;

			RETRIEVE_LOGS();
			FETCH_LOGS();

			// The running count starts at 1 before polling, so progress counts continue from the
			// end entry.
			_logCount++;

			// Polling runs only when at least two entries lie past the stored index. With
			// _lastIndex 10, _endIndex 11 polls nothing and 12 polls.
			if (_endIndex > _lastIndex + 1)
			{
				// Protocol 1000 or lower fetches one entry per request. Later panels use the
				// batched multi-command request.
				if (GetParent().Info.PanelVersion.Protocol <= 1000)
				{
					FETCH_POLLING_LOGS();
				}
				else
				{
					FETCH_ADVANCED_POLLING_LOGS();
				}
			}
		}
		catch (AtsFaultException _e)
		{
			// なにもログがないときの応答
			// 4:ステータスが設定できない  5:イベントがない
			if (_e.Code != 4 && _e.Code != 5)
			{
				throw;
			}
		}

		UPDATE_LOG_FETCH_INFO();
		GetParent().EndSendRequest(GetParent().BeginSendRequest(GetParent().CreateMessage(Messages.LogUploadEndNotice), null));
	}

	protected override void Prepare()
	{
		GetParent().ConnectWithOptions(ConnectOptions.LogRead, ConnectOptions.Diagnostics, "LogUpload");
		// This must be set before any entry is appended, because invoking a null delegate throws.
		_appendArchivedLogHandler = APPEND_POLLING_LOGS_NORMAL;
	}

	void RETRIEVE_LOGS()
	{
		// The same request object is reused, so every step sets its event code before sending.
		_retrieveLogsRequest.SetProperty("ml_eventCode", 0, "i5_2015E");

		IMessage _response = EXEC_NEXT_LOGS();

		// The pointer from the first response becomes the starting stored index.
		_lastIndex = _remain;

		// In bulk mode a larger stored read index replaces the panel pointer. A larger panel
		// pointer stores this first response directly, and equal values store nothing.
		if (_bulk)
		{
			int _readIndex = READ_LAST_UPDATE_TIME();

			if (_lastIndex < _readIndex)
			{
				_lastIndex = _readIndex;
			}

			else if (_lastIndex > _readIndex)
			{
				_appendArchivedLogHandler(_response);
			}
		}
		else
		{
			INSERT_POLLING_LOGS(_response);
		}
	}

	void FETCH_LOGS()
	{
		_retrieveLogsRequest.SetProperty("ml_eventCode", 0, "i5_2016E");
		IMessage _response = EXEC_NEXT_LOGS();
		_endIndex = _remain;

		// The end entry is stored only when it lies beyond the stored index.
		if (_endIndex > _lastIndex)
		{
			INSERT_POLLING_LOGS(_response);
			GetProgressIndicator().Progress(PROGRESS_RATE(), null);
		}
	}

	void FETCH_POLLING_LOGS()
	{
		_retrieveLogsRequest.SetProperty("ml_eventCode", 0, "i5_2015E");
		// EXEC_NEXT_LOGS updates _remain, and the loop ends when it is one above _lastIndex.
		while (_remain - 1 > _lastIndex)
		{
			INSERT_POLLING_LOGS(EXEC_NEXT_LOGS());
			_logCount++;
			string _progressMessage = null;

			// The progress rate is reported for every entry, but the text only every 10 entries.
			if (_logCount % 10 == 0)
			{
				_progressMessage = CultureResources.Format(Messages.ProgressMessageFetchLogCount, _logCount);
			}

			GetProgressIndicator().Progress(PROGRESS_RATE(), _progressMessage);
		}
	}

	private void FETCH_ADVANCED_POLLING_LOGS()
	{
		_retrieveLogsRequest.SetProperty("ml_eventCode", 0, "i5_2015E");

		var _multipleCommands = GetParent().CreateMessageBuilder(Messages.RetrieveMultipleCommand);

		// The loop body is empty on purpose: Add is called until it returns false, packing as many
		// copies of the request as the builder accepts into one message.
		do
		{

		} while (_multipleCommands.Add(_retrieveLogsRequest, 62));

		IMessage _multipleRequest = _multipleCommands.ToMessage();

		while (_remain - 1 > _lastIndex)
		{
			foreach (IMessage _child in AdvancedControlPanel.Split(GetParent().EndSendRequest(GetParent().BeginSendRequest(_multipleRequest, null))))
			{
				// Result code 5 ends the fetch normally. Any other code, including a missing one
				// read as 0, is thrown as a fault.
				if (StringComparer.Ordinal.Equals(_child.Info.Id, Messages.ErrorAccomplished))
				{
					int _resultCode = (int?)_child.GetProperty(FieldCodes.ResponseCode, 0, typeof(int)) ?? 0;
					if (_resultCode == 5)
					{
						return;
					}
					throw PanelConnection.CreateFaultException(_resultCode);
				}

				// Each child carries its own pointer, so _remain advances per entry and the outer
				// loop condition sees the last one.
				_remain = (int)_child.GetProperty("ti_logPointer", 0, typeof(int));
				INSERT_POLLING_LOGS(_child);

				_logCount++;
				string _progressMessage = null;

				if (_logCount % 10 == 0)
				{
					_progressMessage = CultureResources.Format(Messages.ProgressMessageFetchLogCount, _logCount);
				}

				GetProgressIndicator().Progress(PROGRESS_RATE(), _progressMessage);
			}
		}

	}

	int READ_LAST_UPDATE_TIME()
	{
		using (IDbCommand _command = _db.CreateCommand())
		{
			_command.CommandText = PanelConnection.GetSql("fetcher_readLog");
			IDbDataParameter _parameter;
			_parameter = _command.CreateParameter();
			_parameter.ParameterName = PanelConnection.PanelIdName;
			_parameter.DbType = DbType.Int32;
			_parameter.Value = GetParent().GetPanelId();
			_command.Parameters.Add(_parameter);
			_command.Prepare();
			var _scalar = _command.ExecuteScalar();
			// With no stored value this returns 0, so any panel pointer above 0 counts as new.
			if (_scalar == DBNull.Value)
			{
				return 0;
			}
			return Convert.ToInt32(_scalar, CultureInfo.InvariantCulture);
		}
	}

	void UPDATE_LOG_FETCH_INFO()
	{
		using (IDbCommand _command = _db.CreateCommand())
		{
			_command.CommandText = PanelConnection.GetSql("fetcher_updateInfo");
			IDbDataParameter _parameter;
			_parameter = _command.CreateParameter();
			_parameter.ParameterName = PanelConnection.PanelIdName;
			_parameter.DbType = DbType.Int32;
			_parameter.Value = GetParent().GetPanelId();
			_command.Parameters.Add(_parameter);
			_parameter = _command.CreateParameter();
			_parameter.ParameterName = PanelConnection.CountLimit;
			_parameter.DbType = DbType.Int32;
			_parameter.Value = 1;
			_command.Parameters.Add(_parameter);
			_command.Prepare();
			_command.ExecuteNonQuery();
		}
	}

	void RESET_LOG_FETCH_INFO()
	{
		using (IDbCommand _command = _db.CreateCommand())
		{
			_command.CommandText = PanelConnection.GetSql("fetcher_resetInfo");
			IDbDataParameter _parameter;
			_parameter = _command.CreateParameter();
			_parameter.ParameterName = PanelConnection.PanelIdName;
			_parameter.DbType = DbType.Int32;
			_parameter.Value = GetParent().GetPanelId();
			_command.Parameters.Add(_parameter);
			_parameter = _command.CreateParameter();
			_parameter.ParameterName = PanelConnection.CountLimit;
			_parameter.DbType = DbType.Int32;
			_parameter.Value = 1;
			_command.Parameters.Add(_parameter);
			_command.Prepare();
			_command.ExecuteNonQuery();
		}
	}


	IMessage EXEC_NEXT_LOGS()
	{
		try
		{
			var _response = GetParent().EndSendRequest(GetParent().BeginSendRequest(_retrieveLogsRequest, null));
			_remain = (int)_response.GetProperty("ti_logPointer", 0, typeof(int));
			return _response;
		}
		catch (AtsFaultException _e)
		{
			// On fault 5 null is returned and _remain keeps its previous value.
			if (_e.Code != 5)
			{
				throw;
			}
			// 5: イベントがない
			return null;
		}
	}

	void INSERT_POLLING_LOGS(IMessage _logEvent)
	{
		if (_bulk)
		{
			LOW_UPDATE(_logEvent);
		}
		else
		{
			LOW_INSERT(_logEvent);
		}
	}

	void LOW_UPDATE(IMessage _logEvent)
	{
		// In bulk mode only entries whose pointer is above _lastIndex are stored.
		if (_remain > _lastIndex)
		{
			_appendArchivedLogHandler(_logEvent);
		}
	}

	void LOW_INSERT(IMessage _logEvent)
	{
		// In non-bulk mode the database is queried for each entry, and the entry is stored unless
		// the count is exactly 1.
		if (!IS_USED())
		{
			_appendArchivedLogHandler(_logEvent);
		}
	}

	bool IS_USED()
	{
		using (IDbCommand _command = _db.CreateCommand())
		{
			_command.CommandText = PanelConnection.GetSql("fetcher_isUsed");
			IDbDataParameter _parameter;
			_parameter = _command.CreateParameter();
			_parameter.ParameterName = PanelConnection.PanelIdName;
			_parameter.DbType = DbType.Int32;
			_parameter.Value = GetParent().GetPanelId();
			_command.Parameters.Add(_parameter);
			_parameter = _command.CreateParameter();
			_parameter.ParameterName = "@panelEvId";
			_parameter.DbType = DbType.Int32;
			// _remain here is the pointer of the response just read, so this is valid only after
			// EXEC_NEXT_LOGS or the batch loop has updated it.
			_parameter.Value = _remain;
			_command.Parameters.Add(_parameter);
			_command.Prepare();
			int _count = (int)_command.ExecuteScalar();
			return (_count == 1);
		}
	}

	void APPEND_POLLING_LOGS_NORMAL(IMessage _logEvent)
	{
		((IDataParameter)_logsInsertCommand.Parameters["@alterDateTime"]).Value = (DateTime)_logEvent.GetProperty("_mP_alterDateTime", 0, typeof(DateTime));
		((IDataParameter)_logsInsertCommand.Parameters["@panelEvId"]).Value = _logEvent.GetProperty("ti_logPointer", 0, typeof(int));
		((IDataParameter)_logsInsertCommand.Parameters["@code"]).Value = _logEvent.GetProperty("ServerCode", 0, typeof(int));
		((IDataParameter)_logsInsertCommand.Parameters["@state"]).Value = _logEvent.GetProperty("mp_state", 0, typeof(int));

		((IDataParameter)_logsInsertCommand.Parameters["@aipoNo"]).Value = _logEvent.GetProperty("mp_aipoNo", 0, typeof(int));
		((IDataParameter)_logsInsertCommand.Parameters["@pGroupNo"]).Value = _logEvent.GetProperty("mp_groupNo", 0, typeof(int));

		// A missing point is stored as DBNull.
		Nullable<int> _Point = ((Nullable<int>)_logEvent.GetProperty("mp_point", 0, typeof(int)));
		((IDataParameter)_logsInsertCommand.Parameters["@kouten"]).Value = _Point.HasValue ? (object)_Point : DBNull.Value;

		Nullable<long> _details = GetEventDetails(_logEvent);

		((IDataParameter)_logsInsertCommand.Parameters["@details"]).Value = _details.HasValue ? (object)_details : DBNull.Value;

		// A card number string is preferred, then converted raw information bytes. When neither is
		// present DBNull is stored.
		string _cardDataValue = null;
		if (_logEvent.GetPropertyStatus(FieldCodes.PCardNumber, 0) == PropertyStatus.Ok)
		{
			_cardDataValue = (string)_logEvent.GetProperty(FieldCodes.PCardNumber, 0, typeof(string));
		}
		else if (_logEvent.GetPropertyStatus(FieldCodes.PInformation, 0) == PropertyStatus.Ok)
		{
			var _rawData = (byte[])_logEvent.GetProperty(FieldCodes.PInformation, 0, typeof(byte[]));
			_cardDataValue = CardDataConverter.ToString(CardDataFormat.CardNumber, _rawData);
		}

		((IDataParameter)_logsInsertCommand.Parameters["@cardData"]).Value = (_cardDataValue == null) ? (object)DBNull.Value : _cardDataValue;

		_logsInsertCommand.ExecuteNonQuery();
	}

	int PROGRESS_RATE()
	{
		// Once the pointer reaches the stored index the step reports 100.
		if (_remain <= _lastIndex)
		{
			return 100;
		}

		// With _lastIndex 10, _endIndex 19 and _remain 15, the total is 10 and 5 entries are done,
		// so ClampPercentageValue receives (5, 10).
		int _total = ((_endIndex + 1) - _lastIndex);

		return (MessageSerializer.ClampPercentageValue(_endIndex + 1 - _remain, _total));
	}
}
