/*
 * Immediate and scheduled activation or deactivation of one Int16 output, each reporting bool.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlOutputTrigger : IControlGeneric, IPanelControl, IDisposable
	{
		bool Activate(Int16 outputId);
		bool Deactivate(Int16 outputId);
		bool SheduleActivate(Int16 outputId);
		bool SheduleDeactivate(Int16 outputId);
	}
}
