/*
 * Activates or deactivates one output by Int16 id, each with a bool result.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlOutputTest : IControlGeneric, IPanelControl, IDisposable
	{
		bool Activate(Int16 outputId);
		bool Deactivate(Int16 outputId);
	}
}
