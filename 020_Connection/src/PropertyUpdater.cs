/*
 * Builds one panel message per call from settings fixed at construction (type id, message kind,
 * message id, optional property name and counted flag) plus per-call arguments, then sends it and
 * turns the reply into callbacks. Execute creates the message through the connection cast to
 * CDC4Connection, writes the integer value into the named property, adds kind-specific properties
 * read from fixed positions of args, and sends synchronously through the context. A
 * Communication_Completed reply whose Result is not 1 is passed to onError, yet Execute still
 * returns true. Exceptions thrown while building or sending go to onError and make Execute return
 * false.
 */
using SYTELOR.Config;
using System;
using System.Threading.Tasks;
using Ace;
using SYTELOR.Panel.Connection;
using SYTELOR.Utilities;
internal sealed partial class PropertyUpdater
{
	private sealed partial class PropertyUpdateContext
	{
		/// <summary>
		/// Holds the connection and the built message for the send delegate created in Execute.
		/// </summary>
		public IPanelConnection connection;

		public IMessage message;

		public PropertyUpdateContext()
		{
		}
	}

	private readonly int typeId;

	private readonly MessageKind kind;

	private readonly string messageId;

	private readonly string propertyName;

	/// <summary>
	/// True selects SetCountedProperty, which writes at index 1 after setting Count to 1; false
	/// writes at index 0.
	/// </summary>
	private readonly bool counted;

	public PropertyUpdater(int typeId, MessageKind kind, string messageId, string propertyName)
	{
		this.kind = kind;
		this.messageId = messageId;
		this.propertyName = propertyName;
		this.typeId = typeId;
		counted = false;
	}

	public PropertyUpdater(int typeId, MessageKind kind, string messageId, string propertyName, bool counted)
	{
		this.kind = kind;
		this.messageId = messageId;
		this.propertyName = propertyName;
		this.typeId = typeId;
		this.counted = counted;
	}

	public int GetTypeId()
	{
		return typeId;
	}

	public MessageKind GetMessageKind()
	{
		return kind;
	}

	private string GetMessageId()
	{
		return messageId;
	}

	private string GetPropertyName()
	{
		return propertyName;
	}

	private bool IsCounted()
	{
		return counted;
	}

