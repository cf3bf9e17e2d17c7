/// <summary>
/// Declares a length getter and two methods each taking one byte array.
/// </summary>
internal interface IFrameCodec
{
    int GetLength();
    void SetHeader(byte[] p0);
    void ApplyMask(byte[] p0);
}
