sealed class BlockTransformer : IBlockTransform
{
	private ClientState _state;
	private readonly int _blockSize;
	private readonly int _outputSize;

	/// <summary>
	/// Block and output sizes are read once after initialization and cached, so later state changes
	/// do not alter them.
	/// </summary>
	public BlockTransformer(bool forEncryption, EndpointPair endpoints)
	{
		_state = new ClientState();
		_state.Initialize(forEncryption, endpoints);
		_blockSize = _state.GetBlockSize();
		_outputSize = _state.GetOutputSize();
	}
	
	[System.Runtime.CompilerServices.SpecialName]
	public int GetBlockSize()
	{
		return _blockSize;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetOutputSize()
	{
		return _outputSize;
	}

	/// <summary>
	/// Returns whatever WriteOutput reports, which the caller should use as the number of bytes
	/// written to target.
	/// </summary>
	public int TransformBlock(byte[] encrypted, int offset, int length, byte[] target, int targetOffet)
	{
		BlockBuffer view = _state.CreateBuffer(encrypted, offset, length);
		BlockBuffer decrypted = _state.Process(view);
		return _state.WriteOutput(decrypted, target, targetOffet);
	}
}
