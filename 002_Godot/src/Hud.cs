/*
 * Runs an on-screen HUD that shows timed messages, a colored shield bar, the score and life icons.
 * One Timer links the messages: ShowMessage starts it, its timeout hides and clears the message,
 * and GameOver waits on that same timeout before showing the start button again. Pressing start
 * hides the button and emits StartGame.
 */
using Godot;
using System.Collections.Generic;

[SceneTree("../scenes/hud.tscn")]
public partial class Hud : CanvasLayer, IHud
{
    [Signal] public delegate void StartGameEventHandler();

    /// <summary>
    /// Filled in OnReady under the keys green, yellow and red; UpdateShield reads all three.
    /// </summary>
    private Dictionary<string, Texture2D> barTextures;

    [GodotOverride]
    public virtual void OnReady()
    {
        _.VBoxContainer.StartButton.Pressed += OnStartButtonPressed;
        _.Timer.Timeout += OnTimerTimeout;
        barTextures = new();
        foreach (var color in new[] { "green", "yellow", "red" })
            barTextures[color] = GD.Load<Texture2D>($"res://assets/bar_{color}.png");
    }

    [GodotOverride]
    public virtual void OnExitTree()
    {
        // Removes the same two handlers that OnReady attached.
        _.VBoxContainer.StartButton.Pressed -= OnStartButtonPressed;
        _.Timer.Timeout -= OnTimerTimeout;
    }

    [GodotOverride]
    public virtual void OnProcess(double delta)
    {
    }

    public void ShowMessage(string message)
    {
        _.VBoxContainer.Message.Text = message;
        _.VBoxContainer.Message.Show();
        _.Timer.Start();
    }

    public void UpdateShield(float value)
    {
        _.MarginContainer.HBoxContainer.ShieldBar.TextureProgress = this.barTextures["green"];
        // Green is set first and then replaced: 0.3 gives red, 0.5 gives yellow, 0.8 stays green,
        // and exactly 0.4 counts as red.
        if (value <= 0.4f)
        {
            _.MarginContainer.HBoxContainer.ShieldBar.TextureProgress = this.barTextures["red"];
        }
        else if (value <= 0.7)
        {
            _.MarginContainer.HBoxContainer.ShieldBar.TextureProgress = this.barTextures["yellow"];
        }
        _.MarginContainer.HBoxContainer.ShieldBar.Value = value;
    }

    public void UpdateScore(int score)
    {
        _.MarginContainer.HBoxContainer.ScoreLabel.Text = score.ToString();
    }

    public void UpdateLives(int lives)
    {
        // Each child is cast to TextureRect and shown only if its index is below lives, so 2 lives
        // with three icons shows the first two.
        for (int n = 0; n < _.MarginContainer.HBoxContainer.LivesCounter.Get().GetChildCount(); n++)
        {
            (_.MarginContainer.HBoxContainer.LivesCounter.Get().GetChildren()[n] as TextureRect).Visible = (lives > n);
        }
    }

    public async void GameOver()
    {
        this.ShowMessage("Game Over");
        // Resumes on the timeout started by ShowMessage, so the button appears once the message is
        // cleared.
        await ToSignal(_.Timer, Timer.SignalName.Timeout);

        _.VBoxContainer.StartButton.Show();
    }

    public void OnStartButtonPressed()
    {
        _.VBoxContainer.StartButton.Hide();
        EmitSignal(SignalName.StartGame);
    }

    public void OnTimerTimeout()
    {
        _.VBoxContainer.Message.Hide();
        _.VBoxContainer.Message.Text = "";
    } 
}
