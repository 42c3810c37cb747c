/*
 * Drives a 2D platformer character. Each physics frame it reads input, passes it with the exported
 * tuning values to the player repository to get a facing flag and a velocity, moves, then checks
 * slide collisions for hazards and enemies. State flows back through the repository: a binding on
 * its status value plays animations and sounds, and its trigger events start or stop animations
 * and the jump sound. Handlers added in OnResolved are removed in OnExitTree.
 */
using System;
using Chickensoft.AutoInject;
using Chickensoft.GodotNodeInterfaces;
using Chickensoft.Introspection;
using Chickensoft.Sync.Primitives;
using Godot;

[Meta(typeof(IAutoNode))]
public partial class Player : CharacterBody2D, IPlayer
{
  /// <summary>
  /// Forwards engine notifications to the injection helper, which dispatches them to the lifecycle
  /// methods below.
  /// </summary>
  public override void _Notification(int what) => this.Notify(what);

  [Export]
  public float Gravity = 700;

  [Export]
  public float RunSpeed = 150;

  [Export]
  public float JumpSpeed = -300;

  [Export]
  public float DoubleJumpFactor = 1.5f;

  [Export]
  public float ClimbSpeed = 50;

  [Dependency]
  public ILevelRepo LevelRepo => this.DependOn<ILevelRepo>();
  [Dependency]
  public IPlayerRepo PlayerRepo => this.DependOn<IPlayerRepo>();

  [Node]
  public ICamera2D Camera2D { get; set; } = default!;
  [Node]
  public IAudioStreamPlayer2D HurtAudioPlayer2D { get; set; } = default!;
  [Node]
  public IAudioStreamPlayer2D JumpAudioPlayer2D { get; set; } = default!;
  [Node]
  public IAnimationPlayer AnimationPlayer { get; set; } = default!;
  [Node]
  public ISprite2D Sprite2D { get; set; } = default!;
  [Node]
  public ICpuParticles2D Dust { get; set; } = default!;

  /// <summary>
  /// Kept so the status subscription can be disposed when the node leaves the tree.
  /// </summary>
  private AutoValue<PlayerStatus>.Binding _onStatusChangedBinding = default!;

  public void Setup() { }
  public void OnReady()
  {
    this.SetPhysicsProcess(true);
  }

  public void OnResolved()
  {
    // Subscriptions happen here rather than in OnReady because PlayerRepo is only reachable once
    // dependencies resolve.
    _onStatusChangedBinding = this.PlayerRepo.PlayerStatus.Bind().OnValue(OnStatusChanged);
    PlayerRepo.AnimationStartTrigger += AnimationPlayerPlay;
    PlayerRepo.AnimationStopTrigger += AnimationPlayerStop;
    PlayerRepo.JumpAudioPlayerTrigger += JumpAudioPlayer2DPlay;
  }
  public void JumpAudioPlayer2DPlay()
  {
    JumpAudioPlayer2D.Play();
  }

  public void AnimationPlayerPlay(string animationName)
  {
    AnimationPlayer.Play(animationName);
  }

  public void AnimationPlayerStop()
  {
    AnimationPlayer.Stop();
  }

  public void OnExitTree()
  {
    this.SetPhysicsProcess(false);
    _onStatusChangedBinding?.Dispose();
    this.PlayerRepo.AnimationStartTrigger -= AnimationPlayerPlay;
    this.PlayerRepo.AnimationStopTrigger -= AnimationPlayerStop;
    this.PlayerRepo.JumpAudioPlayerTrigger -= JumpAudioPlayer2DPlay;
  }

  /// <summary>
  /// Declared async so the hurt case can wait on a timer before returning the status to idle.
  /// </summary>
  public async void OnStatusChanged(PlayerStatus newStatus)
  {
    switch (newStatus)
    {
      case PlayerStatus.IDLE:
        AnimationPlayer.Play("idle");
        break;
      case PlayerStatus.RUN:
        AnimationPlayer.Play("run");
        break;
      case PlayerStatus.JUMP:
        JumpAudioPlayer2D.Play();
        AnimationPlayer.Play("jump_up");
        break;
      case PlayerStatus.CLIMB:
        AnimationPlayer.Play("climb");
        break;
      case PlayerStatus.HURT:
        this.LevelRepo.DecrementLifes();
        HurtAudioPlayer2D.Play();
        AnimationPlayer.Play("hurt");
        // Knockback opposes the direction of travel. With Velocity.X = 120, Sign gives 1 and X
        // becomes -100. With X = 0 it stays 0, so only the upward -200 applies.
        Velocity = new Vector2(-100 * Math.Sign(Velocity.X), -200);
        // processAlways lets the half-second timer run even while the tree is paused.
        await ToSignal(GetTree().CreateTimer(0.5, processAlways: true, processInPhysics: false, ignoreTimeScale: false), Timer.SignalName.Timeout);
        this.PlayerRepo.ChangeStatus(PlayerStatus.IDLE);
        break;
      case PlayerStatus.DEAD:
        AnimationPlayer.Play("dead");
        Hide();
        break;
    }
  }

  public void OnPhysicsProcess(double delta)
  {
    var isRightActionPressed = Input.IsActionPressed(GameInputs.Right);
    var isLeftActionPressed = Input.IsActionPressed(GameInputs.Left);
    // Uses just-pressed, so holding the jump key triggers one jump rather than one per frame.
    var isJumpActionPressed = Input.IsActionJustPressed(GameInputs.Jump);
    var isUpActionPressed = Input.IsActionPressed(GameInputs.Up);
    var isDownActionPressed = Input.IsActionPressed(GameInputs.Down);

    Sprite2D.FlipH = PlayerRepo.CalculateFlipH(isLeftActionPressed, isRightActionPressed, Sprite2D.FlipH);
    // IsOnFloor reflects the previous MoveAndSlide, since this frame's move has not happened yet.
    Velocity = PlayerRepo.CalculateVelocity(isLeftActionPressed, isRightActionPressed, isUpActionPressed, isDownActionPressed,
      isJumpActionPressed, IsOnFloor(), ClimbSpeed, RunSpeed, JumpSpeed, DoubleJumpFactor, Gravity, delta, Velocity);
    MoveAndSlide();

    // Every branch that handles a hit returns, so at most one hurt or stomp is processed per
    // frame.
    for (int index = 0; index < GetSlideCollisionCount(); index++)
    {
      var collision = GetSlideCollision(index);
      var collider = collision.GetCollider();
      if (collider is Node2D node)
      {
        if (node.IsInGroup("danger"))
        {
          PlayerRepo.Hurt();
          return;
        }
        if (collision.GetCollider() is IEnemy enemy)
        {
          // A smaller Y is higher on screen, so this is a stomp from above and the player bounces
          // with Y = -200. Any other contact hurts the player.
          if (this.Position.Y < node.Position.Y)
          {
            enemy.TakeDamage();
            Velocity = Velocity with { Y = -200 };
          }
          else
          {
            PlayerRepo.Hurt();
          }
          return;
        }
      }
    }
  }

  /// <summary>
  /// Undoes the Hide from the dead state, returns the status to idle and restores lives.
  /// </summary>
  public void Reset(Vector2 pos)
  {
    this.Position = pos;
    this.Show();
    this.PlayerRepo.ChangeStatus(PlayerStatus.IDLE);
    this.LevelRepo.ResetLifes();
  }
}
