// Written: the base of DefaultNameProvider/DefaultTitleProvider and an entry of AtsDeviceConfigurator's editor map, a device list
// editor (EvteTix's DefaultNameProvider derives from DeviceListEditor the same way) whose query is its name and whose empty text is its title.

/// <summary>
/// Device list editor named by its deriving provider: GetName gives the device query, GetTitle the
/// text stored when nothing is checked.
/// </summary>
internal class NamedComponentBase : DeviceListEditor
{
	public NamedComponentBase()
	{
	}

	internal NamedComponentBase(string title)
		: base(title)
	{
	}

	protected virtual string GetName()
	{
		return base.GetDeviceQuery();
	}

	protected virtual string GetTitle()
	{
		return base.GetNullItemText();
	}

	protected sealed override string GetDeviceQuery()
	{
		return GetName();
	}

	protected sealed override string GetNullItemText()
	{
		return GetTitle();
	}
}
