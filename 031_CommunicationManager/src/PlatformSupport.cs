/*
 * Computes two Windows facts once in the static constructor and serves them through getters.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;

internal static class PlatformSupport
{
	static PlatformSupport()
	{
		OperatingSystem osversion = Environment.OSVersion;
		PlatformSupport.isModernWindows = (osversion.Platform == PlatformID.Win32NT && osversion.Version >= new Version(6, 0));
		// Session-zero safety is evaluated only on NT 6.0 or later; otherwise, or if evaluation
		// throws, it stays false.
		if (PlatformSupport.IsModernWindows())
		{
			try
			{
				PlatformSupport.sessionZeroSafe = PlatformSupport.EvaluateSessionZeroSafety(osversion);
			}
			catch
			{
				PlatformSupport.sessionZeroSafe = false;
			}
		}
	}

	public static bool IsModernWindows()
	{
		return PlatformSupport.isModernWindows;
	}

	public static bool IsSessionZeroSafe()
	{
		return PlatformSupport.sessionZeroSafe;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool EvaluateSessionZeroSafety(OperatingSystem operatingSystem)
	{
		// False only for NT below 6.2.9200 in session 0: 6.1 in session 0 gives false, while 6.1
		// in session 1 or 6.2.9200 in session 0 gives true.
		if (operatingSystem.Platform != PlatformID.Win32NT || !(operatingSystem.Version < new Version(6, 2, 9200)) || Process.GetCurrentProcess().SessionId != 0)
		{
			return true;
		}
		return false;
	}

	private static readonly bool isModernWindows;

	private static readonly bool sessionZeroSafe;
}
