/*
 * Sets the panel clock from one DateTime and reports success as bool.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlChangeDateTime : IControlGeneric, IPanelControl, IDisposable
	{
		bool SetTimeDate(DateTime time);
	}
}
