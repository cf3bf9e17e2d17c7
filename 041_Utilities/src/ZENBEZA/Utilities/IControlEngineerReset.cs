/*
 * An int code comes from GetResetCode and goes into DoReset; GetResetResult gives a bool.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlEngineerReset : IControlGeneric, IPanelControl, IDisposable
	{
		int GetResetCode();
		void DoReset(int engineerResetCode);
		bool GetResetResult();
	}
}
