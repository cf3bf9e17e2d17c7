using System;

namespace Components.Framework.Infrastructure
{
    /// <summary>
    /// Checks of arguments and of the state an operation needs.
    /// </summary>
    public static class Guard
    {
        public static readonly ArgumentGuard Argument = new ArgumentGuard();
        public static readonly OperationGuard Operation = new OperationGuard();

        public sealed class ArgumentGuard
        {
            public void IsNotNull(object value, string name = null)
            {
                if (value == null)
                {
                    throw new ArgumentNullException(name);
                }
            }
        }

        public sealed class OperationGuard
        {
            public void IsValid(bool condition, string message)
            {
                if (!condition)
                {
                    throw new InvalidOperationException(message);
                }
            }
        }
    }
}
