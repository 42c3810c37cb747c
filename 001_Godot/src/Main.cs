/*
 * Once the injected game repository resolves, loads the scene for its current level and adds it as
 * a child.
 */
#pragma warning disable IDE0051 // Remove unused private members

using Chickensoft.AutoInject;
using Chickensoft.GodotNodeInterfaces;
using Chickensoft.Introspection;
using Godot;

public partial interface IMain : INode;

[Meta(typeof(IAutoNode))]
public partial class Main : Node, IMain {
  /// <summary>
  /// Forwarding notifications lets AutoInject resolve dependencies and call OnResolved.
  /// </summary>
  public override void _Notification(int what) => this.Notify(what);

  [Dependency]
  public IGameRepo GameRepo =>
    this.DependOn<IGameRepo>();

  public void OnResolved() {
    var id = GameRepo.Level.Value.ToString().PadZeros(2);
    var path = $"res://src/levels/level_{id}.tscn";
    // The scene root must be a LevelBase for this cast to succeed.
    AddChild(GD.Load<PackedScene>(path).Instantiate<LevelBase>());
  }
}
