/*
 * Secure card data settings. SetKey loads key bytes for an int key type, and SetData and GetData
 * write and read one parameter set. SetData20 and GetData20 add card bit count, card offset, byte
 * reversal and bit alignment. Each Get method returns its values through out parameters in the
 * same order as the matching Set method's inputs.
 */
using System;

namespace ZENBEZA.Utilities
{
	public interface IControlSecureData : IControlGeneric, IPanelControl, IDisposable
	{
		bool SetKey(int keyType, byte[] keyData);
		bool SetData(Byte[] appName, bool secureMode, bool resetKeys, int appFile, int cardBitLimit);
		bool GetData(out Byte[] appName, out bool secureMode, out bool resetKeys, out int appFile, out int cardBitLimit);
		bool SetCardConfig(bool secureConfigurationCard);
		bool SetData20(Byte[] appName, bool secureMode, bool resetKeys, int appFile, int cardBitLimit, int cardBitCount, int cardOffset, Boolean reverseBytes, int bitAlignment);
		bool GetData20(out Byte[] appName, out bool secureMode, out bool resetKeys, out int appFile, out int cardBitLimit, out int cardBitCount, out int cardOffset, out Boolean reverseBytes, out int bitAlignment);

	}
}
