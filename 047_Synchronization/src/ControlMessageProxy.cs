/*
 * Sends user settings as request messages through the base control and exposes them through the
 * IControlUser interface. Each setter creates a request, adds the user index and one value under
 * looked-up property names, sends it with the second argument true, and returns whether the reply
 * counts as answered. GetPhoneNumber reads its result from a property of the reply instead.
 */
using System;
using Ace;
using IXRIREL.Utilities;

internal sealed class ControlMessageProxy : ControlBase, IControlUser, IControlGeneric, IPanelControl, IDisposable
{
	private ControlMessageProxy(ControlPort port, int[] indices) : base(port, indices, ResourceLookup.GetString(42293107))
	{
	}

	bool IControlUser.SetSmsControl(int user, bool enabled)
	{
		IMessage message = base.CreateRequest(ResourceLookup.GetString(42298366));
		message.SetProperty(ResourceLookup.GetString(42298307), 0, user);
		// The boolean is sent as an integer: 1 for true, 0 for false.
		message.SetProperty(ResourceLookup.GetString(42298326), 0, enabled ? 1 : 0);
		return ControlBase.IsAnswered(base.Send(message, true));
	}

	bool IControlUser.SetSmsReporting(int user, int reporting)
	{
		IMessage message = base.CreateRequest(ResourceLookup.GetString(42298277));
		message.SetProperty(ResourceLookup.GetString(42298307), 0, user);
		message.SetProperty(ResourceLookup.GetString(42298251), 0, reporting);
		return ControlBase.IsAnswered(base.Send(message, true));
	}

	string IControlUser.GetPhoneNumber(int user)
	{
		IMessage message = base.CreateRequest(ResourceLookup.GetString(42298264));
		message.SetProperty(ResourceLookup.GetString(42298307), 0, user);
		// The reply gets no IsAnswered check here, and its property is cast straight to string.
		return (string)base.Send(message, true).GetProperty(ResourceLookup.GetString(42297471), 0, typeof(string));
	}

	bool IControlUser.SetPhoneNumber(int user, string phoneNumber)
	{
		IMessage message = base.CreateRequest(ResourceLookup.GetString(42297423));
		message.SetProperty(ResourceLookup.GetString(42298307), 0, user);
		// This uses the same property key that GetPhoneNumber reads from its reply.
		message.SetProperty(ResourceLookup.GetString(42297471), 0, phoneNumber);
		return ControlBase.IsAnswered(base.Send(message, true));
	}

	bool IControlUser.SetPin(int user, string pin)
	{
		IMessage message = base.CreateRequest(ResourceLookup.GetString(42297430));
		message.SetProperty(ResourceLookup.GetString(42298307), 0, user);
		message.SetProperty(ResourceLookup.GetString(42297407), 0, pin);
		return ControlBase.IsAnswered(base.Send(message, true));
	}

	/// <summary>
	/// The constructor is private, so this factory is the only way to build the proxy.
	/// </summary>
	internal static IControlUser CreateControl(ControlPort port, int[] indices)
	{
		return new ControlMessageProxy(port, indices);
	}
}
