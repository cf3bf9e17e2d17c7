using System;

/// <summary>
/// How ResourceStringDecoder's type initialisation was reached; set by its caller check.
/// </summary>
[Flags]
internal enum ResolveFlags
{
    None = 0,
    CalledViaReflection = 1,
    TrustedCaller = 2,
    UnknownCaller = 4
}
