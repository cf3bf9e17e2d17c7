/// <summary>
/// Byte-buffer slice stamped one tick past its UTC creation time.
/// </summary>
internal sealed class PendingPacket
{
	public byte[] Data;
	public int Offset;
	public int Length;
	public System.DateTime CreatedAtUtc = System.DateTime.UtcNow.AddTicks(1);
}
