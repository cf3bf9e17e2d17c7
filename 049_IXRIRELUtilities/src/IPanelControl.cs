using System;

namespace IXRIREL.Utilities
{
    /// <summary>
    /// Common base of every control session a panel connection hands out (IControl* interfaces);
    /// BeginControl&lt;T&gt; and the connection's control factories are constrained to it.
    /// </summary>
    public interface IPanelControl : IDisposable
    {
    }
}
