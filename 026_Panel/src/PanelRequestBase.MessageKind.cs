/// <summary>
/// The rest of PanelRequestBase: the kind of a request and its request message id.
/// </summary>
internal abstract partial class PanelRequestBase
{
	internal abstract MessageKind GetMessageKind();

	internal abstract string GetMessageType();
}

/// <summary>
/// The kinds of panel requests.
/// </summary>
internal enum MessageKind
{
	Status = 1,
	Settings = 2,
	Test = 4,
	Return = 6,
	DeviceInfo = 8
}
