/*
 * Shared small types: a result enum numbered from 1 to 5, refresh and status-source interfaces,
 * and delegates that build a panel control or handle a message.
 */
using Classic.Panel;
using Classic.Panel.Connection;
using Classic.Panel.Connection.Commands;
using Classic.Utilities;
using Ace;

internal enum OperationResult
{
	performed = 1,
	failed = 2,
	busy = 3,
	unknown = 4,
	invalid = 5
}

internal interface IRefreshable
{
	void Refresh();
}

internal interface IStatusSource
{
	bool IsReady();

	object GetState();

	void Reset();
}

internal delegate IPanelControl PanelControlFactory(ControlBinder binder, ClassicConnection connection, int[] commands);

internal delegate void MessageHandler(IMessage message);
