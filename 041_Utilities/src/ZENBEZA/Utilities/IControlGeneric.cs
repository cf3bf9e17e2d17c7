/*
 * Base of the control session interfaces: a ConnectionLost event, Status, and valid-object bits
 * and names per device type.
 */
using System;
using System.Collections;

namespace ZENBEZA.Utilities
{
	public interface IControlGeneric : IPanelControl, IDisposable
	{
		event Action ConnectionLost;

		ControlState Status();
		BitArray GetValidObjects(ZENBEZADevices deviceType);
		string GetObjectName(ZENBEZADevices deviceType, int index);
	}
}
