// The engine's part for the platformer: the call into the game's plugin entry, and the scenes,
// built in code with the children, groups and exported values that the .tscn files would hold.
using System;
using System.Reflection;
using Godot;
using Godot.NativeInterop;

public static class JungleJumpStart
{
    static godot_bool? booted;

    public static SceneTree Tree => (SceneTree)Engine.GetMainLoop();

    /// <summary>Calls godotsharp_game_main_init of GodotPlugins.Game.Main as the engine does, once a process.</summary>
    public static unsafe godot_bool Boot()
    {
        var method = typeof(Game).Assembly.GetType("GodotPlugins.Game.Main")!
            .GetMethod("InitializeFromGameProject", BindingFlags.NonPublic | BindingFlags.Static)!;
        var init = (delegate* unmanaged<IntPtr, IntPtr, IntPtr, int, godot_bool>)method.MethodHandle.GetFunctionPointer();
        return booted ??= init(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0);
    }

    public static void Register()
    {
        new PackedScene(() => new Title()).TakeOverPath("res://src/ui/title.tscn");
        new PackedScene(() => new Main()).TakeOverPath("res://src/main/main.tscn");
        new PackedScene(Level01).TakeOverPath("res://src/levels/level_01.tscn");
        new PackedScene(() => new Item()).TakeOverPath("res://src/items/item.tscn");
        new PackedScene(() => new Area2D { Name = "Door" }).TakeOverPath("res://src/items/door.tscn");
    }

    static T With<T>(T node, params Node[] children) where T : Node
    {
        foreach (var child in children)
            node.AddChild(child);
        return node;
    }

    /// <summary>A tile layer whose atlas tiles carry the given custom data, with cells at the given map coordinates.</summary>
    static TileMapLayer Layer(string name, string layer, params (string Data, Vector2I[] Cells)[] tiles)
    {
        var source = new TileSetAtlasSource();
        var map = new TileMapLayer { Name = name };
        var id = map.TileSet.AddSource(source);
        for (var i = 0; i < tiles.Length; i++)
        {
            source.CreateTile(new Vector2I(i, 0));
            if (tiles[i].Data != "")
                source.GetTileData(new Vector2I(i, 0), 0).SetCustomData(layer, tiles[i].Data);
            foreach (var cell in tiles[i].Cells)
                map.SetCell(cell, id, new Vector2I(i, 0));
        }
        return map;
    }

    static Vector2I[] Row(int y, int from, int to)
    {
        var cells = new Vector2I[to - from + 1];
        for (var x = from; x <= to; x++)
            cells[x - from] = new Vector2I(x, y);
        return cells;
    }

    static AnimationPlayer Animations(params (string Name, float Length)[] finite)
    {
        var library = new AnimationLibrary();
        foreach (var (name, length) in finite)
            library.AddAnimation(name, new Animation { Length = length });
        var player = new AnimationPlayer();
        player.AddAnimationLibrary("", library);
        return player;
    }

    /// <summary>The enemy as the level holds it, walking from x 480.</summary>
    public static Enemy Enemy() =>
        With(new Enemy { Name = "Enemy", Position = new Vector2(480, 144) }, new Sprite2D(), Animations(("death", 0.5f)),
            new CollisionShape2D(), new AudioStreamPlayer2D { Name = "EnemyHitAudioPlayer2D" });

    /// <summary>Level 1: a floor from x 0 to 40 on row 10, a ladder at x 20 (rows 6 to 9), two items and a
    /// door on row 9, the player's spawn point, the HUD, an enemy, spikes and a moving platform.</summary>
    public static LevelBase Level01()
    {
        var spikes = new StaticBody2D { Name = "Spikes", Position = new Vector2(200, 152) };
        spikes.AddToGroup("danger");
        return With(new LevelBase { Name = "Level" },
            Layer("World", "special", ("", Row(10, 0, 40)), ("ladder", new[] { new(20, 6), new(20, 7), new(20, 8), new Vector2I(20, 9) })),
            Layer("Items", "type", ("cherry", new[] { new Vector2I(5, 9) }), ("gem", new[] { new Vector2I(8, 9) }),
                ("door", new[] { new Vector2I(38, 9) })),
            new Marker2D { Name = "SpawnPoint", Position = new Vector2(40, 144) },
            With(new Player { Name = "Player" }, new Camera2D(), new AudioStreamPlayer2D { Name = "HurtAudioPlayer2D" },
                new AudioStreamPlayer2D { Name = "JumpAudioPlayer2D" }, Animations(), new Sprite2D(), new CpuParticles2D { Name = "Dust" }),
            new AudioStreamPlayer { Name = "ItemPickupAudioPlayer" },
            new Area2D { Name = "Ladders" },
            With(new Hud { Name = "Hud" },
                With(new HBoxContainer { Name = "LifeCounter" }, new TextureRect(), new TextureRect(), new TextureRect()),
                new Label { Name = "Score" }),
            Enemy(),
            spikes,
            With(new MovingPlatform { Name = "MovingPlatform", Position = new Vector2(560, 120), Offset = new Vector2(64, 0), Duration = 2 },
                new TileMapLayer()));
    }
}
