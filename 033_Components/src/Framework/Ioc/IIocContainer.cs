/*
 * Resolves and registers types, builds objects through factory delegates, and forms a disposable
 * hierarchy of parent and child containers.
 */
using System;

namespace Components.Framework.Ioc
{
    public interface IIocContainer : IDisposable
    {
        IIocContainer ParentContainer { get; }

        object Resolve(Type type);

        /// <summary>
        /// Each registration pairs a type with an ITypeBuilder that later builds it.
        /// </summary>
        void Register(Type type, ITypeBuilder builder);

        object Build(Type type, Func<IIocContainer, object> builder);

        /// <summary>
        /// A child container reports its parent through ParentContainer.
        /// </summary>
        IIocContainer CreateChildContainer();

        bool TypeIsRegistered(Type type);
    }
}
