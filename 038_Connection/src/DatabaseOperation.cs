// The base of the sessions that move a DGP controller's records between the panel and the database
// (PanelSyncOperation2, TimeWindowCommandBase, PanelPollingSession; BraleNix's DeviceSessionBase,
// in no part either, is its version), written from their calls: a write (ExecuteRequest) sends the
// database's records to the controller, a read (SynchronizeAttributes) stores the controller's
// records in the database. Its requests go to the controller through the panel and are sent again
// while the controller is busy. It is the database context of the device commands it runs
// (DeviceCommand).
using System;
using System.Data;
using System.Threading;
using Ace;
using Ace.Ats;
using UdPluginApi.Utilities;
using ZENBEZA.Panel.Connection;
using ZalvaRel.IoC;

internal abstract class DatabaseOperation : IDatabaseContext
{
	private readonly Action<Exception> errorHandler;
	private readonly IDbConnection dbConnection;
	private readonly int panelId;
	private readonly PanelConnection connection;
	private readonly AtsDgpDevice device;
	private IUdProgressIndicator progress;
	private int lastStep;

	protected DatabaseOperation(Action<Exception> onError, IDbConnection dbConnection, int panelId, PanelConnection connection, AtsDgpDevice device, string description)
	{
		errorHandler = onError;
		this.dbConnection = dbConnection;
		this.panelId = panelId;
		this.connection = connection;
		this.device = device;
	}

	/// <summary>
	/// How often a request is sent while the controller answers busy.
	/// </summary>
	internal virtual int MaxRetryCount => connection.GetMaxRetries();

	/// <summary>
	/// The version of the session's record layout.
	/// </summary>
	internal virtual int GetVersion()
	{
		return 1;
	}

	/// <summary>
	/// Writes the database's records to the controller.
	/// </summary>
	protected internal abstract void ExecuteRequest(IPanelFlags flags);

	/// <summary>
	/// Stores the controller's records in the database.
	/// </summary>
	protected internal abstract void SynchronizeAttributes(IPanelFlags flags);

	/// <summary>
	/// Runs the write or the read, its steps shown on the progress indicator.
	/// </summary>
	internal void Run(IPanelFlags flags, bool write, IUdProgressIndicator indicator)
	{
		progress = indicator;
		if (write)
		{
			ExecuteRequest(flags);
		}
		else
		{
			SynchronizeAttributes(flags);
		}
	}

	protected Action<Exception> ErrorHandler => errorHandler;

	protected internal IDbConnection GetDbConnection()
	{
		return dbConnection;
	}

	/// <summary>
	/// The controller's record in the database.
	/// </summary>
	protected internal int GetPanelId()
	{
		return panelId;
	}

	/// <summary>
	/// The panel's device in the database.
	/// </summary>
	protected internal int GetOperationId()
	{
		return connection.GetDeviceIdentifier();
	}

	protected internal IUdFailureLog GetFailureLog()
	{
		return connection.GetFailureLog();
	}

	/// <summary>
	/// The factory of the controller's messages.
	/// </summary>
	protected internal IMessageFactory GetMessageFactory()
	{
		return ((IServiceProvider)connection).Resolve<IMessageFactoryProvider>().GetStatusFactory();
	}

	protected internal string GetPanelFirmwareVersion()
	{
		return connection.Info.Version;
	}

	/// <summary>
	/// The controller's number (its address) and module (the panel's hardware variant).
	/// </summary>
	protected internal DgpPanelInfo GetPanelInfo()
	{
		return new DgpPanelInfo(device.Address, connection.Info.HwVariant);
	}

	/// <summary>
	/// Sends a request to the controller and returns its reply; a busy controller (fault 21) gets it
	/// again a second later, up to MaxRetryCount times.
	/// </summary>
	protected internal IMessage ParallelOperationsHandler(IMessage request)
	{
		for (int attempt = 1; ; attempt++)
		{
			try
			{
				return connection.ExecuteDgpMessage(device, request);
			}
			catch (AtsFaultException fault)
			{
				if (fault.Code != 21 || attempt >= MaxRetryCount)
				{
					throw;
				}
				Thread.Sleep(1000);
			}
		}
	}

	protected internal void InvokeOperationProgress(int step)
	{
		lastStep = step;
		progress?.Progress(step, null);
	}

	protected internal void InvokeOperationProgress(string text)
	{
		progress?.Progress(lastStep, text);
	}

	IDbConnection IDatabaseContext.GetDbConnection()
	{
		return dbConnection;
	}

	PanelConnection IDatabaseContext.GetConnection()
	{
		return connection;
	}

	int IDatabaseContext.GetRetryLimit()
	{
		return MaxRetryCount;
	}

	void IDatabaseContext.ReportError(Exception error)
	{
		errorHandler(error);
	}
}

/// <summary>
/// The controller a session runs on: its number and module.
/// </summary>
internal sealed class DgpPanelInfo
{
	private readonly int controllerNumber;
	private readonly int moduleNumber;

	internal DgpPanelInfo(int controllerNumber, int moduleNumber)
	{
		this.controllerNumber = controllerNumber;
		this.moduleNumber = moduleNumber;
	}

	internal int GetControllerNumber()
	{
		return controllerNumber;
	}

	internal int GetModuleNumber()
	{
		return moduleNumber;
	}
}

/// <summary>
/// The state a session runs in (IPanelFlags), as the job that starts it found the panel.
/// </summary>
internal sealed class SessionFlags : IPanelFlags
{
	private readonly bool online;
	private readonly bool authorized;
	private readonly bool locked;
	private readonly bool busy;

	internal SessionFlags(bool online, bool authorized, bool locked, bool busy)
	{
		this.online = online;
		this.authorized = authorized;
		this.locked = locked;
		this.busy = busy;
	}

	bool IPanelFlags.IsOnline() => online;

	bool IPanelFlags.IsAuthorized() => authorized;

	bool IPanelFlags.IsLocked() => locked;

	bool IPanelFlags.IsBusy() => busy;
}

/// <summary>
/// PanelSyncOperation2's and TimeWindowCommandBase's name for DbCommandHolder, with the panel
/// parameter their commands share.
/// </summary>
internal abstract class CommandBase : DbCommandHolder
{
	private IDbDataParameter panelParameter;

	internal CommandBase(IDbConnection connection) : base(connection)
	{
	}

	internal IDbCommand GetDbCommand()
	{
		return GetCommand();
	}

	/// <summary>
	/// Sets the controller's record the command runs for (the parameter is added on first use).
	/// </summary>
	internal void SetPanelId(int panelId)
	{
		if (panelParameter == null)
		{
			panelParameter = GetCommand().CreateParameter();
			panelParameter.ParameterName = StringResolver.Lookup(1061048732);
			panelParameter.DbType = DbType.Int32;
			GetCommand().Parameters.Add(panelParameter);
		}
		panelParameter.Value = panelId;
	}
}
