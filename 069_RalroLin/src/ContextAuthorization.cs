using System;
using UdPluginApi.Data;
using UdPluginApi.Framework.Context;

/// <summary>
/// Answers a plugin's permission questions with the check the context was opened with.
/// </summary>
internal sealed class ContextAuthorization : IUdContextAuthorization
{
	private readonly Predicate<UdPermissionType> isAuthorized;

	private ContextAuthorization(Predicate<UdPermissionType> isAuthorized)
	{
		this.isAuthorized = isAuthorized;
	}

	bool IUdContextAuthorization.IsAuthorized(UdPermissionType permissionType)
	{
		return isAuthorized(permissionType);
	}
}
