/// <summary>
/// Holds an endpoint pair with a block index, offset and length.
/// </summary>
internal sealed class BlockState
{
	private EndpointPair endpoints;

	private int blockIndex;

	private int blockOffset;

	private int blockLength;
}
