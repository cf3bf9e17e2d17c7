/// <summary>
/// Fixed settings for a panel request of kind 7: request and reply message types, a localized
/// display name, the sequence property and twelve property-name pairs. The kind and sequence
/// property are the same ones MessageRouter registers for its RM88 commands.
/// </summary>
internal sealed class InputChannelDefinition : PanelRequestBase {
	public InputChannelDefinition() {
	}
	/// <summary>
	/// Same id as the sequence property of every RM88 route in MessageRouter.
	/// </summary>
	internal override string GetSequenceProperty() {
		return StringResolver.ResolveString(-296950536);
	}
	internal override MessageKind GetMessageKind() {
		return (MessageKind)7;
	}
	internal override string GetMessageType() {
		return StringResolver.ResolveString(-296944472);
	}
	internal override string GetDisplayName() {
		return ResourceStrings.GetLocalizedText18();
	}
	internal override string GetReplyId() {
		return StringResolver.ResolveString(-296944463);
	}
	/// <summary>
	/// Several second names are shared with OutputChannelDefinition, and the third pair's second
	/// name is the flag CounterSync reads for state 3.
	/// </summary>
	internal override void RegisterProperties() {
		propertyNames.Add(StringResolver.ResolveString(-296944489), StringResolver.ResolveString(-296944412));
		propertyNames.Add(StringResolver.ResolveString(-296944391), StringResolver.ResolveString(-296944441));
		propertyNames.Add(StringResolver.ResolveString(-296944426), StringResolver.ResolveString(-296944606));
		propertyNames.Add(StringResolver.ResolveString(-296944590), StringResolver.ResolveString(-296944616));
		propertyNames.Add(StringResolver.ResolveString(-296944541), StringResolver.ResolveString(-296944568));
		propertyNames.Add(StringResolver.ResolveString(-296944558), StringResolver.ResolveString(-296943684));
		propertyNames.Add(StringResolver.ResolveString(-296943733), StringResolver.ResolveString(-296943724));
		propertyNames.Add(StringResolver.ResolveString(-296943643), StringResolver.ResolveString(-296943632));
		propertyNames.Add(StringResolver.ResolveString(-296943680), StringResolver.ResolveString(-296943834));
		propertyNames.Add(StringResolver.ResolveString(-296943858), StringResolver.ResolveString(-296943843));
		propertyNames.Add(StringResolver.ResolveString(-296943763), StringResolver.ResolveString(-296943751));
		propertyNames.Add(StringResolver.ResolveString(-296943802), StringResolver.ResolveString(-296943785));
	}
}
