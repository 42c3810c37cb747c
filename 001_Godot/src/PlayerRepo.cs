/*
 * Holds the player's movement state (status, jump count and ladder contact) as observable values
 * and turns each frame's input into a new velocity. CalculateVelocity both reads and changes that
 * state as it runs, so the order of its checks decides which status change wins within one frame.
 * It reports animation and jump sound through events instead of touching scene nodes. Dispose
 * releases the three observable values.
 */
using System;
using Chickensoft.Collections;
using Chickensoft.Sync.Primitives;
using Godot;

public class PlayerRepo : IPlayerRepo, IDisposable
{
    /// <summary>
    /// Entering JUMP sets the count to 1, so a limit of 2 allows exactly one mid-air jump: 1 &lt; 2
    /// passes, then the increment makes it 2 and the check fails.
    /// </summary>
    private int _maxJumps = 2;
    private readonly AutoValue<int> _jumpCount = new(0);
    private readonly AutoValue<PlayerStatus> _playerStatus = new(global::PlayerStatus.IDLE);
    private readonly AutoValue<bool> _onLadder = new(false);

    private bool _disposedValue;

    public IAutoValue<int> JumpCount => _jumpCount;
    public IAutoValue<PlayerStatus> PlayerStatus => _playerStatus;
    public IAutoValue<bool> OnLadder => _onLadder;

    public void ChangeStatus(PlayerStatus newStatus)
    {
        _playerStatus.Value = newStatus;
        // Every entry into JUMP, including walking off a ledge, resets the count to 1, which is
        // what makes a mid-air jump available.
        if (newStatus == global::PlayerStatus.JUMP)
        {
            _jumpCount.Value = 1;
        }
    }

    public void ChangeOnLadder(bool newValue)
    {
        _onLadder.Value = newValue;
    }

    public bool CanDoubleJump()
    {
        // The lower bound rejects the count of 0 left by ResetJumpCount after landing.
        if (_playerStatus.Value == global::PlayerStatus.JUMP && _jumpCount.Value < _maxJumps && _jumpCount.Value > 0)
        {
            return true;
        }
        return false;
    }

    public void IncrementJumpCount()
    {
        _jumpCount.Value += 1;
    }

    public void ResetJumpCount()
    {
        _jumpCount.Value = 0;
    }

    /// <summary>
    /// Left takes priority over right; with neither held, the current facing is kept.
    /// </summary>
    public bool CalculateFlipH(bool left, bool right, bool FlipH)
    {
        if (left)
        {
            return true;
        }
        if (right)
        {
            return false;
        }
        return FlipH;
    }

    public Vector2 CalculateVelocity(
        bool left,
        bool right,
        bool up,
        bool down,
        bool jump,
        bool isOnFloor,
        float climbSpeed,
        float runSpeed,
        float jumpSpeed,
        float doubleJumpFactor,
        float gravity,
        double delta,
        Vector2 velocity
    )
    {
        Vector2 newVelocity = velocity;
        // Dead or hurt players get their velocity back unchanged, with no gravity, input or status
        // change.
        if (PlayerStatus.Value is global::PlayerStatus.DEAD or global::PlayerStatus.HURT)
        {
            return newVelocity;
        }
        // Horizontal speed is rebuilt from input every frame, so holding left and right together
        // gives 0.
        newVelocity.X = 0;

        if (PlayerStatus.Value != global::PlayerStatus.CLIMB)
        {
            newVelocity.Y += (float)(gravity * delta);
        }

        if (right)
        {
            newVelocity.X += runSpeed;
        }
        if (left)
        {
            newVelocity.X -= runSpeed;
        }

        // The double jump is checked before the ground jump; on the floor the status is not yet
        // JUMP, so only the ground jump applies. A doubleJumpFactor of 2 gives half the normal
        // jump speed.
        if (jump && CanDoubleJump())
        {
            JumpAudioPlayerTrigger?.Invoke();
            AnimationStartTrigger?.Invoke("jump_up");
            newVelocity.Y = jumpSpeed / doubleJumpFactor;
            IncrementJumpCount();
        }
        if (up && PlayerStatus.Value != global::PlayerStatus.CLIMB && OnLadder.Value)
        {
            ChangeStatus(global::PlayerStatus.CLIMB);
        }
        if (jump & isOnFloor)
        {
            ChangeStatus(global::PlayerStatus.JUMP);
            newVelocity.Y = jumpSpeed;
        }

        if (PlayerStatus.Value is global::PlayerStatus.IDLE && newVelocity.X != 0)
        {
            ChangeStatus(global::PlayerStatus.RUN);
        }
        if (PlayerStatus.Value is global::PlayerStatus.RUN && newVelocity.X == 0)
        {
            ChangeStatus(global::PlayerStatus.IDLE);
        }
        // Leaving the floor while running or idle counts as a jump, so the player may still jump
        // once in the air.
        if (PlayerStatus.Value is global::PlayerStatus.RUN or global::PlayerStatus.IDLE)
        {
            if (!isOnFloor)
            {
                ChangeStatus(global::PlayerStatus.JUMP);
            }
        }

        if (PlayerStatus.Value == global::PlayerStatus.CLIMB)
        {
            if (up)
            {
                newVelocity.Y = -climbSpeed;
                AnimationStartTrigger?.Invoke("climb");
            }
            else if (down)
            {
                newVelocity.Y = climbSpeed;
                AnimationStartTrigger?.Invoke("climb");
            }
            else
            {
                newVelocity.Y = 0;
                AnimationStopTrigger?.Invoke();
            }
        }

        // Letting go of the ladder falls back to IDLE; the next frame turns this into JUMP if the
        // player is airborne.
        if (PlayerStatus.Value == global::PlayerStatus.CLIMB && !OnLadder.Value)
        {
            ChangeStatus(global::PlayerStatus.IDLE);
        }
        if (PlayerStatus.Value == global::PlayerStatus.JUMP && isOnFloor)
        {
            ChangeStatus(global::PlayerStatus.IDLE);
            ResetJumpCount();
        }
        // In Godot's 2D space, positive Y points down, so this plays the falling animation.
        if (PlayerStatus.Value == global::PlayerStatus.JUMP && newVelocity.Y > 0)
        {
            AnimationStartTrigger?.Invoke("jump_down");
        }
        return newVelocity;
    }

    public event Action<string>? AnimationStartTrigger;
    public event Action? AnimationStopTrigger;
    public event Action? JumpAudioPlayerTrigger;

    public void Hurt()
    {
        if (_playerStatus.Value != global::PlayerStatus.HURT)
        {
            ChangeStatus(global::PlayerStatus.HURT);
        }
    }

    /// <summary>
    /// _disposedValue makes repeated calls do nothing.
    /// </summary>
    protected void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                _playerStatus.Dispose();
                _jumpCount.Dispose();
                _onLadder.Dispose();
            }
            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
