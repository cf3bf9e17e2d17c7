/*
 * Derives key bytes with Rfc2898DeriveBytes and switches to KeyStreamDeriveBytes with the same
 * password, salt and iterations when that fails. The switch is recorded in a static flag shared by
 * every instance, so after one failure in the process all later instances and calls go straight to
 * the fallback.
 */
using System;
using System.Security.Cryptography;
using System.Threading;

internal sealed class FallbackDeriveBytes : DeriveBytes
{
	public FallbackDeriveBytes(byte[] password, byte[] salt, int iterations)
	{
		this.password = password;
		this.salt = salt;
		this.iterations = iterations;
		if (!Volatile.Read(ref FallbackDeriveBytes.fallbackRequired))
		{
			try
			{
				this.inner = new Rfc2898DeriveBytes(password, salt, iterations);
			}
			catch
			{
				Volatile.Write(ref FallbackDeriveBytes.fallbackRequired, true);
			}
		}
		// Reached when the flag was already set or construction threw.
		if (this.inner == null)
		{
			this.inner = new KeyStreamDeriveBytes(password, salt, iterations);
		}
	}

	public override byte[] GetBytes(int count)
	{
		byte[] bytes = null;
		// If another instance set the flag meanwhile, this one also moves to the fallback on its
		// next call.
		if (!Volatile.Read(ref FallbackDeriveBytes.fallbackRequired))
		{
			try
			{
				bytes = this.inner.GetBytes(count);
			}
			catch
			{
				Volatile.Write(ref FallbackDeriveBytes.fallbackRequired, true);
			}
		}
		if (bytes == null)
		{
			// The fallback is created from the start once, so bytes already drawn from the earlier
			// source are not continued.
			if (!(this.inner is KeyStreamDeriveBytes))
			{
				this.inner = new KeyStreamDeriveBytes(this.password, this.salt, this.iterations);
			}
			bytes = this.inner.GetBytes(count);
		}
		return bytes;
	}

	public override void Reset()
	{
		throw new NotSupportedException();
	}

	private static bool fallbackRequired;

	private DeriveBytes inner;

	private readonly byte[] password;

	private readonly byte[] salt;

	private readonly int iterations;
}
