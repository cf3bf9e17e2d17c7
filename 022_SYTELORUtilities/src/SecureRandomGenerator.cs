/*
 * Fills byte arrays with random data from RandomNumberGenerator behind the IRandomGenerator
 * interface.
 */
using SYTELOR.Utilities.Api;
using System.Security.Cryptography;

sealed class SecureRandomGenerator : System.IDisposable, IRandomGenerator
{
    private readonly RandomNumberGenerator _generator = RandomNumberGenerator.Create();

    #region IRandomGenerator Members

    /// <summary>
    /// Implemented explicitly, so the generator is disposed only through an IDisposable reference.
    /// </summary>
    void System.IDisposable.Dispose()
    {
        _generator.Dispose();
    }

    void IRandomGenerator.GetBytes(byte[] data)
    {
        _generator.GetBytes(data);
    }

    #endregion IRandomGenerator Members
}
