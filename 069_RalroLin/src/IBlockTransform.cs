/// <summary>
/// Contract for transforms that copy input buffer ranges into output buffers at offsets.
/// </summary>
internal interface IBlockTransform
{
    int GetInputBlockSize();
    int GetOutputBlockSize();
    int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
}
