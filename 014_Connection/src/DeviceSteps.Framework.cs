// The DGP device step framework DeviceRequestHandler, DeviceChainBuilder, DeviceInfoLoader,
// AtsPanelSession and DeviceStateSync are written against (IPanelContext, ChainBuilder,
// DeviceStepBase, ProcessStep), which no part holds. DeviceStepBase is ZENBEZA's DeviceCommand
// (038 PanelConnection.Batch.Signal.cs) joined in EvteTix's names, with the members EvteTix's steps
// call; the rest is written from the callers. The chain's steps other than DeviceInfoLoader are in
// no part: each is written as the step its name says, sending the request of that name to the
// device (a real driver file may name them otherwise).
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Ace;
using Ace.Ats;
using EvteTix.Config;
using EvteTix.Panel.Connection;

/// <summary>
/// What a device step runs on: the database, the panel connection, the function code being served,
/// and where its failures go.
/// </summary>
internal interface IPanelContext
{
    IDbConnection GetConnection();

    PanelConnection GetPanel();

    int GetDeviceIndex();

    void OnFailure(Exception exception);
}

/// <summary>
/// Builds a device's step chain: the returned action runs the first step; every step ends in done.
/// </summary>
internal interface ChainBuilder
{
    Action BuildChain(Action done);

    Action BuildRetryChain(Action done);
}

/// <summary>
/// The panel's answer to a device check request.
/// </summary>
internal enum ActionCode
{
    Done = 0,
    VerifyDevice = 1
}

/// <summary>
/// The step chains of the device kinds DeviceRequestHandler serves, by the device type the panel
/// expects.
/// </summary>
internal static class DeviceStepChains
{
    internal static ChainBuilder CreateChain(IPanelContext context, AtsDgpDevice device, string expectedType)
    {
        return new DeviceChainBuilder(context, device);
    }
}

/// <summary>
/// Runs one device command built from database values and resends it while the panel reports busy.
/// </summary>
internal abstract class DeviceStepBase
{
	private readonly IPanelContext _context;
	private readonly AtsDgpDevice _device;
	private readonly Action _success;
	private readonly Action _failure;
	private readonly IMessage _batch;
	private Timer _timer;
	private int _stalled;

	protected internal DeviceStepBase(IPanelContext context,
		AtsDgpDevice device, String id, Action failure, Action success)
	{
		_context = context;
		_device = device;
		_success = success;
		_failure = failure;
		// The request message is created once and reused by every retry.
		_batch = MessageFactoryProvider.GetSecondaryFactory().CreateMessage(id);
	}

	/// <summary>
	/// The panel's id in the database, the key of the step's rows.
	/// </summary>
	protected internal Int32 GetPanelId()
	{
		return _context.GetPanel().GetPanelId();
	}

	internal void Run()
	{
		try
		{
			ReadDeviceInfo(_batch);

			// Resets the busy-retry count for each new Run.
			_stalled = 0;

			_context.GetPanel().BeginSendOnSender(
				_device, _batch, OnReceiving, null);
		}
		catch (Exception exception)
		{
			if (_context.GetPanel().GetFailureLog().LogOn)
			{
				_context.GetPanel().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 561"), exception));
			}

			_context.OnFailure(exception);

			_failure();
		}
	}

	protected internal IDbCommand CreateCommand()
	{
		return _context.GetConnection().CreateCommand();
	}

	protected internal IDbDataParameter AddParameter(
		IDbCommand command, String name)
	{
		IDbDataParameter result = command.CreateParameter();

		result.DbType = DbType.Int32;

		result.ParameterName = name;

		command.Parameters.Add(result);

		return result;
	}

