using Chickensoft.AutoInject;
using Chickensoft.GodotNodeInterfaces;
using Chickensoft.Introspection;
using Godot;

[Meta(typeof(IAutoNode))]
public partial class Enemy : CharacterBody2D, IEnemy {
  /// <summary>
  /// Pixels per second squared; at 60 fps, about 15 added to vertical speed each frame.
  /// </summary>
  [Export] public float Gravity = 900f;
  [Export] public float Speed = 50f;

  [Node] public ISprite2D Sprite2D { get; set; } = default!;
  [Node] public IAnimationPlayer AnimationPlayer {get;set;} = default!;
  [Node] public ICollisionShape2D CollisionShape2D {get;set;} = default!;
  [Node] public IAudioStreamPlayer2D EnemyHitAudioPlayer2D { get; set; } = default!;

  [Dependency] public IPlayerRepo PlayerRepo => this.DependOn<IPlayerRepo>();
  private int _facing = 1;

  public override void _Notification(int what) => this.Notify(what);

  public void OnReady() {
    SetPhysicsProcess(true);

    AnimationPlayer.AnimationFinished += OnAnimationFinished;
  }

  public void OnExitTree() {
    SetPhysicsProcess(false);
  }

  public void OnPhysicsProcess(double delta) {
    var velocity = Velocity;
    velocity.Y += Gravity * (float)delta;
    velocity.X = _facing * Speed;

    // Sprite art faces left by default, so it is flipped only while moving right; zero speed
    // leaves it unflipped.
    Sprite2D.FlipH = velocity.X > 0;

    Velocity = velocity;
    MoveAndSlide();
    velocity = Velocity;

    // for each collision, turn around at walls and hurt the player on contact
    for (int i = 0; i < GetSlideCollisionCount(); i++) {
      KinematicCollision2D collision = GetSlideCollision(i);

      if (collision.GetNormal().X != 0) {
        // Wall normal points away from the wall, so its sign is the new walking direction.
        _facing = Mathf.Sign(collision.GetNormal().X);
        // Small hop on turning, applied to the local velocity so it takes effect next frame with
        // the new facing.
        velocity.Y = -100;
      }

      // check if we collided with the player
      if (collision.GetCollider() is IPlayer) {
        PlayerRepo.Hurt();
      }
    }

    // assign the velocity at end, accounting for any changes
    Velocity = velocity;

    // if we fall too far, kill the node
    if (Position.Y > 10000) {
      QueueFree();
    }
  }

  public void TakeDamage() {
    EnemyHitAudioPlayer2D.Play();

    // play death animation, disable collision handling, and stop
    AnimationPlayer.Play("death");
    // Deferred because changing a shape's Disabled flag during a physics callback is not allowed
    // directly.
    CollisionShape2D.SetDeferred(Godot.CollisionShape2D.PropertyName.Disabled, true);
    // Stops walking and contact damage while the death animation plays; freeing waits for it to
    // finish.
    SetPhysicsProcess(false);
  }

  public void OnAnimationFinished(StringName animationName) {
    if (animationName == "death") {
      QueueFree();
    }
  }
}
