/*
 * Drives the whole JungleJump game through the Play helper and checks what a player would see:
 * booting, the switch from title to level, the level layout, movement, pickups, damage, enemies,
 * the door, the moving platform and faked child nodes. Each test starts from a fresh Game made by
 * Play.NewGame or Play.Level. It then advances frames with Play.Step, holds actions with
 * Play.Press, and simulates collisions with Tree.BeginContact and EndContact. All tests share one
 * SceneTree and parallelization is off, so every frame count asserted below depends on this
 * stepping order.
 */
using System.Collections.Generic;
using Chickensoft.AutoInject;
using Chickensoft.GodotNodeInterfaces;
using Chickensoft.Introspection;
using Godot;
using Godot.Bridge;
using Godot.NativeInterop;
using Xunit;

public class JobTests
{
    [Fact]
    public void BootRecordsTheScriptsAndTheTypeRegistry()
    {
        // Boot returns the engine's native boolean, so it is compared with godot_bool.True rather
        // than a C# bool. After booting, the script bridge must list Player and the introspection
        // graph must hold metadata for Main.
        Assert.Equal(godot_bool.True, JungleJumpStart.Boot());
        Assert.Contains(typeof(Player), ScriptManagerBridge.ScriptTypes);
        Assert.IsType<IntrospectiveTypeMetadata>(Types.Graph.GetMetadata(typeof(Main)));
    }

    [Fact]
    public void TitleThenJumpStartsLevelOne()
    {
        // A new game has the title screen as its only child. One Jump press replaces it with Main
        // and sets the level to 1.
        var game = Play.NewGame();
        Assert.IsType<Title>(Assert.Single(game.GetChildren()));
        Play.Press(GameInputs.Jump);
        Assert.Equal(1, game.GameRepo.Level.Value);
        Assert.IsType<Main>(Assert.Single(game.GetChildren()));
    }

    [Fact]
    public void LevelIsBuiltFromItsTiles()
    {
        var level = Play.Level();
        var player = level.GetNode<Player>("Player");
        // These positions, camera limits and child counts are fixed by the level scene as built,
        // so editing that scene changes every expected number here.
        Assert.Equal(new Vector2(40, 144), player.Position);
        Assert.Equal((-80, 736), (player.Camera2D.LimitLeft, player.Camera2D.LimitRight));
        Assert.Equal(new[] { "cherry", "gem" }, new[] { level.GetNode<Item>("Item").Type, level.GetNode<Item>("Item2").Type });
        Assert.Equal(new Vector2(88, 152), level.GetNode<Item>("Item").Position);
        Assert.Equal(new Vector2(616, 152), level.GetNode<Area2D>("Door").Position);
        Assert.Equal(4, level.GetNode("Ladders").GetChildCount());
        Assert.Equal(new Vector2(328, 104), level.GetNode<Node2D>("Ladders/CollisionShape2D").Position);
        // At full lives all three life icons are visible and the score label reads 0.
        Assert.Equal(new[] { true, true, true }, Play.Icons(level));
        Assert.Equal("0", level.GetNode<Label>("Hud/Score").Text);
    }

