/*
 * Checks the rule objects without a scene tree: PlayerRepo's rules for velocity, status, jumping
 * and flipping, GameRepo's level wrap, and LevelRepo's lives. The Velocity helper fixes every
 * argument of CalculateVelocity except up, down, jump and floor. It starts from a velocity of (10,
 * 20) and by default stands on the floor.
 */
using System.Collections.Generic;
using Godot;
using Xunit;

public class RuleTests
{
    static Vector2 Velocity(PlayerRepo repo, bool up = false, bool down = false, bool jump = false, bool floor = true) =>
        repo.CalculateVelocity(false, false, up, down, jump, floor, 50, 150, -300, 1.5f, 600, 0.1, new Vector2(10, 20));

    [Fact]
    public void HurtOrDeadKeepsVelocity()
    {
        var repo = new PlayerRepo();
        // In HURT and in DEAD the incoming velocity (10, 20) comes back unchanged, even with jump
        // pressed.
        foreach (var status in new[] { PlayerStatus.HURT, PlayerStatus.DEAD })
        {
            repo.ChangeStatus(status);
            Assert.Equal(new Vector2(10, 20), Velocity(repo, jump: true));
        }
    }

    [Fact]
    public void ClimbMovesOnTheLadderAndEndsOffIt()
    {
        var repo = new PlayerRepo();
        var animations = new List<string>();
        // Animation starts and stops are recorded in order: a climb start for up, another for
        // down, then a stop when the player holds still on the ladder.
        repo.AnimationStartTrigger += animations.Add;
        repo.AnimationStopTrigger += () => animations.Add("stop");
        repo.ChangeOnLadder(true);
        Assert.Equal(new Vector2(0, -50), Velocity(repo, up: true));
        Assert.Equal(PlayerStatus.CLIMB, repo.PlayerStatus.Value);
        Assert.Equal(new Vector2(0, 50), Velocity(repo, down: true));
        Assert.Equal(Vector2.Zero, Velocity(repo));
        Assert.Equal(new[] { "climb", "climb", "stop" }, animations);
        // Once off the ladder, the next velocity call moves the status from CLIMB to IDLE.
        repo.ChangeOnLadder(false);
        Velocity(repo);
        Assert.Equal(PlayerStatus.IDLE, repo.PlayerStatus.Value);
    }

    [Fact]
    public void LandingEndsTheJumpAndDoubleJumpIsOnce()
    {
        var repo = new PlayerRepo();
        // A double jump is offered only in JUMP. In the air it gives -200, plays the jump sound
        // once and is then used up.
        Assert.False(repo.CanDoubleJump());
        repo.ChangeStatus(PlayerStatus.JUMP);
        Assert.True(repo.CanDoubleJump());
        var sounds = 0;
        repo.JumpAudioPlayerTrigger += () => sounds++;
        Assert.Equal(-200, Velocity(repo, jump: true, floor: false).Y);
        Assert.False(repo.CanDoubleJump());
        Assert.Equal(1, sounds);
        // A velocity call on the floor ends the jump, returning IDLE with JumpCount back at 0.
        Velocity(repo);
        Assert.Equal((PlayerStatus.IDLE, 0), (repo.PlayerStatus.Value, repo.JumpCount.Value));
    }

    [Fact]
    public void FlipFollowsTheLastDirectionLeftFirst()
    {
        var repo = new PlayerRepo();
        // With the arguments as passed, left wins when both directions are held, right alone
        // clears the flip, and with neither held the third argument is kept.
        Assert.True(repo.CalculateFlipH(true, true, false));
        Assert.False(repo.CalculateFlipH(false, true, true));
        Assert.True(repo.CalculateFlipH(false, false, true));
    }

    [Fact]
    public void NextLevelWrapsToTheTitle()
    {
        var repo = new GameRepo();
        // NextLevel goes from 0 to 1 and then wraps back to 0, the title.
        repo.NextLevel();
        Assert.Equal(1, repo.Level.Value);
        repo.NextLevel();
        Assert.Equal(0, repo.Level.Value);
    }

    [Fact]
    public void DiedAtNoLivesLeft()
    {
        var repo = new LevelRepo();
        var died = 0;
        repo.Died += () => died++;
        // Died fires only on the third decrement, and not before it.
        repo.DecrementLifes();
        repo.DecrementLifes();
        Assert.Equal(0, died);
        repo.DecrementLifes();
        Assert.Equal(1, died);
    }
}
