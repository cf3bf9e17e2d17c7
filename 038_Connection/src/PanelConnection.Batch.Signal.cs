/*
 * Base for one command sent to a single device. The constructor creates the outgoing message from
 * the notify factory by id and reads a device type value with a scalar query, which subclasses get
 * from GetQueryResult. Execute has the subclass fill the message through BuildRequest and sends
 * it. OnReceiving then handles a batch status reply by its status code and hands any other reply
 * to the subclass before calling the success action. The protected helpers copy values between
 * data reader columns and message properties, logging and reporting conversion errors instead of
 * throwing them.
 */
using System;
using System.Data;
using System.Net;
using System.Threading;
using Ace;
using Ace.Ats;
using ZENBEZA.Config;
using ZalvaRel.IoC;

internal abstract class DeviceCommand
{
	private readonly IDatabaseContext _context;
	private readonly AtsDgpDevice _device;
	private readonly Action _success;
	private readonly Action _failure;
	private readonly IMessage _batch;
	/// <summary>
	/// Device type read once in the constructor; a null scalar becomes 0 through Convert.ToInt32,
	/// while a value it cannot convert throws out of the constructor.
	/// </summary>
	private readonly Int32 _devtyp;
	private Timer _timer;
	/// <summary>
	/// Busy replies seen since the last Execute.
	/// </summary>
	private int _stalled;

	protected internal DeviceCommand(IDatabaseContext context,
		AtsDgpDevice device, String id, Action failure, Action success)
	{
		_context = context;
		_device = device;
		_success = success;
		_failure = failure;
		_batch = context.GetConnection().Resolve<IMessageFactoryProvider>()
			.GetNotifyFactory().CreateMessage(id);

		ParameterizedCommand command =
			new ParameterizedCommand(context.GetDbConnection(),
			context.GetConnection().GetDeviceIdentifier(), context.GetRetryLimit());

		// The command is disposed whether or not the query succeeds; a query error leaves the
		// constructor unhandled.
		try
		{
			Object typid = command.ExecuteScalarValue();

			_devtyp = Convert.ToInt32(typid);
		}
		finally
		{
			((IDisposable)command).Dispose();
		}
	}

	protected internal Int32 GetQueryResult()
	{
		return _devtyp;
	}

	internal void Execute()
	{
		try
		{
			BuildRequest(_batch);

			// A new run starts the busy count from zero.
			_stalled = 0;

			_context.GetConnection().BeginSendDgp(
				_device, _batch, OnReceiving, null);
		}
		catch (Exception exception)
		{
			if (_context.GetConnection().GetFailureLog().LogOn)
			{
				_context.GetConnection().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 561"), exception));
			}

			// A send that cannot be started is logged, reported and ends in _failure.
			_context.ReportError(exception);

			_failure();
		}
	}

	protected internal IDbCommand CreateCommand2()
	{
		return _context.GetDbConnection().CreateCommand();
	}

	/// <summary>
	/// Creates an Int32 parameter with no value; the caller sets Value before running the command.
	/// </summary>
	protected internal IDbDataParameter AddIntParameter(
		IDbCommand command, String name)
	{
		IDbDataParameter result = command.CreateParameter();

		result.DbType = DbType.Int32;

		result.ParameterName = name;

		command.Parameters.Add(result);

		return result;
	}

	protected internal IDbDataParameter AddStringParameter(
		IDbCommand command, String name, int size)
	{
		IDbDataParameter result = command.CreateParameter();

		result.DbType = DbType.String;

		result.ParameterName = name;

		result.Size = size;

		command.Parameters.Add(result);

		return result;
	}

	/// <summary>
	/// Reads a message property as T; on any error it logs, reports and returns DBNull.Value in
	/// place of the value.
	/// </summary>
	protected internal Object GetPropertyValue<T>(
		IMessage message, String name, int index)
	{
		try
		{
			return message.GetProperty(
				name, index, typeof(T));
		}
		catch (Exception exception)
		{
			if (_context.GetConnection().GetFailureLog().LogOn)
			{
				_context.GetConnection().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 562"),
					message, name, index, exception));
			}

			_context.ReportError(exception);

