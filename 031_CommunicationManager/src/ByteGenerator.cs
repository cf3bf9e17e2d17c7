/*
 * Abstract source that hands out bytes one at a time.
 */
using System.Runtime;

internal abstract class ByteGenerator
{
	public abstract byte NextByte();
}
