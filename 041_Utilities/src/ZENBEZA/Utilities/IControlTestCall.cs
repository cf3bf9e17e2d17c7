/*
 * TestCallState has no explicit values, so its members run from None at 0 to PictureError at 20,
 * and inserting one shifts every later value. GetTestState returns an Int16, not this enum.
 */
using System;

namespace ZENBEZA.Utilities
{
	public enum TestCallState
	{
		None,
		Ready,
		LineFault,
		NoDialTone,
		NoHandshake,
		NoKissoff,
		CallSuccess,
		Ack,
		Handshake,
		Dialing,
		Error,
		Transmitting,
		KeyExchangeInProgress,
		KeyConfirmationInProgress,
		KeyError,
		Unauthenticated,
		PicTaken,
		PictureRequest,
		CameraError,
		CameraBusy,
		PictureError
	};

	public interface IControlTestCall : IControlGeneric, IPanelControl, IDisposable
	{
		bool StartTest(int index);
		Int16 GetTestState();
		CSInfo GetCSInfo(int csIndex);
	}
}
