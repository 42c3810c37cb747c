/*
 * Runs rounds of play. NewGame clears rocks and enemies, resets score and player, and sets playing
 * once the HUD timer fires. From then on _Process starts a wave whenever the "rocks" group is
 * empty. Each wave spawns rocks and restarts the enemy timer, and exploding rocks add score and
 * split. The player's Dead signal ends the round, and handlers wired in _Ready are removed in
 * _ExitTree.
 */
using Chickensoft.GodotNodeInterfaces;
using Godot;
using System;

[SceneTree("../scenes/main.tscn")]
public partial class Main : Godot.Node, IMain
{
    [Export] public PackedScene rockScene;
    [Export] public PackedScene enemyScene;

    private Vector2 screenSize = Vector2.Zero;
    private int level;
    private int score;
    /// <summary>
    /// Gates wave progression and pausing; set only after the "Get Ready" timer in NewGame and
    /// cleared by GameOver.
    /// </summary>
    private bool playing;

    public override void _Ready()
    {
        _.HUD.StartGame += NewGame;
        _.Player.LivesChanged += _.HUD.UpdateLives;
        _.Player.Dead += GameOver;
        _.EnemyTimer.Timeout += OnEnemyTimerTimeout;
        _.Player.ShieldChanged += _.HUD.UpdateShield;
        screenSize = GetViewport().GetVisibleRect().Size;
    }

    public override void _ExitTree()
    {
        _.HUD.StartGame -= NewGame;
        _.Player.LivesChanged -= _.HUD.UpdateLives;
        _.Player.Dead -= GameOver;
        _.EnemyTimer.Timeout -= OnEnemyTimerTimeout;
        _.Player.ShieldChanged -= _.HUD.UpdateShield;
    }

    public override void _Process(double delta)
    {
        if (!playing)
        {
            return;
        }

        // Wave 1 also starts here: NewGame freed every rock, so the first frame after playing
        // turns true calls NewLevel.
        if (GetTree().GetNodeCountInGroup("rocks") == 0)
        {
            NewLevel();
        }
    }

    public override void _Input(InputEvent inputEvent)
    {
        if (inputEvent.IsActionPressed("pause"))
        {
            if (!playing)
            {
                return;
            }

            GetTree().Paused = !GetTree().Paused;
            Label message = GetNode<Label>("HUD/VBoxContainer/Message");
            if (GetTree().Paused)
            {
                message.Text = "Paused";
                message.Show();
            }
            else
            {
                message.Text = "";
                message.Hide();
            }
        }
    }

    public async void NewGame()
    {
        _.Music.Play();
        GetTree().CallGroup("rocks", Godot.Node.MethodName.QueueFree);
        GetTree().CallGroup("enemies", Godot.Node.MethodName.QueueFree);

        level = 0;
        score = 0;
        _.HUD.UpdateScore(score);
        _.HUD.ShowMessage("Get Ready");
        _.Player.Reset();
        await ToSignal(GetNode<Timer>("HUD/Timer"), Timer.SignalName.Timeout);
        playing = true;
    }

    public async void NewLevel()
    {
        _.LevelupSound.Play();
        level++;
        _.HUD.ShowMessage($"Wave {level}");
        // Wave 3, for instance, spawns three size-3 rocks.
        for (int i = 0; i < level; i++)
        {
            SpawnRock(3);
        }
        // The first enemy comes one second into the wave; OnEnemyTimerTimeout then re-arms the
        // timer for 20 to 40 seconds.
        _.EnemyTimer.Start(1);
    }

    public void GameOver()
    {
        playing = false;
        _.EnemyTimer.Stop();
        _.HUD.GameOver();
        _.Music.Stop();
    }

    public void SpawnRock(float size, Vector2? pos = null, Vector2? vel = null)
    {
        if (pos == null)
        {
            // A random progress along the rock path picks the spawn point.
            _.RockPath.RockSpawn.Progress = GD.Randi();
            pos = _.RockPath.RockSpawn.Position;
        }
        if (vel == null)
        {
            // Random heading over the full circle, at a speed of 50 to 125.
            vel = Vector2.Right.Rotated((float)GD.RandRange(0, Math.PI * 2)) * (float)GD.RandRange(50, 125);
        }
        Node rock = rockScene.Instantiate();
        (rock as IRock).screenSize = screenSize;
        (rock as IRock).Exploded += OnRockExploded;
        if (pos != null && vel != null)
        {
            (rock as IRock).Start(pos.Value, vel.Value, size);
        }
        // Adds the rock at idle time, after the current callback returns.
        CallDeferred(Godot.Node.MethodName.AddChild, rock);
    }

    public void OnRockExploded(int size, float radius, Vector2 position, Vector2 velocity)
    {
        score += size * 10;
        _.HUD.UpdateScore(score);
        // A size-3 rock scores 30 and splits into two size-2 rocks; a size-1 rock only scores 10.
        if (size <= 1) return;
        for (int n = -1; n <= 1; n += 2)
        {
            // n of -1 and then 1 sends the two fragments to opposite sides, perpendicular to the
            // line from the player to the rock, each offset by the parent's radius and moving at
            // 1.1 times its speed.
            Vector2 dir = _.Player.Position.DirectionTo(position).Orthogonal() * n;
            Vector2 spawnPosition = position + (dir * radius);
            Vector2 spawnVelocity = dir * velocity.Length() * 1.1f;
            SpawnRock(size - 1, spawnPosition, spawnVelocity);
        }
    }

    public void OnEnemyTimerTimeout()
    {
        Node enemy = enemyScene.Instantiate();
        AddChild(enemy);
        (enemy as IEnemy).Target = _.Player;
        _.EnemyTimer.Start(GD.RandRange(20, 40));
    }
}