			return DBNull.Value;
		}
	}

	/// <summary>
	/// A database null sets the property to null. An error, such as a column GetOrdinal cannot
	/// find, is logged and reported, and the property is left as it was.
	/// </summary>
	protected internal void ReadIntField(IDataReader reader,
		String field, IMessage message, String name, int index)
	{
		try
		{
			int ordinal = reader.GetOrdinal(field);

			if (reader.IsDBNull(ordinal))
			{
				message.SetProperty(name, index, null);
			}
			else
			{
				int value = reader.GetInt32(ordinal);

				message.SetProperty(name, index, value);
			}
		}
		catch (Exception exception)
		{
			if (_context.GetConnection().GetFailureLog().LogOn)
			{
				_context.GetConnection().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 563"), reader, field,
					message.Info.Id, name, index, exception));
			}

			_context.ReportError(exception);
		}
	}

	protected internal void ReadStringField(IDataReader reader,
		String field, IMessage message, String name, int index)
	{
		try
		{
			int ordinal = reader.GetOrdinal(field);

			if (reader.IsDBNull(ordinal))
			{
				message.SetProperty(name, index, null);
			}
			else
			{
				String value = reader.GetString(ordinal);

				message.SetProperty(name, index, value);
			}
		}
		catch (Exception exception)
		{
			if (_context.GetConnection().GetFailureLog().LogOn)
			{
				_context.GetConnection().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 564"), reader, field,
					message, name, index, exception));
			}

			_context.ReportError(exception);
		}
	}

	/// <summary>
	/// Returns the address property as an integer, with a null address treated as IPAddress.Any;
	/// errors give DBNull.Value.
	/// </summary>
	protected internal Object GetPropertyValue(
		IMessage message, String name, int index)
	{
		try
		{
			IPAddress address = (IPAddress)message.GetProperty(
				name, index, typeof(IPAddress));

			return AddressConverter.ConvertToInt(address ?? IPAddress.Any);
		}
		catch (Exception exception)
		{
			if (_context.GetConnection().GetFailureLog().LogOn)
			{
				_context.GetConnection().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 565"),
					message, name, index, exception));
			}

			_context.ReportError(exception);

			return DBNull.Value;
		}
	}

	/// <summary>
	/// Counterpart of the integer conversion above: a non-null integer column becomes an IPAddress
	/// property.
	/// </summary>
	protected internal void ReadAddressFromInt(IDataReader reader,
		String field, IMessage message, String name, int index)
	{
		try
		{
			int ordinal = reader.GetOrdinal(field);

			if (reader.IsDBNull(ordinal))
			{
				message.SetProperty(name, index, null);
			}
			else
			{
				IPAddress address = AddressConverter.ConvertToAddress(
					reader.GetInt32(ordinal));

				message.SetProperty(name, index, address);
			}
		}
		catch (Exception exception)
		{
			if (_context.GetConnection().GetFailureLog().LogOn)
			{
				_context.GetConnection().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 566"), reader, field,
					message, name, index, exception));
			}

			_context.ReportError(exception);
		}
	}

	/// <summary>
	/// Turns a byte-array property into the value from AddressConverter.ConvertToGuid; errors give
	/// DBNull.Value.
	/// </summary>
	protected internal Object ReadBinaryField(
		IMessage message, String name, int index)
	{
		try
		{
			byte[] bytes = (byte[])GetPropertyValue<byte[]>(
				message, name, index);

			return AddressConverter.ConvertToGuid(bytes);
		}
		catch (Exception exception)
		{
			if (_context.GetConnection().GetFailureLog().LogOn)
			{
				_context.GetConnection().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 567"),
					message, name, index, exception));
			}

			_context.ReportError(exception);

			return DBNull.Value;
		}
	}

	/// <summary>
	/// A non-null string column is turned into bytes by AddressConverter.ConvertToBytes before
	/// being stored.
	/// </summary>
	protected internal void ReadBinaryFromString(IDataReader reader,
		String field, IMessage message, String name, int index)
	{
		try
		{
			int ordinal = reader.GetOrdinal(field);

			if (reader.IsDBNull(ordinal))
			{
				message.SetProperty(name, index, null);
			}
			else
			{
				byte[] value = AddressConverter.ConvertToBytes(
					reader.GetString(ordinal));

				message.SetProperty(name, index, value);
			}

		}
		catch (Exception exception)
		{
			if (_context.GetConnection().GetFailureLog().LogOn)
			{
				_context.GetConnection().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 568"), reader, field, message,
					name, index, exception));
			}

			_context.ReportError(exception);
		}
	}

	private void OnReceiving(IAsyncResult result)
	{
		try
		{
			IMessage reply = _context.GetConnection().EndSendDgp(_device, result);

			// A batch status reply carries the outcome in property 's'; any other reply is the
			// device's answer and goes to the subclass.
			if (StringComparer.Ordinal.Equals(
				"$.PanelBatchReply", reply.Info.Id))
			{
				CommandStatus state = (CommandStatus)(Int32)
					reply.GetProperty("s", 0, typeof(Int32));

				switch (state)
				{
					case CommandStatus.Performed:
					{
						_success();

						break;
					}

					case CommandStatus.Busy:
					{
						Stall();

						break;
					}

					// Failed, Unknown, Invalid and any unlisted code throw here, so the general
					// handler below reports them and calls _failure.
					default:
					{
						throw new Exception(string.Format(
							CultureResources.GetString("messages 569"),
							state));
					}
				}
			}
			else
			{
				OnReceiving(reply);

				_success();
			}
		}
		catch (TimeoutException exception)
		{
			if (_context.GetConnection().GetFailureLog().LogOn)
			{
				_context.GetConnection().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 570"), result, exception));
			}

			// A timeout is reported wrapped in an AtsFaultException with a localized message;
			// other errors are reported as they are.
			_context.ReportError(new AtsFaultException(
				CultureResources.GetString("messages 571"), exception));

			_failure();
		}
		catch (Exception exception)
		{
			if (_context.GetConnection().GetFailureLog().LogOn)
			{
				_context.GetConnection().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 572"), result, exception));
			}

			_context.ReportError(exception);

			_failure();
		}
	}

	/// <summary>
	/// Counts busy replies since the last Execute. Starting from 0, the first six calls pass with
	/// values 0 to 5 and the seventh throws, which OnReceiving's general handler turns into an
	/// error report and _failure.
	/// </summary>
	private void Stall()
	{
		if (_stalled++ > 5)
		{
			throw new Exception(
				"–¬’-“ÓÎ¸ÍÓ-Ì‡ Ì ÏÓÊÂÚ Ó·‡·ÓÚ‡Ú¸ Á‡Ô ÒÂÍÓÏ¡“, äÓ‰: 40E6 50E7 1596");
		}

		_context.ReportError(new Exception(CultureResources.GetString("messages 573")));

		// One-shot timer: due in 1000 ms with period 0, so OnRetry is scheduled once.
		_timer = new Timer(OnRetry);

		_timer.Change(1000, 0);
	}

	/// <summary>
	/// Resends the already built _batch without calling BuildRequest again, and leaves _stalled as
	/// it is, so busy replies keep counting toward the limit in Stall.
	/// </summary>
	private void OnRetry(Object state)
	{
		Timer timer = (Timer)state;

		if (ReferenceEquals(timer, Interlocked.CompareExchange(
			ref _timer, null, timer)) == false)
		{
			return;
		}

		timer.Dispose();

		try
		{
			_context.GetConnection().BeginSendDgp(_device, _batch, OnReceiving, null);
		}
		catch (Exception exception)
		{
			if (_context.GetConnection().GetFailureLog().LogOn)
			{
				_context.GetConnection().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 574"), state, exception));
			}

			_context.ReportError(exception);

			_failure();
		}
	}

	#region Abstract Methods

	protected internal abstract void BuildRequest(
		IMessage request);

	protected internal abstract void OnReceiving(
		IMessage reply);

	#endregion

	#region Inner Classes

	/// <summary>
	/// Status codes read from property 's' of a batch reply; only Performed and Busy get their own
	/// handling.
	/// </summary>
	private enum CommandStatus : int
	{
		Performed = 1,
		Failed = 2,
		Busy = 3,
		Unknown = 4,
		Invalid = 5
	}

	#endregion
}
