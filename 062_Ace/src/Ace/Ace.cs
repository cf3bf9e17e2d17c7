using System;

namespace Ace
{
	/// <summary>
	/// Message has changes that due to dependencies should also trigger notification
	/// </summary>
	public interface IMessage
	{
		/// <summary>
		/// Get message factory
		/// </summary>
		IMessageFactory Factory { get; }

		/// <summary>
		/// Gets or sets the number of separate instances of message repeated.
		/// </summary>
		/// <remarks>
		/// There may be minimum/maximum values for a specific message.
		/// </remarks>
		/// <value>The count.</value>
		int Count { get; set; }

		/// <summary>
		/// Gets the message information.
		/// </summary>
		/// <value>The info.</value>
		IMessageInfo Info { get; }

		/// <summary>
		/// Gets the validation status of the message.
		/// </summary>
		/// <value>
		///   <c>true</c> if all property values are valid; otherwise <c>false</c>.
		/// </value>
		bool Valid { get; }

		/// <summary>
		/// Gets the message property value.
		/// </summary>
		/// <param name="id">The message identifier identifier.</param>
		/// <param name="index">The property index. 0..Messge.Count-1.</param>
		/// <param name="aux">additional input value. Driver should make copy if values are modified or will need to be stored.</param>
		/// <returns>property value</returns>
		object GetProperty(string id, int index, object aux);

		/// <summary>
		/// Sets the message property value.
		/// </summary>
		/// <param name="id">The message identifier identifier.</param>
		/// <param name="index">The property index. 0..Messge.Count-1.</param>
		/// <param name="value">The property value.</param>
		void SetProperty(string id, int index, object value);

		/// <summary>
		/// Gets the message status.
		/// </summary>
		/// <param name="id">The message identifier identifier.</param>
		/// <param name="index">The property index. 0..Messge.Count-1.</param>
		PropertyStatus GetPropertyStatus(string id, int index);
	}

	/// <summary>
	/// Attribute names enumerate as strings, and the indexer maps a name to its value text.
	/// </summary>
	public interface IAttributeCollection : System.Collections.Generic.IEnumerable<string>
	{
		string this[string attribute] { get; }
	}

	/// <summary>
	/// Describes one property. IPropertyInfoCollection looks instances up by this Id.
	/// </summary>
	public interface IPropertyInfo
	{
		/// <summary>
		/// Gets the property identifier.
		/// </summary>
		/// <value>The property identifier.</value>
		string Id { get; }

		/// <summary>
		/// Gets the property attributes like DisplayName, ReadOnly, Description,...
		/// </summary>
		/// <value>The attributes.</value>
		IAttributeCollection Attributes { get; }
	}

	/// <summary>
	/// Returned both per message type (IMessageInfo.Properties) and across all messages
	/// (IMessageDriver.Properties). The indexer takes the property Id.
	/// </summary>
	public interface IPropertyInfoCollection : System.Collections.Generic.IEnumerable<IPropertyInfo>
	{
		IPropertyInfo this[string id] { get; }
	}

	/// <summary>
	/// Static description of a message type. IMessage.Info returns one, and its MinCount/MaxCount
	/// attributes are the documented bounds for IMessage.Count.
	/// </summary>
	public interface IMessageInfo
	{
		/// <summary>
		/// Gets the message identifier.
		/// </summary>
		/// <value>The message identifier.</value>
		string Id { get; }

		/// <summary>
		/// Gets the attributes like DisplayType, Description, MinCount, MaxCount, ...
		/// </summary>
		/// <value>The attributes.</value>
		IAttributeCollection Attributes { get; }

		/// <summary>
		/// Gets the message properties.
		/// </summary>
		/// <value>The properties.</value>
		IPropertyInfoCollection Properties { get; }
	}

	/// <summary>
	/// Driver catalogue of message types exposed by IMessageDriver.Messages. The indexer key is
	/// named messageName, while each entry exposes it as Id.
	/// </summary>
	public interface IMessageInfoCollection : System.Collections.Generic.IEnumerable<IMessageInfo>
	{
		IMessageInfo this[string messageName] { get; }
	}

	/// <summary>
	/// Per-property state returned by IMessage.GetPropertyStatus for one id and one index in
	/// 0..Count-1.
	/// </summary>
	public enum PropertyStatus
	{
		Ok,
		Disabled,
		/// <summary>
		/// IMessage.Valid is documented as true only when every property value is valid.
		/// </summary>
		Invalid,

		// Names the message driver (065) and the families use for the same three states.
		Available = Ok,
		Set = Ok,
		Okay = Ok,
		No_error = Ok,
		OK = Ok,
		Valid = Ok,
		Good = Ok,
		Present = Ok,
		Assigned = Ok,
		Modified = Ok,
		Loaded = Ok,
		Unavailable = Disabled,
		Undefined = Disabled,
		NotSet = Disabled,
		Missing = Disabled,
		Blocked = Disabled,
		Empty = Disabled,
		NotAvail = Disabled,
		NonExisting = Disabled,
		Null = Disabled,
		Unset = Disabled,
		DeviceAnswerMissing = Disabled,
		Loading = Disabled,
		OutOfRange = Invalid,
		InValid = Invalid,
		Faulted = Invalid
	}