	public bool Execute(IPanelConnection connection, int value, Action<int, string> progress, Action<Exception> onError, object[] args)
	{
		PropertyUpdateContext context = new PropertyUpdateContext();
		context.connection = connection;
		try
		{
			// A connection that is not a CDC4Connection throws InvalidCastException here, which
			// the catch below reports through onError before returning false.
			context.message = ((CDC4Connection)context.connection).CreateMessage(GetMessageId());
			if (GetPropertyName() != null)
			{
				if (IsCounted())
				{
					SetCountedProperty(context.message, GetPropertyName(), (object)value);
				}
				else
				{
					SetPropertyValue(context.message, GetPropertyName(), (object)value);
				}
			}
			// These three kinds also get _Node set to 1 at index 0 before their kind-specific
			// properties.
			if (GetMessageKind() == MessageKind.ZoneList || GetMessageKind() == MessageKind.Zone || GetMessageKind() == MessageKind.Node)
			{
				SetPropertyValue(context.message, "_Node", 1);
			}
			switch (GetMessageKind())
			{
			case MessageKind.SetDateTime:
			{
				// Positions 0 to 2 of args are not read by this case; position 3 must hold a
				// DateTime, or the cast throws and Execute returns false.
				DateTime dateTime = (DateTime)args[3];
				context.message.SetProperty("_Year", 0, dateTime.Year);
				context.message.SetProperty("_Month", 0, dateTime.Month);
				context.message.SetProperty("_Day", 0, dateTime.Day);
				context.message.SetProperty("_Hour", 0, dateTime.Hour);
				context.message.SetProperty("_Minute", 0, dateTime.Minute);
				context.message.SetProperty("_Second", 0, dateTime.Second);
				break;
			}
			case MessageKind.Login:
			{
				context.message.SetProperty("_Authority Level", 0, args[3]);
				context.message.SetProperty("_CSN", 0, args[4]);
				context.message.SetProperty("_OEM", 0, args[5]);
				context.message.SetProperty("_Interface Key1", 0, (byte[])args[6]);
				context.message.SetProperty("_Interface Key2", 0, (byte[])args[7]);
				// Needs at least three bytes; a shorter array throws IndexOutOfRangeException,
				// which is caught below.
				byte[] panelId = (byte[])args[8];
				context.message.SetProperty("_Panel Id MajorVersion", 0, panelId[0]);
				context.message.SetProperty("_Panel Id MinorVersion", 0, panelId[1]);
				context.message.SetProperty("_Panel Id ReleaseLevel", 0, panelId[2]);
				context.message.SetProperty("_Installer Code", 0, args[9]);
				// Plain Login sends fixed values for these four fields, which LoginWithSettings
				// instead takes from args[10] to args[13].
				context.message.SetProperty("_Enable UL Mode", 0, 0);
				context.message.SetProperty("_Originating Device", 0, 0);
				context.message.SetProperty("_Acknowledgement Required", 0, false);
				context.message.SetProperty("_Retransmission", 0, false);
				break;
			}
			case MessageKind.SetOutput:
			{
				context.message.SetProperty("_Output Zone", 0, args[3]);
				context.message.SetProperty("_Output On", 0, args[4]);
				break;
			}
			case MessageKind.ZoneList:
				// Only type id 3 sets the zone for a zone list, and at index 1, whereas the Zone
				// case writes index 0.
				if (GetTypeId() == 3)
				{
					context.message.SetProperty("_Zone", 1, args[2]);
				}
				break;
			case MessageKind.Zone:
				context.message.SetProperty("_Zone", 0, args[2]);
				break;
			case MessageKind.RequestCall:
				context.message.SetProperty("_Reason", 0, 0);
				context.message.SetProperty("_Call_HQ", 0, true);
				context.message.SetProperty("_Alarm_Type", 0, false);
				break;
			case MessageKind.RequestCallback:
				// RequestCallback differs from RequestCall only by _Reason 1 instead of 0.
				context.message.SetProperty("_Reason", 0, 1);
				context.message.SetProperty("_Call_HQ", 0, true);
				context.message.SetProperty("_Alarm_Type", 0, false);
				break;
			case MessageKind.LoginWithSettings:
			{
				context.message.SetProperty("_Authority Level", 0, args[3]);
				context.message.SetProperty("_CSN", 0, args[4]);
				context.message.SetProperty("_OEM", 0, args[5]);
				context.message.SetProperty("_Interface Key1", 0, (byte[])args[6]);
				context.message.SetProperty("_Interface Key2", 0, (byte[])args[7]);
				byte[] panelId = (byte[])args[8];
				context.message.SetProperty("_Panel Id MajorVersion", 0, panelId[0]);
				context.message.SetProperty("_Panel Id MinorVersion", 0, panelId[1]);
				context.message.SetProperty("_Panel Id ReleaseLevel", 0, panelId[2]);
				context.message.SetProperty("_Installer Code", 0, args[9]);
				context.message.SetProperty("_Enable UL Mode", 0, args[10]);
				context.message.SetProperty("_Originating Device", 0, args[11]);
				context.message.SetProperty("_Acknowledgement Required", 0, args[12]);
				context.message.SetProperty("_Retransmission", 0, args[13]);
				break;
			}
			}
			// Blocks the calling thread until the send task completes.
			IMessage response = ZalvaRel.Utilities.FromTask<IMessage>(new Func<Task<IMessage>>(context.SendAsync), null);
			// Replies with any other id are treated as success without reading Result.
			if (response.Info.Id == "Communication_Completed")
			{
				int resultCode = (int)response.GetProperty("Result", 0, typeof(int));
				// Result 1 means success and yields empty text, so no error is raised. Result 5,
				// for example, gets its text from MessageFormatter, is wrapped in the connection
				// error format and passed to onError.
				string resultText = ((resultCode == 1) ? string.Empty : MessageFormatter.GetResultText(resultCode));
				if (!string.IsNullOrEmpty(resultText))
				{
					onError(new Exception(string.Format(Messages.GetConnectionErrorFormat(), resultText)));
				}
			}
		}
		catch (Exception ex)
		{
			onError(ex);
			return false;
		}
		return true;
	}

	protected void SetPropertyValue(IMessage message, string name, object value)
	{
		message.SetProperty(name, 0, value);
	}

	protected void SetCountedProperty(IMessage message, string name, object value)
	{
		// Count is set to 1 before the value is written at index 1.
		message.Count = 1;
		message.SetProperty(name, 1, value);
	}
}
