/// <summary>
/// Declares a pair of block methods taking an int, two arrays, two offsets.
/// </summary>
internal interface IBlockTransform
{
    int EncryptBlock(int p0, byte[] p1, int p2, byte[] p3, int p4);

    int DecryptBlock(int p0, byte[] p1, int p2, byte[] p3, int p4);
}
