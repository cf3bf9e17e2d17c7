/*
 * Starts or stops a remote PC connection by short connection id, reporting bool.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlRemotePCConnection : IControlGeneric, IPanelControl, IDisposable
	{
		bool StartPCConnection(short connectionId);
		bool StopPCConnection(short connectionId);
	}
}
