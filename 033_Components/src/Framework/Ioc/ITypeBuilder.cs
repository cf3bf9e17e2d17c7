/*
 * Builds an object for a type and receives the container to resolve dependencies from.
 */
namespace Components.Framework.Ioc
{
    public interface ITypeBuilder
    {
        object Build(System.Type type, IIocContainer container);
    }
}
