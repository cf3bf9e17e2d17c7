using System;

namespace System.Runtime.CompilerServices
{
    // The attribute C# 9 calls a module initializer by; .NET Framework 4.8 has none.
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Tests
{
    internal static class DefaultDomain
    {
        /// <summary>
        /// xUnit runs the tests in a domain of its own, from which Mono reaches the default domain through a proxy it
        /// makes at the first call that needs it (CreateDomain, a domain's Evidence). Two such first calls at once
        /// can leave it broken, and a plug-in scan then fails; it is made here, before any test runs.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Reach() => AppDomain.CurrentDomain.IsDefaultAppDomain();
    }
}
