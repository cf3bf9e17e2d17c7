/*
 * Answers whether a client is registered with a given client type by asking the client registry,
 * and turns any failure into false.
 */
using System;
using CommunicationManager.Properties;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Utilities;

internal sealed class ClientRegistrationCheck : IClientRegistry
{
	internal ClientRegistrationCheck(ActivityLog activityLog, IUdFailureLog failureLog, ILog log, ClientRegistry clientRegistry)
	{
		this.activityLog = activityLog;
		this.failureLog = failureLog;
		this.log = log;
		this.clientRegistry = clientRegistry;
	}

	bool IClientRegistry.ChangeClientType(int clientId, ClientType clientType)
	{
		bool result;
		try
		{
			result = this.clientRegistry.IsRegistered(clientId, clientType);
		}
		catch (Exception ex)
		{
			if (this.failureLog.LogOn)
			{
				this.failureLog.Write(string.Format(Resources.FailClientTypeVerify, clientId, clientType, ex));
			}
			this.activityLog.LogException(ex, ex.Message);
			result = false;
		}
		return result;
	}

	private readonly ActivityLog activityLog;

	private readonly IUdFailureLog failureLog;

	private readonly ILog log;

	private readonly ClientRegistry clientRegistry;
}
