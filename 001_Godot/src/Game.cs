/*
 * Creates the level repository, provides it to descendant nodes, and replaces the child scene
 * whenever the level value changes. Level 0 loads the title scene and any other level loads the
 * main scene. On leaving the tree, the level binding and the repository are disposed.
 */
using Godot;
using Chickensoft.AutoInject;
using Chickensoft.Introspection;
using Chickensoft.Sync;
using Chickensoft.Sync.Primitives;

[Meta(typeof(IAutoNode))]
public partial class Game : Node, IProvide<IGameRepo>
{
  public IGameRepo GameRepo { get; set; } = default!;
  IGameRepo IProvide<IGameRepo>.Value() => GameRepo;

  AutoValue<int>.Binding _levelChangeBinding = default!;

  public override void _Notification(int what) => this.Notify(what);

  public void Setup()
  {
    GameRepo = new GameRepo();
  }

  public void OnReady()
  {
  }

  public void OnResolved()
  {
    _levelChangeBinding = GameRepo.Level.Bind().OnValue(OnLevelChange);
    this.Provide();
  }

  public void OnExitTree()
  {
    _levelChangeBinding?.Dispose();
    GameRepo.Dispose();
  }

  public void OnLevelChange(int newLevel)
  {
    // QueueFree defers freeing, so the old children stay until the frame ends while the new scene
    // is already added.
    foreach (var child in GetChildren())
    {
      child.QueueFree();
    }


    if (newLevel == 0)
    {
      var scene = (Title)GD.Load<PackedScene>("res://src/ui/title.tscn").Instantiate();
      AddChild(scene);
    }
    else
    {
      var scene = (Main)GD.Load<PackedScene>("res://src/main/main.tscn").Instantiate();
      AddChild(scene);
    }
  }
}
