// The steps of a DGP device's command sequences (DgpSequenceBuilder, PipelineBuilder) that no family
// holds: written from the builders, on DeviceCommand as the sequences' own steps (DgpWarmupStep,
// DgpDeviceInfoQuery) are. Each sends its command and takes the panel's batch reply (DeviceCommand
// runs the next step once the panel performed it); a reply of another kind is refused, as the
// sequences' own send-only steps refuse it. Their message names are in no part of the tree (the
// family's driver file names them): they are named here in the "$." form of the family's other batch
// messages (PanelConnection.Batch.Print.cs), so a real panel may differ.
using System;
using Ace;
using Ace.Ats;
using ZENBEZA.Config;

/// <summary>
/// A command of a DGP device sequence that carries nothing but its name.
/// </summary>
internal abstract class DeviceSequenceStep : DeviceCommand
{
	protected DeviceSequenceStep(IDatabaseContext context, AtsDgpDevice device, string id, Action failure, Action success)
		: base(context, device, id, failure, success)
	{
	}

	protected internal override void BuildRequest(IMessage request)
	{
	}

	protected internal override void OnReceiving(IMessage reply)
	{
		throw new InvalidOperationException(CultureResources.GetString(StringResolver.Lookup(1061049358)));
	}
}

/// <summary>
/// First step of attaching: the device drops what it held.
/// </summary>
internal sealed class DeviceCleanupStep : DeviceSequenceStep
{
	internal DeviceCleanupStep(IDatabaseContext context, AtsDgpDevice device, Action failure, Action success)
		: base(context, device, "$.DgpCleanup", failure, success)
	{
	}
}

/// <summary>
/// Attaching: the device finishes its work in progress.
/// </summary>
internal sealed class DeviceFinishStep : DeviceSequenceStep
{
	internal DeviceFinishStep(IDatabaseContext context, AtsDgpDevice device, Action failure, Action success)
		: base(context, device, "$.DgpFinish", failure, success)
	{
	}
}

/// <summary>
/// Attaching: the device keeps what it was given.
/// </summary>
internal sealed class DeviceCommitStep : DeviceSequenceStep
{
	internal DeviceCommitStep(IDatabaseContext context, AtsDgpDevice device, Action failure, Action success)
		: base(context, device, "$.DgpCommit", failure, success)
	{
	}
}

/// <summary>
/// Last command of attaching: the device connects.
/// </summary>
internal sealed class ConnectStage : DeviceSequenceStep
{
	internal ConnectStage(IDatabaseContext context, AtsDgpDevice device, Action failure, Action success)
		: base(context, device, "$.DgpConnect", failure, success)
	{
	}
}

/// <summary>
/// First step of detaching: the device closes its connection.
/// </summary>
internal sealed class CloseStage : DeviceSequenceStep
{
	internal CloseStage(IDatabaseContext context, AtsDgpDevice device, Action failure, Action success)
		: base(context, device, "$.DgpClose", failure, success)
	{
	}
}

/// <summary>
/// Detaching: the device checks itself before it takes its settings.
/// </summary>
internal sealed class DgpCheckStep : DeviceSequenceStep
{
	internal DgpCheckStep(IDatabaseContext context, AtsDgpDevice device, Action failure, Action success)
		: base(context, device, "$.DgpCheck", failure, success)
	{
	}
}

/// <summary>
/// Last step of detaching: the device starts with its settings.
/// </summary>
internal sealed class DeviceStartupStep : DeviceSequenceStep
{
	internal DeviceStartupStep(IDatabaseContext context, AtsDgpDevice device, Action failure, Action success)
		: base(context, device, "$.DgpStartup", failure, success)
	{
	}
}
