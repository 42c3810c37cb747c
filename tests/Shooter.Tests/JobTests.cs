/// <summary>
/// Plays the Shooter game through shared helpers (NewGame, Step, Press, Get, Group and simulated
/// contacts) and checks its behaviour: restarting, waves, rocks, the ship, lives, enemies, bullets,
/// pause and the wave message. Every test begins with NewGame and then counts frames, so 60 frames
/// stand for one second of game time. Contacts go through Tree.BeginContact, and results are read
/// from node state, groups and the root's children.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartButtonBeginsANewGame()
    {
        // The game is ended with an exploded rock and a spawned enemy left behind. After 121
        // frames, ui_accept starts a game that clears rocks and enemies, resets the score, plays
        // music and shows Get Ready, and a rock appears 120 frames later.
        NewGame();
        Game.GameOver();
        Game.OnRockExploded(3, 75, new(576, 324), Vector2.One);
        Game.OnEnemyTimerTimeout();
        Step(121);
        Press("ui_accept");
        Assert.Equal((true, "Get Ready", 0), (Get<AudioStreamPlayer>("Music").Playing, Message.Text, Score));
        Assert.Empty(Group("rocks").Concat(Group("enemies")));
        Step(120);
        Assert.Single(Group("rocks"));
    }

    [Fact]
    public void ClearedWaveBringsTheNext()
    {
        NewGame();
        // Freeing every rock ends wave 1. Two frames later wave 2 has two size-3 rocks, each on a
        // screen edge (x a multiple of 1152 or y a multiple of 648), and the enemy timer has just
        // restarted.
        Tree.CallGroup("rocks", Node.MethodName.QueueFree);
        Step(2);
        var rocks = Group("rocks").Cast<Rock>();
        Assert.Equal(("Wave 2", 2), (Message.Text, rocks.Count()));
        Assert.All(rocks, r => Assert.True(r.Size == 3 && (r.Position.X % 1152 == 0 || r.Position.Y % 648 == 0)));
        Assert.True(Get<Timer>("EnemyTimer").TimeLeft > 0.98);
    }

    [Fact]
    public void ShotRockExplodesAndItsPiecesLeaveTheScreen()
    {
        NewGame();
        var (rock, bullet) = (NewRock(), Shoot());
        // A bullet hit frees both the rock and the bullet and scores 30. The last rock in the
        // group is a new piece, and moving it off screen frees it on the next frame.
        Tree.BeginContact(bullet, rock);
        Step();
        Assert.Equal((false, false, 30), (IsInstanceValid(rock), IsInstanceValid(bullet), Score));
        var piece = (Rock)Group("rocks")[^1];
        piece.Position = new(-100, 0);
        Step();
        Assert.False(IsInstanceValid(piece));
    }

    [Fact]
    public void ShipFollowsTheMouseShootsAndShields()
    {
        NewGame();
        // With the mouse warped low, the ship moves down within 30 frames, and its shots are added
        // under Autoload.Stage.
        Input.WarpMouse(new(576, 600));
        Step(30);
        Assert.True(Ship.Position.Y > 400);
        Assert.Same(Autoload.Stage, Shoot().GetParent());
        var shield = Ship.Shield;
        // The ui_touch frame plus 59 more is one second, and the shield drops by 9 in it. The bar
        // shows the shield divided by 100.
        Press("ui_touch");
        Step(59);
        Assert.Equal(shield - 9, Ship.Shield, 2);
        Assert.Equal(Ship.Shield / 100, Get<TextureProgressBar>(Bar + "ShieldBar").Value, 3);
    }

    [Fact]
    public void RockHitsCostLivesUntilGameOver()
    {
        NewGame();
        var lives = Game.GetNode(Bar + "LivesCounter").GetChildren().Cast<TextureRect>();
        // Each rock contact costs one of three lives. The third brings Game Over, hides the ship
        // and stops the music and the enemy timer, and a restart shows all three icons again.
        Tree.BeginContact(NewRock(), Ship);
        Assert.Equal(2, lives.Count(i => i.Visible));
        Tree.BeginContact(NewRock(), Ship);
        Tree.BeginContact(NewRock(), Ship);
        Assert.Equal(("Game Over", false, false, true), (Message.Text, Ship.Visible, Get<AudioStreamPlayer>("Music").Playing, Get<Timer>("EnemyTimer").IsStopped()));
        Step(121);
        Press("ui_accept");
        Assert.Equal((3, true), (lives.Count(i => i.Visible), Ship.Visible));
    }

    [Fact]
    public void EnemyFiresBurstsTakesHitsAndExplodes()
    {
        NewGame();
        // The enemy appears within 60 frames. In the next 110 frames it targets the ship and adds
        // three EnemyBullet nodes to the root.
        Step(60);
        var enemy = (Enemy)Assert.Single(Group("enemies"));
        var old = Tree.Root.GetChildren();
        Step(110);
        Assert.Equal((Ship, 3), (enemy.Target, Tree.Root.GetChildren().Except(old).Count(n => n is EnemyBullet)));
        // A player bullet makes the enemy flash, and ramming the ship costs 50 shield. The laser
        // is stopped first, so after 31 frames the enemy must be freed with no new laser sound.
        Tree.BeginContact(Shoot(), enemy);
        Assert.Equal("flash", (string)enemy.GetNode<AnimationPlayer>("AnimationPlayer").CurrentAnimation);
        Step(68);
        var shield = Ship.Shield;
        Tree.BeginContact(enemy, Ship);
        Assert.Equal(shield - 50, Ship.Shield);
        var laser = enemy.GetNode<AudioStreamPlayer>("LaserSound");
        laser.Stop();
        Step(31);
        Assert.False(IsInstanceValid(enemy) || laser.Playing);
    }

    [Fact]
    public void BulletsFlyAndAreFreed()
    {
        NewGame();
        var shot = GD.Load<PackedScene>("res://scenes/enemy_bullet.tscn").Instantiate<EnemyBullet>();
        Tree.Root.AddChild(shot);
        shot.Start(Ship.GlobalPosition, Vector2.Right);
        var bullet = Shoot();
        var (at, from) = (bullet.Position, shot.Position);
        Step();
        // One frame moves a player bullet 1000/60 along its facing and an enemy bullet 500/60 to
        // the right. After the shield hit and 60 frames, both are gone.
        Assert.Equal(0, (bullet.Position - at - bullet.Transform.X * (1000 / 60f)).Length(), 2);
        Assert.Equal(0, (shot.Position - from - new Vector2(500 / 60f, 0)).Length(), 2);
        Tree.BeginContact(shot, Ship.GetNode("Shield"));
        Step(60);
        Assert.False(IsInstanceValid(shot) || IsInstanceValid(bullet));
    }

    [Fact]
    public void PauseFreezesTheGame()
    {
        NewGame();
        Input.WarpMouse(new(576, 600));
        var at = Ship.Position;
        // Holding pause pauses the tree, shows Paused and keeps the ship still. A second press
        // resumes, hides the message and lets the ship move again.
        Press("pause", 10);
        Assert.Equal((true, "Paused", true, at), (Tree.Paused, Message.Text, Message.Visible, Ship.Position));
        Press("pause");
        Assert.Equal((false, false), (Tree.Paused, Message.Visible));
        Assert.NotEqual(at, Ship.Position);
    }

    [Fact]
    public void WaveMessageHidesWithItsTimer()
    {
        NewGame();
        Assert.Equal(("Wave 1", true), (Message.Text, Message.Visible));
        // After 120 frames the Wave 1 message is cleared and hidden.
        Step(120);
        Assert.Equal(("", false), (Message.Text, Message.Visible));
    }
}