	protected internal void ReadInt32(IDataReader reader,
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
			if (_context.GetPanel().GetFailureLog().LogOn)
			{
				_context.GetPanel().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 563"), reader, field,
					message.Info.Id, name, index, exception));
			}

			_context.OnFailure(exception);
		}
	}

	protected internal void ReadString(IDataReader reader,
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
			if (_context.GetPanel().GetFailureLog().LogOn)
			{
				_context.GetPanel().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 564"), reader, field,
					message, name, index, exception));
			}

			_context.OnFailure(exception);
		}
	}

	/// <summary>
	/// The same as ReadInt32, for a flag column.
	/// </summary>
	protected internal void ReadBoolean(IDataReader reader,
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
				bool value = Convert.ToBoolean(reader.GetValue(ordinal));

				message.SetProperty(name, index, value);
			}
		}
		catch (Exception exception)
		{
			if (_context.GetPanel().GetFailureLog().LogOn)
			{
				_context.GetPanel().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 563"), reader, field,
					message.Info.Id, name, index, exception));
			}

			_context.OnFailure(exception);
		}
	}

	private void OnReceiving(IAsyncResult result)
	{
		try
		{
			IMessage reply = _device.EndSend(result);

			// A batch reply carries only a status. Any other reply is handed to the subclass and
			// then counts as success.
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

					// Failed, Unknown, Invalid or any other status code ends in the failure
					// handler through the general catch.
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
				HandleError(reply);

				_success();
			}
		}
		catch (TimeoutException exception)
		{
			if (_context.GetPanel().GetFailureLog().LogOn)
			{
				_context.GetPanel().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 570"), result, exception));
			}

			_context.OnFailure(new AtsFaultException(
				CultureResources.GetString("messages 571")));

			_failure();
		}
		catch (Exception exception)
		{
			if (_context.GetPanel().GetFailureLog().LogOn)
			{
				_context.GetPanel().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 572"), result, exception));
			}

			_context.OnFailure(exception);

			_failure();
		}
	}

	/// <summary>
	/// Retries once a second. The count is compared before it is incremented, so failure comes on
	/// the seventh busy reply in a row.
	/// </summary>
	private void Stall()
	{
		if (_stalled++ > 5)
		{
			throw new Exception(
				"–¬’-“ÓÎ¸ÍÓ-Ì‡ Ì ÏÓÊÂÚ Ó·‡·ÓÚ‡Ú¸ Á‡Ô ÒÂÍÓÏ¡“, äÓ‰: 40E6 50E7 1596");
		}

		_context.OnFailure(new Exception(CultureResources.GetString("messages 573")));

		// The timer is made with itself as its state, so OnRetry can check that it is still the
		// current timer.
		_timer = new Timer(OnRetry);

		_timer.Change(1000, 0);
	}

	private void OnRetry(Object state)
	{
		Timer timer = (Timer)state;

		// Only the callback that clears _timer resends. A stale timer returns without sending.
		if (ReferenceEquals(timer, Interlocked.CompareExchange(
			ref _timer, null, timer)) == false)
		{
			return;
		}

		timer.Dispose();

		try
		{
			_context.GetPanel().BeginSendOnSender(_device, _batch, OnReceiving, null);
		}
		catch (Exception exception)
		{
			if (_context.GetPanel().GetFailureLog().LogOn)
			{
				_context.GetPanel().GetFailureLog().Write(string.Format(
					CultureResources.GetString("messages 574"), state, exception));
			}

			_context.OnFailure(exception);

			_failure();
		}
	}

	#region Abstract Methods

	protected internal abstract void ReadDeviceInfo(
		IMessage request);

	protected internal abstract void HandleError(
		IMessage reply);

	#endregion

	#region Inner Classes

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

/// <summary>
/// A step of the device chain that sends its request with the device's number and takes only the
/// panel's status reply: any other reply is an error.
/// </summary>
internal abstract class DeviceCommandStep : DeviceStepBase
{
    private readonly AtsDgpDevice device;
    private readonly bool retry;

    protected DeviceCommandStep(IPanelContext context, AtsDgpDevice device, string id, bool retry, Action done, Action next)
        : base(context, device, id, done, next)
    {
        this.device = device;
        this.retry = retry;
    }

    protected internal override void ReadDeviceInfo(IMessage request)
    {
        request.SetProperty("Device", 0, device.Address);
        request.SetProperty("Retry", 0, retry);
    }

    protected internal override void HandleError(IMessage reply)
    {
        throw new InvalidOperationException(reply.Info.Id);
    }
}

internal sealed class PrepareStep : DeviceCommandStep
{
    internal PrepareStep(IPanelContext context, AtsDgpDevice device, Action done, Action next) : base(context, device, "Dgp:Prepare", false, done, next) { }
}

internal sealed class ConfigureStep : DeviceCommandStep
{
    internal ConfigureStep(IPanelContext context, AtsDgpDevice device, Action done, Action next) : base(context, device, "Dgp:Configure", false, done, next) { }
}

