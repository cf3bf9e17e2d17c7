using System;

namespace Components.Framework.Ioc
{
    public static class IocContainerExtensions
    {
        /// <summary>
        /// Each Resolve runs the factory again.
        /// </summary>
        public static IIocContainer Register<T>(this IIocContainer container, Func<IIocContainer, T> factory)
        {
            container.Register(typeof(T), new FactoryTypeBuilder(c => factory(c)));
            return container;
        }

        /// <summary>
        /// The factory runs on the first Resolve; later ones return the same instance.
        /// </summary>
        public static IIocContainer RegisterSingleInstance<T>(this IIocContainer container, Func<IIocContainer, T> factory)
        {
            container.Register(typeof(T), new SingleInstanceTypeBuilder(c => factory(c)));
            return container;
        }

        public static IIocContainer RegisterInstance<T>(this IIocContainer container, T instance)
        {
            container.Register(typeof(T), new SingleInstanceTypeBuilder(c => instance));
            return container;
        }

        public static T Resolve<T>(this IIocContainer container)
        {
            return (T)container.Resolve(typeof(T));
        }

        private sealed class FactoryTypeBuilder : ITypeBuilder
        {
            private readonly Func<IIocContainer, object> factory;

            public FactoryTypeBuilder(Func<IIocContainer, object> factory)
            {
                this.factory = factory;
            }

            public object Build(Type type, IIocContainer container)
            {
                return factory(container);
            }
        }

        private sealed class SingleInstanceTypeBuilder : ITypeBuilder
        {
            private readonly Func<IIocContainer, object> factory;
            private bool built;
            private object instance;

            public SingleInstanceTypeBuilder(Func<IIocContainer, object> factory)
            {
                this.factory = factory;
            }

            public object Build(Type type, IIocContainer container)
            {
                if (!built)
                {
                    instance = factory(container);
                    built = true;
                }
                return instance;
            }
        }
    }
}
