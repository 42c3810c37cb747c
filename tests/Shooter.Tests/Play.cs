global using System.Linq;
global using Godot;
global using Xunit;
global using static Godot.GodotObject;
global using static Play;
using System.Threading;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the shooter through its start: one SceneTree a process, so it starts once.</summary>
static class Play
{
    public const string Bar = "HUD/MarginContainer/HBoxContainer/";
    public static readonly Main Game = Start();
    public static SceneTree Tree => Game.GetTree();
    public static Player Ship => Get<Player>("Player");
    public static Label Message => Get<Label>("HUD/VBoxContainer/Message");
    public static int Score => int.Parse(Get<Label>(Bar + "ScoreLabel").Text);

    static Main Start()
    {
        ShooterStart.Register();
        return ShooterStart.Start();
    }

    public static T Get<T>(string path) where T : class => Game.GetNode<T>(path);
    public static Godot.Collections.Array<Node> Group(string group) => Tree.GetNodesInGroup(group);

    /// <summary>What an earlier test began played out, game over, start pressed, "Get Ready" waited out; a
    /// rock at rest keeps wave 1 on. As in the start, no test context waits for the game's async methods.</summary>
    public static void NewGame()
    {
        SynchronizationContext.SetSynchronizationContext(null);
        Step(121);
        Game.GameOver();
        Step(121);
        Input.WarpMouse(new(576, 324));
        Press("ui_accept", 121);
        NewRock();
    }

    public static Rock NewRock(int size = 3)
    {
        Game.SpawnRock(size, new(576, 200), Vector2.Zero);
        Step();
        return (Rock)Group("rocks")[^1];
    }

    public static Bullet Shoot()
    {
        Press("Shoot");
        return (Bullet)Group("Bullet")[^1];
    }

    public static void Press(string action, int frames = 1)
    {
        Input.ParseInputEvent(new InputEventAction { Action = action, Pressed = true });
        Step(frames);
        Input.ParseInputEvent(new InputEventAction { Action = action });
    }

    public static void Step(int frames = 1)
    {
        for (var i = 0; i < frames; i++)
            Tree.Step();
    }
}
