/*
 * ChangeWalkTestMode takes Clear (0), Set (1) or Toggle (2).
 */
using System;

namespace ZENBEZA.Utilities
{
	public enum WalkTestMode 
	{
		Clear = 0,
		Set = 1,
		Toggle = 2
	};

	public interface IControlWalkTestMode : IControlGeneric, IPanelControl, IDisposable
	{
		bool ChangeWalkTestMode(WalkTestMode mode);
	}
}