internal sealed class VerifyStep : DeviceCommandStep
{
    internal VerifyStep(IPanelContext context, AtsDgpDevice device, Action done, Action next) : base(context, device, "Dgp:Verify", false, done, next) { }
}

internal sealed class CommitStep : DeviceCommandStep
{
    internal CommitStep(IPanelContext context, AtsDgpDevice device, Action done, Action next) : base(context, device, "Dgp:Commit", false, done, next) { }
}

internal sealed class CompleteStep : DeviceCommandStep
{
    internal CompleteStep(IPanelContext context, AtsDgpDevice device, Action done, Action next) : base(context, device, "Dgp:Complete", false, done, next) { }
}

internal sealed class PrepareRetryStep : DeviceCommandStep
{
    internal PrepareRetryStep(IPanelContext context, AtsDgpDevice device, Action done, Action next) : base(context, device, "Dgp:Prepare", true, done, next) { }
}

internal sealed class ConfigureRetryStep : DeviceCommandStep
{
    internal ConfigureRetryStep(IPanelContext context, AtsDgpDevice device, Action done, Action next) : base(context, device, "Dgp:Configure", true, done, next) { }
}

internal sealed class VerifyRetryStep : DeviceCommandStep
{
    internal VerifyRetryStep(IPanelContext context, AtsDgpDevice device, Action done, Action next) : base(context, device, "Dgp:Verify", true, done, next) { }
}

internal sealed class CompleteRetryStep : DeviceCommandStep
{
    internal CompleteRetryStep(IPanelContext context, AtsDgpDevice device, Action done, Action next) : base(context, device, "Dgp:Complete", true, done, next) { }
}

/// <summary>
/// A step that exchanges the panel's stored settings of a device with the device: its messages are
/// filled from the database (InitializeMessages) and sent to the device, the device's replies take
/// their place, and the stages write them back (RunStages). Failures go to the error handler.
/// </summary>
internal abstract class ProcessStep
{
    private readonly Action<Exception> onError;
    private readonly IDbConnection databaseConnection;
    private readonly int panelId;
    private readonly PanelConnection panelConnection;
    private readonly AtsDgpDevice device;
    private readonly IMessage message;
    private readonly List<IMessage> requests = new List<IMessage>();
    private readonly Dictionary<string, IMessage> replies = new Dictionary<string, IMessage>(StringComparer.Ordinal);

    protected ProcessStep(Action<Exception> onError, IDbConnection databaseConnection, int panelId, PanelConnection panelConnection, AtsDgpDevice device, IMessage message)
    {
        this.onError = onError;
        this.databaseConnection = databaseConnection;
        this.panelId = panelId;
        this.panelConnection = panelConnection;
        this.device = device;
        this.message = message;
    }

    /// <summary>
    /// The number of stages the step's progress is counted in.
    /// </summary>
    internal abstract int StageCount();

    protected internal abstract void InitializeMessages();

    protected internal abstract void RunStages();

    /// <summary>
    /// The factory of the step's message: the step's own messages come from it.
    /// </summary>
    protected IMessageFactory GetMessageFactory()
    {
        return message.Factory;
    }

    protected IDbConnection GetDatabaseConnection()
    {
        return databaseConnection;
    }

    protected int GetPanelId()
    {
        return panelId;
    }

    /// <summary>
    /// Takes a message of the step: while the step loads, the message is queued for the device; once
    /// the device answered, the device's reply of that message is returned in its place.
    /// </summary>
    internal IMessage SetPackedIgnoredProperties(IMessage value)
    {
        IMessage reply;

        if (replies.TryGetValue(value.Info.Id, out reply))
        {
            return reply;
        }

        requests.Add(value);

        return value;
    }

    /// <summary>
    /// Runs the step; progress goes to the handler in stages, from 0 to StageCount.
    /// </summary>
    internal void Run(Action<int> progress)
    {
        try
        {
            requests.Clear();
            replies.Clear();
            InitializeMessages();
            progress?.Invoke(1);

            foreach (IMessage request in requests.ToArray())
            {
                IMessage reply = device.EndSend(panelConnection.BeginSendOnSender(device, request, null, null));

                if (reply != null)
                {
                    replies[request.Info.Id] = reply;
                }
            }

            requests.Clear();
            progress?.Invoke(StageCount() - 1);
            RunStages();
            progress?.Invoke(StageCount());
        }
        catch (Exception exception)
        {
            onError(exception);
        }
    }
}
