/*
 * Moves the body back and forth between its start position and that position plus Offset, looping
 * on the physics tick once the node is ready.
 */
using Godot;
using Chickensoft.AutoInject;
using Chickensoft.Introspection;

[Meta(typeof(IAutoNode))]
public partial class MovingPlatform : AnimatableBody2D, IMovingPlatform
{
  public override void _Notification(int what) => this.Notify(what);

  [Export] public Vector2 Offset = new(320, 0);

	/// <summary>
	/// Full round-trip time in seconds; each leg takes half, so 10 gives 5 seconds out and 5 back.
	/// </summary>
	[Export] public float Duration = 10f;

	[Node] public TileMapLayer TileMapLayer { get; set; } = default!;

  public void OnReady()
  {
    var position = Position;
    var target = position + Offset;

    var tween = CreateTween().SetProcessMode(Tween.TweenProcessMode.Physics);
    // With no count, SetLoops repeats forever; sequential mode makes the return leg start only
    // after the outbound leg ends.
    tween.SetLoops().SetParallel(false);
    tween
      .TweenProperty(this, "position", target, Duration / 2)
      .FromCurrent();
    tween
      .TweenProperty(this, "position", position, Duration / 2);
  }
}
