using System;

namespace Ace
{
	/// <summary>
	/// Data received by a communication channel: buffer, offset and count of received data.
	/// </summary>
	public class CommunicationChannelDataReceivedEventArgs : EventArgs
	{
		public CommunicationChannelDataReceivedEventArgs(byte[] buffer, int offset, int count)
		{
			Buffer = buffer;
			Offset = offset;
			Count = count;
		}

		public byte[] Buffer { get; private set; }

		public int Offset { get; private set; }

		public int Count { get; private set; }
	}
}
