/*
 * Exposes the current user's index, name and language, reading through to the PanelConnection
 * taken from the cache on every property access; disposing does nothing beyond suppressing
 * finalization.
 */
using System;

using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;

internal sealed class UserInfoAdapter : IUserInfo
{
	private readonly PanelConnection connection;

	private UserInfoAdapter(PanelConnection connection)
	{
		this.connection = connection;
	}

	/// <inheritdoc/>
	int? IUserInfo.Index => this.connection.GetUserInfoIndex();

	/// <inheritdoc/>
	string IUserInfo.Name => this.connection.UserInfoName;

	/// <inheritdoc/>
	int? IUserInfo.Language => this.connection.GetUserInfoLimit();

	void IDisposable.Dispose()
	{
		this.DisposeResources(true);
		GC.SuppressFinalize(this);
	}

	internal static IUserInfo Create(PanelDeviceCache connection, int[] disposale)
	{
		// The int array is ignored; only the connection is kept.
		return new UserInfoAdapter(connection.GetConnection());
	}

	/// <summary>
	/// Frees, releases, or resets unmanaged resources.
	/// </summary>
	protected internal void DisposeResources(bool disposing)
	{
	}
}
