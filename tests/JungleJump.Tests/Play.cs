using System.Linq;
using Godot;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game as its start does: one SceneTree a process, so each test begins a new Game.</summary>
static class Play
{
    public static SceneTree Tree => JungleJumpStart.Tree;

    static Play() => JungleJumpStart.Register();

    public static Game NewGame()
    {
        foreach (var old in Tree.Root.GetChildren())
            old.QueueFree();
        Tree.Step();
        var game = new Game();
        Tree.Root.AddChild(game);
        return game;
    }

    public static LevelBase Level()
    {
        NewGame();
        Press(GameInputs.Jump);
        return Tree.Root.GetNode<LevelBase>("Game/Main/Level");
    }

    /// <summary>Holds the action for the frames, then lets it go.</summary>
    public static void Press(string action, int frames = 1)
    {
        Unwatched();
        Input.ParseInputEvent(new InputEventAction { Action = action, Pressed = true });
        Step(frames);
        Input.ParseInputEvent(new InputEventAction { Action = action, Pressed = false });
    }

    public static void Step(int frames = 1)
    {
        Unwatched();
        for (var i = 0; i < frames; i++)
            Tree.Step();
    }

    /// <summary>The game's async void methods run on the stepping thread, as on the engine's main thread,
    /// not under the test framework's context, which would wait for them at the test's end.</summary>
    static void Unwatched() => System.Threading.SynchronizationContext.SetSynchronizationContext(null);

    public static bool[] Icons(LevelBase level) =>
        level.GetNode("Hud/LifeCounter").GetChildren().Select(i => ((CanvasItem)i).Visible).ToArray();
}
