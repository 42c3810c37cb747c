// Stand-in for Chickensoft.AutoInject (all but the game's own AutoConnectExtensions.cs): [Node] and
// [Dependency] properties, IProvide<T>, and the lifecycle that Notify drives: on ready the nodes are
// connected, then Setup, OnReady, and OnResolved once every provider has called Provide().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Chickensoft.Collections;
using Chickensoft.GodotNodeInterfaces;
using Godot;

namespace Chickensoft.Collections
{
    /// <summary>State attached to objects for as long as they live.</summary>
    public sealed class Attached<T> where T : class, new()
    {
        readonly ConditionalWeakTable<object, T> table = new();
        public T For(object key) => table.GetValue(key, _ => new T());
    }
}

namespace Chickensoft.AutoInject
{
    [AttributeUsage(AttributeTargets.Property)]
    public class NodeAttribute : Attribute
    {
        public NodeAttribute() { }
        public NodeAttribute(string path) => Path = path;
        public string? Path { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DependencyAttribute : Attribute { }

    public interface IProvide<T>
    {
        T Value();
    }

    public interface IAutoConnect
    {
        FakeNodeTree? FakeNodes
        {
            get => AutoConnect.States.For(this).FakeNodes;
            set => AutoConnect.States.For(this).FakeNodes = value;
        }
    }

    public interface IAutoNode : IAutoConnect
    {
        void Setup() { }
        void OnReady() { }
        void OnResolved() { }
        void OnProcess(double delta) { }
        void OnPhysicsProcess(double delta) { }
        void OnExitTree() { }
    }

    public class NotificationState
    {
        public FakeNodeTree? FakeNodes { get; set; }
    }

    public class FakeNodeTree
    {
        readonly Dictionary<string, INode> nodes;
        public FakeNodeTree(Node parent, Dictionary<string, INode> nodes) => this.nodes = nodes;
        public INode? GetNode(string path) => nodes.GetValueOrDefault(path);
    }

    public static class AutoConnect
    {
        internal static readonly Attached<NotificationState> States = new();

        /// <summary>Fills each [Node] property from the fake node tree, else from the node at its path
        /// (the property's name by default), adapting a plain Godot node to the property's interface.</summary>
        internal static void ConnectNodes(Node node)
        {
            var fakes = (node as IAutoConnect)?.FakeNodes;
            foreach (var property in node.GetType().GetProperties())
            {
                if (property.GetCustomAttribute<NodeAttribute>() is not { } attribute)
                    continue;
                var path = attribute.Path ?? property.Name;
                var value = fakes?.GetNode(path) ?? (object?)node.GetNodeOrNull(path)
                    ?? throw new InvalidOperationException($"{node.Name} has no node at \"{path}\" for [Node] {property.Name}.");
                property.SetValue(node, property.PropertyType.IsInstanceOfType(value) ? value : AutoConnector.TypeChecker.Adapt(value, property.PropertyType));
            }
        }
    }

    public static class AutoConnector
    {
        /// <summary>Adapts a Godot node to an interface of GodotNodeInterfaces: each call goes to the
        /// node's member of the same name and parameters.</summary>
        public class TypeChecker : DispatchProxy
        {
            object target = null!;

            internal static object Adapt(object target, Type interfaceType)
            {
                var adapter = (TypeChecker)Create(interfaceType, typeof(TypeChecker));
                adapter.target = target;
                return adapter;
            }

            protected override object? Invoke(MethodInfo? method, object?[]? args)
            {
                var types = method!.GetParameters().Select(p => p.ParameterType).ToArray();
                return target.GetType().GetMethod(method.Name, 0, types)!.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }

    public class ProviderState
    {
        public bool IsInitialized { get; set; }
        public List<PendingProvider> Waiting { get; } = new();
    }

    /// <summary>A dependent's wait on one provider that has not yet called Provide().</summary>
    public class PendingProvider
    {
        public Action OnProvided { get; set; } = () => { };
    }

    public class DependentState
    {
        public DependencyResolver.DependencyTable Dependencies { get; } = new();
        public int Pending { get; set; }
    }

    public static class DependencyResolver
    {
        public class DefaultProvider<TValue> { }

        /// <summary>The provider found for each dependency type.</summary>
        public class DependencyTable : Dictionary<Type, Node> { }

        static readonly Attached<ProviderState> Providers = new();
        static readonly Attached<DependentState> Dependents = new();

        internal static Node Find(Node node, Type type)
        {
            var provide = typeof(IProvide<>).MakeGenericType(type);
            for (var n = node.GetParent(); n != null; n = n.GetParent())
                if (provide.IsInstanceOfType(n))
                    return n;
            throw new ProviderNotFoundException(type);
        }

        internal static void Resolve(IAutoNode node)
        {
            var state = Dependents.For(node);
            foreach (var property in node.GetType().GetProperties().Where(p => p.IsDefined(typeof(DependencyAttribute))))
                state.Dependencies[property.PropertyType] = Find((Node)node, property.PropertyType);
            var pending = state.Dependencies.Values.Distinct().Where(p => !Providers.For(p).IsInitialized).ToList();
            state.Pending = pending.Count;
            if (pending.Count == 0)
                node.OnResolved();
            foreach (var provider in pending)
                Providers.For(provider).Waiting.Add(new PendingProvider { OnProvided = () => { if (--state.Pending == 0) node.OnResolved(); } });
        }

        internal static void Provide(object provider)
        {
            var state = Providers.For(provider);
            state.IsInitialized = true;
            var waiting = state.Waiting.ToList();
            state.Waiting.Clear();
            waiting.ForEach(w => w.OnProvided());
        }
    }

    public class ProviderNotFoundException : InvalidOperationException
    {
        public ProviderNotFoundException() { }
        public ProviderNotFoundException(Type type) : base($"No provider of {type.Name} found above the node.") { }
    }

    /// <summary>
    /// Nothing in this stub throws this exception; in AutoInject, reading a dependency before its
    /// provider has called Provide() throws it.
    /// </summary>
    public class ProviderNotInitializedException : InvalidOperationException { }

    public static class AutoNodeExtensions
    {
        public static void Notify(this IAutoNode node, int what)
        {
            var self = (Node)node;
            switch (what)
            {
                case (int)Node.NotificationReady:
                    AutoConnect.ConnectNodes(self);
                    node.Setup();
                    node.OnReady();
                    DependencyResolver.Resolve(node);
                    break;
                case (int)Node.NotificationProcess:
                    node.OnProcess(self.GetProcessDeltaTime());
                    break;
                case (int)Node.NotificationPhysicsProcess:
                    node.OnPhysicsProcess(self.GetPhysicsProcessDeltaTime());
                    break;
                case (int)Node.NotificationExitTree:
                    node.OnExitTree();
                    break;
            }
        }

        /// <summary>The value of the nearest ancestor that provides T.</summary>
        public static T DependOn<T>(this IAutoNode node) =>
            ((IProvide<T>)DependencyResolver.Find((Node)node, typeof(T))).Value();

        public static void Provide(this IAutoNode node) => DependencyResolver.Provide(node);
    }
}
