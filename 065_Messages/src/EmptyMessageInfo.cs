/*
 * Message info with a null id, a new AttributeMap on every read, and default (empty) properties.
 */
using  Ace;

internal struct EmptyMessageInfo : IMessageInfo {
    string IMessageInfo.Id {
        get { return null; }
    }
    IAttributeCollection IMessageInfo.Attributes {
        get { return new AttributeMap(); }
    }
    IPropertyInfoCollection IMessageInfo.Properties {
        get { return default(EmptyPropertyCollection); }
    }
}
