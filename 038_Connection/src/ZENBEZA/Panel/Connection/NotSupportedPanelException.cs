/*
 * Reports an unsupported panel model and firmware version. It keeps both values as properties and
 * builds its message from a culture resource. Both values are carried through serialization by the
 * protected constructor and GetObjectData.
 */
using System;
using System.Runtime.Serialization;
using ZENBEZA.Config;

namespace ZENBEZA.Panel.Connection;

[Serializable]
public class NotSupportedPanelException : NotSupportedException
{
	/// <summary>
	/// These three constructors leave Model and FirmwareVersion null.
	/// </summary>
	[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
	public NotSupportedPanelException() : base() { }

	[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
	public NotSupportedPanelException(String message) : base(message) { }

	[Obsolete("The exception is provided only to remove warning from FxCop analyzer.")]
	public NotSupportedPanelException(String message, Exception innerException) : base(message, innerException) { }

	/// <summary>
	/// The resource text is formatted with model as its first argument and firmwareVersion as its
	/// second.
	/// </summary>
	public NotSupportedPanelException(String model, String firmwareVersion) : base(CultureResources.Format("ZENBEZA.Devices.NotSupported.PanelVersion", model, firmwareVersion))
	{
		Model = model;
		FirmwareVersion = firmwareVersion;
	}

	protected NotSupportedPanelException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		// The keys read here must match the keys written in GetObjectData, or deserialization
		// cannot find them.
		Model = info.GetString("Model");
		FirmwareVersion = info.GetString("FirmwareVersion");
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		// The base call runs first so the standard exception data is stored along with the two
		// extra values.
		base.GetObjectData(info, context);
		info.AddValue("Model", Model);
		info.AddValue("FirmwareVersion", FirmwareVersion);
	}

	public String Model { get; private set; }

	public String FirmwareVersion { get; private set; }
}
