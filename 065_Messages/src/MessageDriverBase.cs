/*
 * Base for message drivers: subclasses supply the protocol type and builders for the attribute,
 * message-info and property-info collections and the message factory. Each collection is built on
 * first request and kept only through a weak reference, so it is rebuilt after the garbage
 * collector reclaims it. A lock on each reference makes concurrent callers share one instance
 * while it lives. CreateFactory builds a new factory on every call.
 */
using System;

using Ace;

internal abstract class MessageDriverBase: IMessageDriver {
	#region Drivers
	protected abstract int GetProtocolType();

	protected abstract IAttributeCollection CreateAttributes();

	protected abstract IMessageInfoCollection CreateMessageInfos();

	protected abstract IPropertyInfoCollection CreatePropertyInfos();

	protected abstract IMessageFactory CreateMessageFactory();
	#endregion

	/// <summary>
	/// Each WeakReference also serves as the lock for its own collection and is never replaced,
	/// only retargeted.
	/// </summary>
	private readonly WeakReference attributesCache = new WeakReference(null);
	private readonly WeakReference messagesCache = new WeakReference(null);
	private readonly WeakReference propertiesCache = new WeakReference(null);

	protected MessageDriverBase() {
	}

	#region Public interfaces
	public int ProtocolType {
		get { return GetProtocolType(); }
	}

	public IAttributeCollection Attributes {
		get {
			lock (attributesCache) {
				IAttributeCollection attributes = attributesCache.Target as IAttributeCollection;

				// Null means the collection was never built or has been collected.
				if (attributes == null) {
					attributes = CreateAttributes();
					attributesCache.Target = attributes;
				}

				return attributes;
			}
		}
	}

	public IMessageInfoCollection Messages {
		get {
			lock (messagesCache) {
				IMessageInfoCollection messages = messagesCache.Target as IMessageInfoCollection;

				if (messages == null) {
					messages = CreateMessageInfos();
					messagesCache.Target = messages;
				}

				return messages;
			}
		}
	}

	public IPropertyInfoCollection Properties {
		get {
			lock (propertiesCache) {
				IPropertyInfoCollection properties = propertiesCache.Target as IPropertyInfoCollection;

				if (properties == null) {
					properties = CreatePropertyInfos();
					propertiesCache.Target = properties;
				}

				return properties;
			}
		}
	}

	public IMessageFactory CreateFactory() {
		return CreateMessageFactory();
	}
	#endregion

	internal interface IDriverFactory {
		int GetMatchScore(byte[] binary);
		IMessageDriver CreateDriver(byte[] binary);
	}
}
