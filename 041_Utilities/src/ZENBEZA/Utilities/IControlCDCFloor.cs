/*
 * Floor access and secure commands, each addressed by a short lift id and floor id.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlCDCFloor : IControlGeneric, IPanelControl, IDisposable
	{
		bool Access(short liftId,  short floorId);
		bool Secure(short liftId,  short floorId);
	}
}
