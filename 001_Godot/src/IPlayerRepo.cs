/*
 * Player logic behind an interface: an observable status, events that ask the view to start or
 * stop an animation or play the jump sound, a calculation of facing from the left and right
 * inputs, and a calculation of the next velocity from input flags, floor contact, tuning values,
 * frame delta and the current velocity.
 */
using System;
using Chickensoft.Sync.Primitives;
using Godot;

public interface IPlayerRepo : IDisposable
{
    IAutoValue<PlayerStatus> PlayerStatus { get; }

    event Action<string>? AnimationStartTrigger;
    event Action? AnimationStopTrigger;
    event Action? JumpAudioPlayerTrigger;

    void ChangeStatus(PlayerStatus newStatus);
    void ChangeOnLadder(bool newValue);
    bool CalculateFlipH(bool left, bool right, bool FlipH);

    Vector2 CalculateVelocity(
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
    );

    void Hurt();
}
