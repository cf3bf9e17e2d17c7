/*
 * Each method forwards itself and its argument to the engine from CodeVirtualizer under the
 * current method token, then casts the returned object to its result type.
 */
using UdPluginApi.Utilities;

internal sealed class RemoteCdcCipher : IUdCdcCipher {
	private RemoteCdcCipher()
	{
	}

	public string GetPCB(byte[] data)
	{
		return (string)CodeVirtualizer.GetEngine().Execute(CodeVirtualizer.GetMethodToken(), "", new object[] { this, data });
	}

	public byte[] LoadFile(string path)
	{
		return (byte[])CodeVirtualizer.GetEngine().Execute(CodeVirtualizer.GetMethodToken(), "", new object[] { this, path });
	}
}
