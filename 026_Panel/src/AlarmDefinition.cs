/// <summary>
/// Supplies the fixed settings of one panel request through the MessageDispatcherBase overrides:
/// message kind 5, the request and reply message types, a localized display name, one property used
/// for both sequence and address, and thirteen property-name pairs. Every override returns a string
/// resolved from a constant id, so the values are the same on every call.
/// </summary>
internal sealed class AlarmDefinition : MessageDispatcherBase {
	public AlarmDefinition() {
	}
	/// <summary>
	/// Kind 5 and the sequence property below are the same kind and sequence id that MessageRouter
	/// registers for its DVUC commands.
	/// </summary>
	internal override MessageKind GetMessageKind() {
		return (MessageKind)5;
	}
	internal override string GetMessageType() {
		return StringResolver.ResolveString(-296943960);
	}
	internal override string GetReplyId() {
		return StringResolver.ResolveString(-296943986);
	}
	internal override string GetDisplayName() {
		return ResourceStrings.GetLocalizedText23();
	}
	internal override string GetSequenceProperty() {
		return StringResolver.ResolveString(-296949867);
	}
	internal override string GetAddressProperty() {
		// Resolves the same id as GetSequenceProperty, so one property serves as both sequence and
		// address.
		return StringResolver.ResolveString(-296949867);
	}
	/// <summary>
	/// Each call adds one key and its paired name to the inherited propertyNames collection, in
	/// this fixed order.
	/// </summary>
	internal override void RegisterProperties() {
		propertyNames.Add(StringResolver.ResolveString(-296943979), StringResolver.ResolveString(-296943903));
		propertyNames.Add(StringResolver.ResolveString(-296943888), StringResolver.ResolveString(-296943908));
		propertyNames.Add(StringResolver.ResolveString(-296944081), StringResolver.ResolveString(-296944076));
		propertyNames.Add(StringResolver.ResolveString(-296944127), StringResolver.ResolveString(-296944111));
		propertyNames.Add(StringResolver.ResolveString(-296944028), StringResolver.ResolveString(-296944014));
		propertyNames.Add(StringResolver.ResolveString(-296944057), StringResolver.ResolveString(-296944043));
		propertyNames.Add(StringResolver.ResolveString(-296945242), StringResolver.ResolveString(-296945226));
		propertyNames.Add(StringResolver.ResolveString(-296945267), StringResolver.ResolveString(-296945255));
		propertyNames.Add(StringResolver.ResolveString(-296945176), StringResolver.ResolveString(-296945165));
		propertyNames.Add(StringResolver.ResolveString(-296945186), StringResolver.ResolveString(-296945370));
		propertyNames.Add(StringResolver.ResolveString(-296945358), StringResolver.ResolveString(-296945377));
		propertyNames.Add(StringResolver.ResolveString(-296945300), StringResolver.ResolveString(-296945288));
		propertyNames.Add(StringResolver.ResolveString(-296945340), StringResolver.ResolveString(-296945323));
	}
}