	/// <summary>
	/// Messages factory for device driver. Requirements:
	/// - ThreadSafety: CreateMessage, GetProperty and SetPropery may be called from different threads (even concurrently when messages are not from the same message factory)
	/// - ThreadSafety: Accessing from listener or core thread can occur
	/// - Lifetime: Factory is always created before any ICommunicator and must be disposed (IDisposable) when not used anymore (this is done by platform core).
	/// - Dependent properties: When message/property value is dependent on other property values - it is driver responsibility to encapsulate this. Driver attributes or infos may change during the life of factory and/or message.
	/// - Storing: Message store may occur at any time. In such case factory should not be runtime disposed. Implementation should make copy of the message if muli-threaded (fast) store/restore is requested.
	/// - Listener: Factory may optionally also implement INotifyPropertyChanged in such case core will add change listener but driver is responsible to generate notification events (fro ex. load or external event).
	/// </summary>
	public interface IMessageFactory
	{
	    /// <summary>
	    /// Encoding for text based drivers
	    /// </summary>
	    System.Text.Encoding Encoding { get; set; }

	    /// <summary>
	    /// Gets the driver.
	    /// </summary>
	    /// <value>The driver.</value>
	    IMessageDriver Driver { get; }

	    /// <summary>
	    /// Creates the message. 
	    /// </summary>
	    /// <param name="id">The message identifier.</param>
	    /// <returns>IMessage.</returns>
	    /// <remarks>Communicator calls this method always with valid id.</remarks>
	    IMessage CreateMessage(string id);

	    /// <summary>
	    /// Loads the message from stream stream.
	    /// </summary>
	    /// <param name="inputStream">The input stream.</param>
	    /// <returns>IMessage.</returns>
	    /// <remarks>This method will be called also from another thread. Original stream should never be disposed by the implementation!</remarks>
	    IMessage LoadMessage(System.IO.Stream inputStream);

	    /// <summary>
	    /// Stores the message on output stream. Stream should not be disposed at the end!
	    /// </summary>
	    /// <param name="outputStream">The output stream.</param>
	    /// <param name="message">The message.</param>
	    /// <remarks>This method will be called also from another thread. Original stream should never be disposed by the implementation!</remarks>
	    void StoreMessage(System.IO.Stream outputStream, IMessage message);

		/// <summary>
		/// Same id, index and aux shape as IMessage.GetProperty, but it takes no message, so it
		/// cannot address one specific message. The factory must allow calls from listener and core
		/// threads.
		/// </summary>
		object GetProperty(string id, int index, object aux);

		/// <summary>
		/// Factory-level setter with no message argument. Per the factory rules it may run on a
		/// thread other than the creator's.
		/// </summary>
		void SetProperty(string id, int index, object value);
	}

	/// <summary>
	/// Interface for exchange of messages in user comfortable format.
	/// </summary>
	/// <remarks>Message factory should create message that driver is able to cast to this interface and use
	/// it for all the time. When driver requires message with different info the need to create new message.
	/// MessageDriver should not be changed during the life - rather create dependent factory/message.</remarks>
	public interface IMessageDriver
	{
		/// <summary>
		/// Gets the type of the protocol.
		/// </summary>
		/// <value>The type of the protocol.</value>
		int ProtocolType { get; }

		/// <summary>
		/// Returns the general attributes for driver, communicator and rest of the platform and libraries
		/// </summary>
		/// <value>The attributes.</value>
		IAttributeCollection Attributes { get; }

		/// <summary>
		/// Gets the message infos (text field, numeric, ...)
		/// </summary>
		/// <value>The messages.</value>
		IMessageInfoCollection Messages { get; }

		/// <summary>
		/// Gets the all properties across all messages.
		/// </summary>
		/// <value>The properties.</value>
		IPropertyInfoCollection Properties { get; }

		/// <summary>
		/// Creates the factory.
		/// </summary>
		/// <returns>MessageFactory.</returns>
		IMessageFactory CreateFactory();
	}

	/// <summary>
	/// Receives parsed messages, where ITextListener receives plain strings. Returning true reports
	/// the message as processed, for example so that timeouts are reset, and false reports it as
	/// discarded.
	/// </summary>
	public interface IEventListener : IListener
	{
		/// <summary>
		/// Received event from communicator indicating format error or invalid number of bytes received
		/// </summary>
		/// <param name="device">Sender that received event</param>
		/// <param name="message">Message - never null</param>
		/// <returns>true - message was processed (reset timeouts, ...), false - message was discarded</returns>
		bool Received(ISender device, IMessage message);
	}
}