    [Fact]
    public void RunJumpDoubleJumpAndClimb()
    {
        var level = Play.Level();
        var player = level.GetNode<Player>("Player");
        var status = player.PlayerRepo.PlayerStatus;
        var jumpSound = level.GetNode<AudioStreamPlayer2D>("Player/JumpAudioPlayer2D");
        // Touching World with Vector2.Up gives the player a floor. The two settling frames and the
        // later landing back in IDLE depend on this.
        Play.Tree.BeginContact(player, level.GetNode("World"), Vector2.Up);
        Play.Step(2);
        Play.Press(GameInputs.Right, 3);
        // Three frames of Right give RUN, no flip and the run animation.
        Assert.Equal((PlayerStatus.RUN, false, "run"), (status.Value, player.Sprite2D.FlipH, level.GetNode<AnimationPlayer>("Player/AnimationPlayer").CurrentAnimation.ToString()));
        // One frame of Left and then a frame with nothing held leave the player IDLE but still
        // facing left, because FlipH keeps the last direction.
        Play.Press(GameInputs.Left);
        Play.Step();
        Assert.Equal((PlayerStatus.IDLE, true), (status.Value, player.Sprite2D.FlipH));

        Play.Press(GameInputs.Jump);
        Play.Step();
        Assert.Equal(PlayerStatus.JUMP, status.Value);
        // Jump sets the vertical speed to -300, and one frame of gravity at 700 per second is
        // added: -300 + 700/60 ≈ -288.33.
        Assert.Equal(-300 + 700 / 60f, player.Velocity.Y, 2);
        // The sound is stopped first, so Playing after the next press can only come from the
        // double jump.
        jumpSound.Stop();
        Play.Press(GameInputs.Jump);
        Assert.True(jumpSound.Playing);
        Assert.Equal(-200, player.Velocity.Y, 2);
        // A third press in the air gives no new jump. After its frame of gravity the speed is
        // above the double jump's -200.
        Play.Press(GameInputs.Jump);
        Assert.True(player.Velocity.Y > -200);
        // Forty frames let the player fall back onto World, and landing returns the status to
        // IDLE.
        Play.Step(40);
        Assert.Equal(PlayerStatus.IDLE, status.Value);

        Play.Tree.EndContact(player, level.GetNode("World"));
        Play.Tree.BeginContact(level.GetNode("Ladders"), player);
        var y = player.Position.Y;
        // Six frames of Up on the ladder climb 5 units, which is a speed of 50 per second: 6 ×
        // 50/60 = 5. One Down frame then moves back by 50/60.
        Play.Press(GameInputs.Up, 6);
        Assert.Equal(PlayerStatus.CLIMB, status.Value);
        Assert.Equal(y - 5, player.Position.Y, 3);
        Play.Press(GameInputs.Down);
        Assert.Equal(y - 5 + 50 / 60f, player.Position.Y, 3);
        // Once the ladder contact ends, the climb ends on the next frame.
        Play.Tree.EndContact(level.GetNode("Ladders"), player);
        Play.Step();
        Assert.Equal(PlayerStatus.IDLE, status.Value);
    }

    [Fact]
    public void TouchedItemScores()
    {
        var level = Play.Level();
        var item = level.GetNode("Item");
        // The touched item is freed, the pickup sound plays and the score goes from 0 to 1.
        Play.Tree.BeginContact(item, level.GetNode("Player"));
        Play.Step();
        Assert.False(GodotObject.IsInstanceValid(item));
        Assert.True(level.GetNode<AudioStreamPlayer>("ItemPickupAudioPlayer").Playing);
        Assert.Equal("1", level.GetNode<Label>("Hud/Score").Text);
    }

    [Fact]
    public void EnemySideAndDangerHurtUntilTheTitle()
    {
        var level = Play.Level();
        var player = level.GetNode<Player>("Player");
        var status = player.PlayerRepo.PlayerStatus;
        // A side contact (-1, 0) with Enemy hurts the player on the next frame: status HURT, an
        // upward knock of -200, lives from 3 to 2, and the last icon hidden.
        Play.Tree.BeginContact(player, level.GetNode("Enemy"), new Vector2(-1, 0));
        Play.Press(GameInputs.Right);
        Assert.Equal((PlayerStatus.HURT, -200f, 2), (status.Value, player.Velocity.Y, level.LevelRepo.Lives.Value));
        Assert.Equal(new[] { true, true, false }, Play.Icons(level));
        // After 29 more frames the hurt state is over and the player is IDLE again.
        Play.Step(29);
        Assert.Equal(PlayerStatus.IDLE, status.Value);

        Play.Tree.EndContact(player, level.GetNode("Enemy"));
        // The spike contact is never ended, so while Right is held for 40 frames it hurts again
        // once each hurt state ends. At zero lives Game holds only the Title.
        Play.Tree.BeginContact(player, level.GetNode("Spikes"), new Vector2(-1, 0));
        Play.Press(GameInputs.Right);
        Assert.Equal(1, level.LevelRepo.Lives.Value);
        Play.Press(GameInputs.Right, 40);
        Assert.IsType<Title>(Assert.Single(Play.Tree.Root.GetNode("Game").GetChildren()));
    }

