/// <summary>
/// Pairs a DeviceInfo with a display label, and ToString returns that label so list controls show
/// it.
/// </summary>
internal sealed class LabeledValue
{
	private DeviceInfo device;
	private string label;

	internal LabeledValue(DeviceInfo device, string label)
	{
		SetDevice(device);
		SetLabel(label);
	}

	internal DeviceInfo GetDevice() => device;

	private void SetDevice(DeviceInfo value) => device = value;

	internal string GetLabel() => label;

	private void SetLabel(string value) => label = value;

	public override string ToString() => GetLabel();
}
