/// <summary>
/// Fixed settings for a panel request of kind 3: request and reply message types, a localized
/// display name, the sequence property and five property-name pairs. Kind and sequence id match the
/// first two SC106 routes in MessageRouter.
/// </summary>
internal sealed class OutputChannelDefinition : PanelRequestBase {
	public OutputChannelDefinition() {
	}

	internal override MessageKind GetMessageKind() {
		return (MessageKind)3;
	}

	internal override string GetMessageType() {
		return StringResolver.ResolveString(-296944921);
	}

	internal override string GetDisplayName() {
		return ResourceStrings.GetLocalizedText36();
	}

	internal override string GetReplyId() {
		return StringResolver.ResolveString(-296944948);
	}

	internal override string GetSequenceProperty() {
		return StringResolver.ResolveString(-296950691);
	}

	/// <summary>
	/// All five second names also appear among InputChannelDefinition's pairs.
	/// </summary>
	internal override void RegisterProperties() {
		propertyNames.Add(StringResolver.ResolveString(-296944942), StringResolver.ResolveString(-296944412));
		propertyNames.Add(StringResolver.ResolveString(-296945117), StringResolver.ResolveString(-296944441));
		propertyNames.Add(StringResolver.ResolveString(-296945103), StringResolver.ResolveString(-296943785));
		propertyNames.Add(StringResolver.ResolveString(-296945122), StringResolver.ResolveString(-296944606));
		propertyNames.Add(StringResolver.ResolveString(-296945046), StringResolver.ResolveString(-296944616));
	}
}
