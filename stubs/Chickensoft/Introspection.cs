// Stand-in for Chickensoft.Introspection: the [Meta] attribute, the type metadata that the game's
// generated TypeRegistry builds, and the type graph it registers with.
using System;
using System.Collections.Generic;

namespace Chickensoft.Introspection
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MetaAttribute : Attribute
    {
        public MetaAttribute(params Type[] mixins) { }
    }

    public interface IMetatypeMetadata { }

    public interface ITypeReceiver
    {
        void Receive<T>();
    }

    public interface ITypeMetadata
    {
        string Name { get; }
    }

    public class TypeMetadata : ITypeMetadata
    {
        public TypeMetadata(string name) => Name = name;
        public string Name { get; }
    }

    public class ConcreteTypeMetadata : TypeMetadata
    {
        /// <summary>
        /// The generic type getter is dropped here; the library's ConcreteTypeMetadata keeps it as
        /// a property.
        /// </summary>
        public ConcreteTypeMetadata(string name, Action<ITypeReceiver> genericTypeGetter, Func<object> factory) : base(name) =>
            Factory = factory;
        public Func<object> Factory { get; }
    }

    public class IntrospectiveTypeMetadata : ConcreteTypeMetadata
    {
        public IntrospectiveTypeMetadata(string name, Action<ITypeReceiver> genericTypeGetter, Func<object> factory,
            IMetatypeMetadata metatype, int version) : base(name, genericTypeGetter, factory) => Metatype = metatype;
        public IMetatypeMetadata Metatype { get; }
    }

    public interface ITypeRegistry
    {
        IReadOnlyDictionary<Type, ITypeMetadata> VisibleTypes { get; }
    }

    public static class Types
    {
        public static TypeGraph Graph { get; } = new();
    }

    public class TypeGraph
    {
        readonly Dictionary<Type, ITypeMetadata> types = new();

        public void Register(ITypeRegistry registry)
        {
            foreach (var (type, metadata) in registry.VisibleTypes)
                types[type] = metadata;
        }

        public ITypeMetadata? GetMetadata(Type type) => types.GetValueOrDefault(type);
    }
}
