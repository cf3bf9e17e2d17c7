using System;
using System.Collections.Generic;

namespace Components.Framework.Ioc.Implementations
{
    /// <summary>
    /// Container of type builders; a type not registered here is looked up in the parent.
    /// </summary>
    internal sealed class IocContainer : IIocContainer
    {
        private readonly Dictionary<Type, ITypeBuilder> builders = new Dictionary<Type, ITypeBuilder>();

        public IocContainer()
        {
        }

        private IocContainer(IIocContainer parentContainer)
        {
            ParentContainer = parentContainer;
        }

        public IIocContainer ParentContainer { get; private set; }

        public object Resolve(Type type)
        {
            ITypeBuilder builder;
            if (builders.TryGetValue(type, out builder))
            {
                return builder.Build(type, this);
            }
            if (ParentContainer != null)
            {
                return ParentContainer.Resolve(type);
            }
            throw new InvalidOperationException("Type not registered: " + type.FullName);
        }

        public void Register(Type type, ITypeBuilder builder)
        {
            builders[type] = builder;
        }

        public object Build(Type type, Func<IIocContainer, object> builder)
        {
            return builder(this);
        }

        public IIocContainer CreateChildContainer()
        {
            return new IocContainer(this);
        }

        public bool TypeIsRegistered(Type type)
        {
            return builders.ContainsKey(type) || (ParentContainer != null && ParentContainer.TypeIsRegistered(type));
        }

        public void Dispose()
        {
            foreach (var builder in builders.Values)
            {
                (builder as IDisposable)?.Dispose();
            }
            builders.Clear();
        }
    }
}
