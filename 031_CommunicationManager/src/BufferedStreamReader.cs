/*
 * Holds a block transform with an output buffer sized from it and its input and output block
 * sizes, and disposes the transform once.
 */
using System;
using System.Security.Cryptography;

internal sealed partial class BufferedStreamReader : IBlockTransform, IDisposable
{
	public BufferedStreamReader(DisposableHolder transform)
	{
		if (transform == null)
		{
			throw new ArgumentNullException();
		}
		// A holder that is already closed is rejected before any buffer is sized from it.
		if (transform.IsClosed())
		{
			throw new NotSupportedException();
		}
		this.transform = transform;
		this.buffer = new byte[transform.GetOutputSize()];
		this.inputBlockSize = this.CalculateInputBlockSize();
		this.outputBlockSize = this.CalculateOutputBlockSize();
	}

	public void Dispose()
	{
		// Nulling the field makes later Dispose calls do nothing.
		if (this.transform != null)
		{
			this.transform.Dispose();
			this.transform = null;
		}
	}

	private DisposableHolder transform;

	private byte[] buffer;

	private readonly int inputBlockSize;

	private readonly int outputBlockSize;
}
