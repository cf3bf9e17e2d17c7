/*
 * Prepares a restore-point transaction for an object: builds a temporary context for the object
 * index, substitutes a lookup string when no name is given, and asks the helper for an
 * ArchiveAndData restore.
 */
using RalroLin.Api;
using UdPluginApi.Data;
using UdPluginApi.Framework;

internal sealed class AutomaticRestorePoint : IUdAutomaticRestorePoint {
	private readonly IContextFactory contextFactory;

	private readonly IRestorePointHelper restorePointHelper;

	private AutomaticRestorePoint(IContextFactory contextFactory, IRestorePointHelper restorePointHelper)
	{
		this.contextFactory = contextFactory;
		this.restorePointHelper = restorePointHelper;
	}

	IUdTransaction IUdAutomaticRestorePoint.Prepare(int objectIndex, string name)
	{
		IUdContext udContext = contextFactory.Temporary(objectIndex);
		return restorePointHelper.Prepare(udContext, name ?? StringLookup.Get(-1350914000), UdRestoreType.ArchiveAndData, null);
	}
}
