/*
 * Builds one fixed map from each type visible to introspection to its metadata, and registers the
 * single static Instance with Types.Graph from a module initializer, which runs before other code
 * in this assembly is used. Entries come in three kinds. The open generic DefaultProvider<TValue>
 * gets only a name, since Activator cannot create an open generic type. Plain concrete types get a
 * name, a callback that hands the type to an ITypeReceiver, and a factory built on
 * Activator.CreateInstance<T>. Introspective types such as Player also carry their nested
 * MetatypeMetadata and the number 1.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Chickensoft.Introspection;

/// <summary>Collects all types visible to introspection and puts them in the
/// registry for quick lookup at runtime.</summary>
public class TypeRegistry : ITypeRegistry
{
  /// <summary>Instance of the type registry.</summary>
  public static ITypeRegistry Instance { get; } = new TypeRegistry();

  /// <summary>
  /// Filled once by a collection initializer when Instance is built; each initializer entry is an
  /// Add, so a repeated key would throw during type initialization. For example, looking up
  /// typeof(Player) returns IntrospectiveTypeMetadata whose factory calls
  /// Activator.CreateInstance&lt;Player&gt;(), which needs a public parameterless constructor, and
  /// whose receiver callback calls r.Receive&lt;Player&gt;() so a caller gets the type as a generic
  /// argument without reflection. Callers see only the read-only interface.
  /// </summary>
  public IReadOnlyDictionary<Type, ITypeMetadata> VisibleTypes { get; } =
    new Dictionary<Type, ITypeMetadata>
    {
      {
        typeof(Chickensoft.AutoInject.AutoConnector.TypeChecker),
        new ConcreteTypeMetadata(
          "TypeChecker",
          (ITypeReceiver r) => r.Receive<Chickensoft.AutoInject.AutoConnector.TypeChecker>(),
          () => Activator.CreateInstance<Chickensoft.AutoInject.AutoConnector.TypeChecker>()
        )
      },
      {
        typeof(Chickensoft.AutoInject.DependencyAttribute),
        new ConcreteTypeMetadata(
          "DependencyAttribute",
          (ITypeReceiver r) => r.Receive<Chickensoft.AutoInject.DependencyAttribute>(),
          () => Activator.CreateInstance<Chickensoft.AutoInject.DependencyAttribute>()
        )
      },
      {
        typeof(Chickensoft.AutoInject.DependencyResolver.DefaultProvider<>),
        new TypeMetadata(
          "DefaultProvider<TValue>"
        )
      },
      {
        typeof(Chickensoft.AutoInject.DependencyResolver.DependencyTable),
        new ConcreteTypeMetadata(
          "DependencyTable",
          (ITypeReceiver r) => r.Receive<Chickensoft.AutoInject.DependencyResolver.DependencyTable>(),
          () => Activator.CreateInstance<Chickensoft.AutoInject.DependencyResolver.DependencyTable>()
        )
      },
      {
        typeof(Chickensoft.AutoInject.DependentState),
        new ConcreteTypeMetadata(
          "DependentState",
          (ITypeReceiver r) => r.Receive<Chickensoft.AutoInject.DependentState>(),
          () => Activator.CreateInstance<Chickensoft.AutoInject.DependentState>()
        )
      },
      {
        typeof(Chickensoft.AutoInject.NodeAttribute),
        new ConcreteTypeMetadata(
          "NodeAttribute",
          (ITypeReceiver r) => r.Receive<Chickensoft.AutoInject.NodeAttribute>(),
          () => Activator.CreateInstance<Chickensoft.AutoInject.NodeAttribute>()
        )
      },
      {
        typeof(Chickensoft.AutoInject.NotificationState),
        new ConcreteTypeMetadata(
          "NotificationState",
          (ITypeReceiver r) => r.Receive<Chickensoft.AutoInject.NotificationState>(),
          () => Activator.CreateInstance<Chickensoft.AutoInject.NotificationState>()
        )
      },
      {
        typeof(Chickensoft.AutoInject.PendingProvider),
        new ConcreteTypeMetadata(
          "PendingProvider",
          (ITypeReceiver r) => r.Receive<Chickensoft.AutoInject.PendingProvider>(),
          () => Activator.CreateInstance<Chickensoft.AutoInject.PendingProvider>()
        )
      },
      {
        typeof(Chickensoft.AutoInject.ProviderNotFoundException),
        new ConcreteTypeMetadata(
          "ProviderNotFoundException",
          (ITypeReceiver r) => r.Receive<Chickensoft.AutoInject.ProviderNotFoundException>(),
          () => Activator.CreateInstance<Chickensoft.AutoInject.ProviderNotFoundException>()
        )
      },
      {
        typeof(Chickensoft.AutoInject.ProviderNotInitializedException),
        new ConcreteTypeMetadata(
          "ProviderNotInitializedException",
          (ITypeReceiver r) => r.Receive<Chickensoft.AutoInject.ProviderNotInitializedException>(),
          () => Activator.CreateInstance<Chickensoft.AutoInject.ProviderNotInitializedException>()
        )
      },
      {
        typeof(Chickensoft.AutoInject.ProviderState),
        new ConcreteTypeMetadata(
          "ProviderState",
          (ITypeReceiver r) => r.Receive<Chickensoft.AutoInject.ProviderState>(),
          () => Activator.CreateInstance<Chickensoft.AutoInject.ProviderState>()
        )
      },
      {
        typeof(Enemy),
        new IntrospectiveTypeMetadata(
          "Enemy",
          (ITypeReceiver r) => r.Receive<Enemy>(),
          () => Activator.CreateInstance<Enemy>(),
          new Enemy.MetatypeMetadata(),
          1
        )
      },
      {
        typeof(Game),
        new IntrospectiveTypeMetadata(
          "Game",
          (ITypeReceiver r) => r.Receive<Game>(),
          () => Activator.CreateInstance<Game>(),
          new Game.MetatypeMetadata(),
          1
        )
      },
      {
        typeof(GameInputs),
        new ConcreteTypeMetadata(
          "GameInputs",
          (ITypeReceiver r) => r.Receive<GameInputs>(),
          () => Activator.CreateInstance<GameInputs>()
        )
      },
      {
        typeof(GameRepo),
        new ConcreteTypeMetadata(
          "GameRepo",
          (ITypeReceiver r) => r.Receive<GameRepo>(),
          () => Activator.CreateInstance<GameRepo>()
        )
      },
      {
        typeof(Godot.HintAttribute),
        new ConcreteTypeMetadata(
          "HintAttribute",
          (ITypeReceiver r) => r.Receive<Godot.HintAttribute>(),
          () => Activator.CreateInstance<Godot.HintAttribute>()
        )
      },
      {
        typeof(Hud),
        new IntrospectiveTypeMetadata(
          "Hud",
          (ITypeReceiver r) => r.Receive<Hud>(),
          () => Activator.CreateInstance<Hud>(),
          new Hud.MetatypeMetadata(),
          1
        )
      },
      {
        typeof(Item),
        new IntrospectiveTypeMetadata(
          "Item",
          (ITypeReceiver r) => r.Receive<Item>(),
          () => Activator.CreateInstance<Item>(),
          new Item.MetatypeMetadata(),
          1
        )
      },
      {
        typeof(LevelBase),
        new IntrospectiveTypeMetadata(
          "LevelBase",
          (ITypeReceiver r) => r.Receive<LevelBase>(),
          () => Activator.CreateInstance<LevelBase>(),
          new LevelBase.MetatypeMetadata(),
          1
        )
      },
      {
        typeof(LevelRepo),
        new ConcreteTypeMetadata(
          "LevelRepo",
          (ITypeReceiver r) => r.Receive<LevelRepo>(),
          () => Activator.CreateInstance<LevelRepo>()
        )
      },
      {
        typeof(Main),
        new IntrospectiveTypeMetadata(
          "Main",
          (ITypeReceiver r) => r.Receive<Main>(),
          () => Activator.CreateInstance<Main>(),
          new Main.MetatypeMetadata(),
          1
        )
      },
      {
        typeof(MovingPlatform),
        new IntrospectiveTypeMetadata(
          "MovingPlatform",
          (ITypeReceiver r) => r.Receive<MovingPlatform>(),
          () => Activator.CreateInstance<MovingPlatform>(),
          new MovingPlatform.MetatypeMetadata(),
          1
        )
      },
      {
        typeof(Player),
        new IntrospectiveTypeMetadata(
          "Player",
          (ITypeReceiver r) => r.Receive<Player>(),
          () => Activator.CreateInstance<Player>(),
          new Player.MetatypeMetadata(),
          1
        )
      },
      {
        typeof(PlayerRepo),
        new ConcreteTypeMetadata(
          "PlayerRepo",
          (ITypeReceiver r) => r.Receive<PlayerRepo>(),
          () => Activator.CreateInstance<PlayerRepo>()
        )
      },
      {
        typeof(Title),
        new IntrospectiveTypeMetadata(
          "Title",
          (ITypeReceiver r) => r.Receive<Title>(),
          () => Activator.CreateInstance<Title>(),
          new Title.MetatypeMetadata(),
          1
        )
      },
    };

  /// <summary>Static type registry initializer. This runs automatically when
  /// the assembly that this type registry is in is loaded by the runtime.
  /// </summary>
  [ModuleInitializer]
  internal static void Initialize() =>
    Types.Graph.Register(Instance);
}
