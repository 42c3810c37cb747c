// The engine's part for the space shooter: the scenes, built in code with the children, groups,
// exported values and signal connections that the .tscn files would hold; the autoload Stage; Main.
using Godot;
using static Godot.Node.ProcessModeEnum;

public static class ShooterStart
{
    public static void Register()
    {
        new PackedScene(MainScene).TakeOverPath("res://scenes/main.tscn");
        new PackedScene(RockScene).TakeOverPath("res://scenes/rock.tscn");
        new PackedScene(EnemyScene).TakeOverPath("res://scenes/enemy.tscn");
        new PackedScene(BulletScene).TakeOverPath("res://scenes/bullet.tscn");
        new PackedScene(EnemyBulletScene).TakeOverPath("res://scenes/enemy_bullet.tscn");
    }

    /// <summary>Adds the autoload Stage under the root, then the main scene.</summary>
    public static Main Start()
    {
        var root = ((SceneTree)Engine.GetMainLoop()).Root;
        // Stage enters the root ahead of Main, as an autoload would, and its Always mode keeps it
        // running while the tree is paused; the Screen under it records the viewport size when it
        // becomes ready.
        root.AddChild(With(new Stage { ProcessMode = Always, BulletScene = Load("bullet") }, new Screen()));
        var main = Load("main").Instantiate<Main>();
        root.AddChild(main);
        return main;
    }

    static PackedScene Load(string name) => GD.Load<PackedScene>($"res://scenes/{name}.tscn");

    /// <summary>
    /// Adds the children in the order given and returns the parent so that calls nest; that order
    /// fixes child indexes, such as the two paths under EnemyPaths at 0 and 1.
    /// </summary>
    static T With<T>(T node, params Node[] children) where T : Node
    {
        foreach (var child in children)
            node.AddChild(child);
        return node;
    }

    static T Group<T>(T node, string group) where T : Node
    {
        node.AddToGroup(group);
        return node;
    }

    /// <summary>
    /// Points are joined in the order given, so repeating the first point, as RockPath does, closes
    /// the loop.
    /// </summary>
    static Curve2D Curve(params Vector2[] points)
    {
        var curve = new Curve2D();
        foreach (var point in points)
            curve.AddPoint(point);
        return curve;
    }

    /// <summary>
    /// The library goes under the empty name, the default library, so the animation plays by its
    /// bare name; it has a length but no tracks.
    /// </summary>
    static AnimationPlayer Animation(string name, float length)
    {
        var library = new AnimationLibrary();
        library.AddAnimation(name, new Animation { Length = length });
        var player = new AnimationPlayer();
        player.AddAnimationLibrary("", library);
        return player;
    }

    /// <summary>Main and its HUD run while paused, to take the pause action; what moves pauses, as do the
    /// EnemyTimer and the HUD's Timer (so "Paused" stays up).</summary>
    static Main MainScene()
    {
        // The player joins group player while its Shield joins group Player, a name that differs
        // only in case; the Muzzle sits 40 above the player's centre, turned by minus pi/2 so that
        // its +X axis points up.
        var player = Group(With(new Player { Position = new(576, 324), ProcessMode = Pausable },
            new Marker2D { Name = "Muzzle", Position = new(0, -40), Rotation = -Mathf.Pi / 2 },
            With(Group(new Area2D { Name = "Shield", Visible = false }, "Player"), new CollisionShape2D { Name = "ShieldSquare", Disabled = true })), "player");
        player.BodyEntered += player._OnBodyEnteredBullet;
        // The shortcut ties StartButton to the ui_accept action, so that action presses the button
        // as a click would.
        var start = new Button { Name = "StartButton", Shortcut = new() { Events = { new InputEventAction { Action = "ui_accept" } } } };
        // Hud reaches the unnamed containers here as VBoxContainer, Timer, MarginContainer and
        // HBoxContainer, so each of them must carry that name once it is added.
        return With(new Main { ProcessMode = Always, rockScene = Load("rock"), enemyScene = Load("enemy") },
            With(new Hud { Name = "HUD" },
                With(new VBoxContainer(), new Label { Name = "Message", Visible = false }, start),
                new Timer { OneShot = true, WaitTime = 2, ProcessMode = Pausable },
                With(new MarginContainer(), With(new HBoxContainer(),
                    new TextureProgressBar { Name = "ShieldBar", MaxValue = 1 }, new Label { Name = "ScoreLabel" },
                    With(new HBoxContainer { Name = "LivesCounter" }, new TextureRect(), new TextureRect(), new TextureRect())))),
            player,
            new Timer { Name = "EnemyTimer", OneShot = true, ProcessMode = Pausable },
            new AudioStreamPlayer { Name = "Music" },
            new AudioStreamPlayer { Name = "LevelupSound" },
            With(new Path2D { Name = "RockPath", Curve = Curve(new(0, 0), new(1152, 0), new(1152, 648), new(0, 648), new(0, 0)) },
                new PathFollow2D { Name = "RockSpawn" }));
    }

    static Rock RockScene()
    {
        var notifier = new VisibleOnScreenNotifier2D();
        var rock = Group(With(new Rock { ProcessMode = Pausable }, new Circle2D { Name = "Rock" }, new CollisionShape2D(), notifier), "rocks");
        notifier.ScreenExited += rock._OnExitedScreen;
        // The Rid argument is dropped and 0 is passed in its place, and both shape indexes are
        // cast to int for _OnBodyShapeEntered.
        rock.BodyShapeEntered += (rid, body, shape, local) => rock._OnBodyShapeEntered(0, body, (int)shape, (int)local);
        return rock;
    }

    /// <summary>
    /// GunCooldown starts on its own and, not being one-shot, fires every 1.5 seconds; EnemyPaths
    /// holds two diagonals, (0, 100) to (1152, 500) and (1152, 100) to (0, 500); flash (0.2 s)
    /// belongs to the enemy, and explosion (0.5 s) belongs to the hidden Explosion sprite.
    /// </summary>
    static Enemy EnemyScene() =>
        Group(With(new Enemy { ProcessMode = Pausable, bulletScene = Load("enemy_bullet") },
            new Sprite2D(),
            new Timer { Name = "GunCooldown", Autostart = true, WaitTime = 1.5 },
            With(new Node { Name = "EnemyPaths" }, new Path2D { Curve = Curve(new(0, 100), new(1152, 500)) },
                new Path2D { Curve = Curve(new(1152, 100), new(0, 500)) }),
            new AudioStreamPlayer { Name = "LaserSound" },
            new AudioStreamPlayer { Name = "ExplosionSound" },
            Animation("flash", 0.2f),
            new CollisionShape2D(),
            With(new Sprite2D { Name = "Explosion", Visible = false }, Animation("explosion", 0.5f))), "enemies");

    static Bullet BulletScene()
    {
        var notifier = new VisibleOnScreenNotifier2D();
        var bullet = Group(With(new Bullet { ProcessMode = Pausable }, new CpuParticles2D(), notifier), "Bullet");
        notifier.ScreenExited += bullet._OnExitedScreen;
        bullet.BodyEntered += bullet._OnHitRock;
        // The area argument is dropped, so entering any Area2D calls _OnHitEnemy.
        bullet.AreaEntered += area => bullet._OnHitEnemy();
        return bullet;
    }

    /// <summary>
    /// Unlike the other scenes it gets no children, group or process mode here, only its
    /// AreaEntered connection.
    /// </summary>
    static EnemyBullet EnemyBulletScene()
    {
        var bullet = new EnemyBullet();
        bullet.AreaEntered += bullet._OnAreaEntered;
        return bullet;
    }
}