    [Fact]
    public void EnemyTurnsHurtsIsStompedAndFalls()
    {
        var level = Play.Level();
        var enemy = level.GetNode<Enemy>("Enemy");
        var player = level.GetNode<Player>("Player");
        // A side contact with World turns the enemy around. Three frames later it moves left at
        // -50 with FlipH false.
        Play.Tree.BeginContact(enemy, level.GetNode("World"), new Vector2(-1, 0));
        Play.Step(3);
        Assert.Equal((-50f, false), (enemy.Velocity.X, enemy.Sprite2D.FlipH));
        Play.Tree.EndContact(enemy, level.GetNode("World"));
        // Standing on World, the enemy's vertical speed settles at 0.
        Play.Tree.BeginContact(enemy, level.GetNode("World"), Vector2.Up);
        Play.Step(10);
        Assert.Equal(0, enemy.Velocity.Y);
        // The enemy is placed 16 units below the player and touched with Vector2.Up, which counts
        // as a stomp. It plays death and is freed within the next 30 frames.
        enemy.Position = player.Position + new Vector2(0, 16);
        Play.Tree.BeginContact(player, enemy, Vector2.Up);
        Play.Step();
        Assert.Equal("death", enemy.GetNode<AnimationPlayer>("AnimationPlayer").CurrentAnimation.ToString());
        Play.Step(30);
        Assert.False(GodotObject.IsInstanceValid(enemy));

        // A fresh enemy touching the player from the side hurts the player instead. Moved down to
        // y = 10100, it is freed within two frames.
        var walker = JungleJumpStart.Enemy();
        level.AddChild(walker);
        Play.Tree.BeginContact(walker, player, new Vector2(-1, 0));
        Play.Step(2);
        Assert.Equal(PlayerStatus.HURT, player.PlayerRepo.PlayerStatus.Value);
        walker.Position = new Vector2(0, 10100);
        Play.Step(2);
        Assert.False(GodotObject.IsInstanceValid(walker));
    }

    [Fact]
    public void DoorAfterTheLastLevelShowsTheTitle()
    {
        var level = Play.Level();
        // Level 1 is the last level, so the door wraps the level back to 0 and Game shows only the
        // Title.
        Play.Tree.BeginContact(level.GetNode("Door"), level.GetNode("Player"));
        Play.Step();
        Assert.IsType<Title>(Assert.Single(Play.Tree.Root.GetNode("Game").GetChildren()));
    }

    [Fact]
    public void PlatformMovesByOffsetAndBack()
    {
        var platform = Play.Level().GetNode<MovingPlatform>("MovingPlatform");
        // Over 60 frames the platform moves from 560 to 624, and over the next 60 frames it comes
        // back to 560.
        Play.Step(60);
        Assert.Equal(624, platform.Position.X, 2);
        Play.Step(60);
        Assert.Equal(560, platform.Position.X, 2);
    }

    /// <summary>
    /// Implements ISprite2D with plain properties and empty methods, so the enemy's FlipH can be
    /// read back without a Godot sprite node.
    /// </summary>
    class FakeSprite : ISprite2D
    {
        public bool FlipH { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 GlobalPosition { get; set; }
        public int GetChildCount(bool includeInternal = false) => 0;
        public Node GetChild(int idx, bool includeInternal = false) => null!;
        public void AddChild(Node node, bool forceReadableName = false) { }
        public void SetDeferred(StringName property, Variant value) { }
        public void Show() { }
        public void Hide() { }
    }

    [Fact]
    public void FakeNodeTreeOnlyOnAutoConnectNodes()
    {
        var level = Play.Level();
        var enemy = JungleJumpStart.Enemy();
        var fake = new FakeSprite();
        // FakeNodeTree is called before the enemy enters the tree. Sprite2D then resolves to the
        // fake, and the enemy's turning writes FlipH on it.
        enemy.FakeNodeTree(new Dictionary<string, INode> { ["Sprite2D"] = fake });
        level.AddChild(enemy);
        Play.Step(2);
        Assert.Same(fake, enemy.Sprite2D);
        Assert.True(fake.FlipH);
        // A plain Node has no auto-connected nodes, so FakeNodeTree on it throws
        // InvalidOperationException.
        Assert.Throws<System.InvalidOperationException>(() => new Node().FakeNodeTree(new Dictionary<string, INode>()));
    }
}
