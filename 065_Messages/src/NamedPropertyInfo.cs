/*
 * Immutable pair of an id and an attribute collection, exposed only through explicit IPropertyInfo
 * members.
 */
using Ace;

internal sealed class NamedPropertyInfo: IPropertyInfo {
	private readonly string id;
	private readonly IAttributeCollection attributes;

	internal NamedPropertyInfo(string id, IAttributeCollection attributes) {
		this.id = id;
		this.attributes = attributes;
	}

	string IPropertyInfo.Id { get { return id; } }
	IAttributeCollection IPropertyInfo.Attributes { get { return attributes; } }
}
