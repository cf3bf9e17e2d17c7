using System;

namespace ZENBEZA.Utilities
{
	/// <summary>
	/// Guids identifying SYTELOR plugin entry points.
	/// </summary>
	public interface IExternalGuids
	{
		Guid CDC4Plugin { get; }
		Guid CDC4Plugin_ActivateEditor { get; }
		Guid CDC4Plugin_FindDevicesBySerialNo { get; }
	}
}
